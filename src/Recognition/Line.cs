/*
 * Holds a segment by its end points and, at construction, derives its line-equation coefficients,
 * slope, angle in degrees and length, which the distance, intersection and perpendicular helpers
 * reuse. Changing x1..y2 afterwards leaves these derived values as they were.
 */
using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition{
	/// <summary>
	/// Our own line class
	/// </summary>
	
	public class Line
	{
		public double x1 = 0;
		public double y1 = 0;
		public double x2 = 0;
		public double y2 = 0;
		
		internal double slopeAngle = 0;
		internal double slope = 0;
		internal double length = 0;

		internal double a=0, b=0, c=0;

		public double distanceToNextLine=0;
		public bool marked = false;

		public static Line createLine( RPoint p1, RPoint p2 ) {
			return new Line( p1.x, p1.y, p2.x, p2.y );
		}

		public override string ToString()
		{
			return ""+x1+" , "+y1+" - "+x2+" , "+y2;
		}

		public Line( double x1, double y1, double x2, double y2 ){
			this.x1 = x1;
			this.x2 = x2;
			this.y1 = y1;
			this.y2 = y2;
			// a, b and c give a*x + b*y + c = 0 through both end points; c reduces to x2*y1 -
			// x1*y2, the same form getIntersect builds.
			this.a=y2-y1;
			this.b=x1-x2;
			this.c=-(x1-x2)*y1+(y1-y2)*x1;
			float dx = (float)(x2 - x1);
			float dy = (float)(y2 - y1);
			// A vertical line gets 90 whichever way it points, and a horizontal one gets 0 even
			// when it runs right to left. Otherwise 180 is added when dx < 0, so (0,0)-(-1,-1)
			// gives 45+180 = 225. A zero-length line takes the first branch and gets length 0.
			if ( dx == 0 ) {
				slopeAngle = 90;
				slope = 0;
				length = Math.Abs(dy);
			} else if ( dy == 0 ) {
				slopeAngle = 0;
				slope = 0;
				length = Math.Abs(dx);
			} else {
				slopeAngle = MathTools.toDegrees( Math.Atan( dy / dx ) );
				if ( dy < 0 && dx < 0 ) slopeAngle += 180;
				if ( dy >= 0 && dx < 0 ) slopeAngle += 180;
				slope=dy / dx;
				length = Math.Sqrt( dy*dy+dx*dx );
			}
		
		}
		
		public Line enlargeLine( double newLen ) {
			RPoint pEnd = getPointInSegment( newLen );
			return new Line( x1, y1, pEnd.x, pEnd.y );
		}
		public double getLength() {
			return length;
		}
		public double getSlope() {
			return slope;
		}
		public double getAngle() {
			return slopeAngle;
		}
		public RPoint getPointInSegment( double distance ) {
			// The point moves distance from x1,y1 toward x2,y2 and can pass beyond the end; it
			// needs a non-zero length.
			double xR = x1+distance/(length)*(x2-x1);
			double yR = y1+distance/(length)*(y2-y1);
			return new RPoint(xR, yR );
		}
		
		public RPoint getMiddlePoint() {
			double xR = x1+0.5*(x2-x1);
			double yR = y1+0.5*(y2-y1);
			return new RPoint(xR, yR );
		}
		
		public bool isCenterAligned( Line line ) {
			return isCenterAligned( line, 0.1 );
		}
		
		/// <summary>
		/// Accepts line when its middle lies within thr times its length of a 500-unit
		/// perpendicular through this line's middle; for thr 0.1 and a 50-pixel line the limit is
		/// 5.
		/// </summary>
		public bool isCenterAligned( Line line, double thr ) {
			Line perpLine = getPerp();
			double dist = perpLine.getDistance( line.getMiddlePoint() );
			double threshold = thr*Math.Abs(line.getLength());
			return dist < threshold;
		}

		public RPoint getIntersect( Line line ) {
			// A*x+B*y+C=0     x = (c2*b1-c1*b2)/(a1*b2-a2*b1) ,  y = (a2*c1-a1*c2)/(a1*b2-a2*b1)
			double a1=0, a2=0, b1=0, b2=0, c1=0, c2=0, d=0;
			a1=y2-y1;
			b1=x1-x2;
			c1=x2*y1-x1*y2;
			a2=line.y2-line.y1;
			b2=line.x1-line.x2;
			c2=line.x2*line.y1-line.x1*line.y2;
            d = a1 * b2 - a2 * b1;
			if (d==0) throw new Exception("Cannot intersect lines");
			double x = (b1*c2-b2*c1)/d;
			double y = (c1*a2-c2*a1)/d;
			return new RPoint ( x,y );
		}

		public double getDistance( RPoint p ) {
			return Math.Abs(a*p.x+b*p.y+c)/Math.Sqrt(a*a+b*b);
		}
		
		public Line getPerp( double dist ) {
			RPoint middle = getMiddlePoint();
			double angle = getAngle();
			angle+=90;
			if ( angle >= 360 ) angle-=360;
			// The far end is truncated to whole pixels, so for short distances the perpendicular's
			// direction is only approximate.
			return createLine( middle, new RPoint( (int)(middle.x+dist*Math.Cos( MathTools.toRadians(angle) )), (int)(middle.y+dist*Math.Sin( MathTools.toRadians(angle) )) ) );
		}

		public Line getPerp( RPoint p, double dist ) {
			double angle = getAngle();
			angle+=90;
			if ( angle >= 360 ) angle-=360;
			return createLine( p, new RPoint( (int)(p.x+dist*Math.Cos( MathTools.toRadians(angle) )), (int)(p.y+dist*Math.Sin( MathTools.toRadians(angle) )) ) );
		}
		
		public Line getPerp() {
			return getPerp( 500 );
		}
		
		public bool isParallel( Line line, int h ) {
			return false;
		}
		
		public RPoint getStartPoint() {
			return new RPoint( x1, y1 );
		}
		public RPoint getEndPoint() {
			return new RPoint( x2, y2 );
		}
		
		public void debug() {
			Console.WriteLine( "Slope "+slope );
			Console.WriteLine( "Slope angle "+slopeAngle );
		}
	}
}
