using System;

using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{	
	
	/// <summary>
	/// Class Line 
	/// Represents a line, also calculate characteristics and distances to points isParallel...
	/// </summary>
	public class  Line
	{
		// x, y points of start and end point
		public double x1 = 0, y1 = 0;
		public double x2 = 0, y2 = 0;
		
		
		internal double slopeAngle = 0;
		internal double slope = 0;
		internal double length = 0;
		
		internal double a = 0;
		internal double b = 0;
		internal double c = 0;
		
		public double distanceToNextLine = 0;
		public bool marked = false;
		
		public static Line createLine(RPoint p1, RPoint p2) {
			return new Line(p1.x, p1.y, p2.x, p2.y);
		}
		
		
		public Line(double x1, double y1, double x2, double y2) {
			this.x1 = x1;
			this.x2 = x2;
			this.y1 = y1;
			this.y2 = y2;
			
			// Implicit form a*x + b*y + c = 0. For (0,0) to (2,2) this gives a=2, b=-2, c=0.
			a = y2 - y1;
			b = x1 - x2;
            c = - (x1 - x2) * y1 + (y1 - y2) * x1;
			
			float dx = (float)(x2-x1);
			float dy = (float)(y2-y1);
			
			// The two axis-aligned cases are handled here so that dy/dx is never evaluated when dx
			// is zero.
			if (dx==0) {
				slopeAngle= 90;
				slope= 0;
				length= Math.Abs(dy);
			} else	if (dy==0) {
				slopeAngle= 0;
				slope= 0;
				length= Math.Abs(dx);
			} else {
				
				slopeAngle= MathTools.toDegrees(Math.Atan(dy / dx));
				// Atan only returns values from -90 to 90, so a segment pointing left gets 180
				// added. A left-and-down direction gives 225 degrees.
				if (dy<0 && dx<0) slopeAngle+= 180;
				if (dy>=0 && dx<0) slopeAngle+= 180;
				
				
				slope = dy / dx;
				
				length= Math.Sqrt(dy*dy+dx*dx);
			}
		}
		
		/// <summary>
		/// Length of the line
		/// </summary>
		public double getLength() {
			return this.length;
		}
		/// <summary>
		/// Slope. represetion of the slope as a decimal
		/// </summary>
		public double getSlope() {
			return this.slope;
		}
		public double getAngle() {
			return this.slopeAngle;
		}
		/// <summary>
		/// Point at the given fraction of the segment
		/// </summary>
		/// <param name="distance"> distance where is the line (from 1.0 to 0.0)
		/// 1.0 will be the final line point
		/// 0.0 will be the start line point
		/// .5 will be the middle 
		/// </param>
		/// <returns> return a RPoint </returns>
		public RPoint getPointInSegment(double distance) {
			double x= x1 + distance * (x2-x1);
			double y= y1 + distance * (y2-y1);
			return new RPoint(x, y);
		}
		public RPoint getMiddlePoint() {
			return getPointInSegment(0.5);
		}
		/// <summary>
		/// True when the other line's middle point is within 10% of that line's length from this
		/// line's perpendicular.
		/// </summary>
		public bool isCenterAligned(Line line) {
			Line myPerp= getPerp();
			double distance= myPerp.getDistance(line.getMiddlePoint());
            double near = 0.1 * Math.Abs(line.getLength());
			return distance < near;
		}
		/**
		* Get point of intersect to other line object
		*/
		public RPoint getIntersect(Line line) {
			// A determinant of zero means the lines are parallel, and null is returned.
			double d= line.a*b-a*line.b;
            if (d == 0) return null; 
      
			// [x] = (bc' - b'c)/(ab' - ba')
			// [y] = (ac' - a'c)/(ba' - b'a)  
            double y = -(line.a * c - a * line.c) / d;
			// x =   -by-c   
			//        -a
			double x= 0;
            // A horizontal line (a == 0) cannot be solved for x, so x is taken from the other
            // line.
            if (a == 0)
                x = -line.b / line.a * y - line.c / line.a;
            else
                x = -b / a * y - c / a;
			
			RPoint p= new RPoint(x, y);	
			return p;	
		}
		public double getDistance(RPoint p) {
			//a= y2-y1
			//b= x1-x2
			//c= x2*y1-y2*x1
			// http://mathworld.wolfram.com/Point-LineDistance2-Dimensional.html
			return Math.Abs(a*p.x + b*p.y + c)/Math.Sqrt(a*a+ b*b);
		}
		
		public Line getPerp(double dist) {
			RPoint middle= getMiddlePoint();
			double angle = getAngle();
			angle+= 90;
			if (angle >= 360) angle-= 360;
			// The far end is truncated to whole pixels, so the perpendicular's direction is
			// approximate.
			return createLine(middle, new RPoint((int)(middle.x + dist * Math.Cos(MathTools.toRadians(angle))),
                (int)(middle.y + dist * Math.Sin(MathTools.toRadians(angle)))));
		}
		public Line getPerp(RPoint p, double dist) {
            
			double angle = getAngle();
			angle+= 90;
			if (angle >= 360) angle-= 360;
			return createLine(p, new RPoint((int)(p.x + dist * Math.Cos(MathTools.toRadians(angle))),
                (int)(p.y + dist * Math.Sin(MathTools.toRadians(angle)))));
		}
		public Line getPerp() {
			return getPerp(500);
		}
		public bool isParallel(Line line, int h) {
			return false;
		}
		
		
		
		// only debug
		public void debug() {
			Console.WriteLine("Slope " + slope);
			Console.WriteLine("Slope angle " + slopeAngle);
		}
	} // Line
}
