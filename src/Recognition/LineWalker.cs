/*
 * Steps along a segment one unit on its longer axis per call and a fraction on the other,
 * returning positions as doubles that callers round. The start point is never returned, but the
 * end point is. Example: (0,0) to (4,2) steps by 1 and 0.5, giving (1,0.5), (2,1), (3,1.5), (4,2),
 * then null.
 */
using System;
using Math = System.Math;

namespace SELTANIA.Vision.Recognition {
	
	/// <summary>
	/// Walks over image points begining in "p1" ending in "p2".
	/// To start the walk get the first point and then call getNextPoint() until
	/// null is found
	/// </summary>
	public class LineWalker
	{
		public static LineWalker Create( Line l ) {
			return new LineWalker( (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2 );
		}

		public static LineWalker Create( Line l, double len ) {
			LineWalker w = Create( l );
			w.lengthModifier = len;
			return w;
		}
		
		private int startX = 0;
		private int startY = 0;
		private int endX = 0;
		private int endY = 0;
		private double stepX = 999999;
		private double stepY = 999999;
		private double w = 0;
		private double h = 0;
		
		private double lengthModifier = 1;
		
		private double pointerX = 0;
		private double pointerY = 0;
						
		public LineWalker (int x1, int y1, int x2, int y2 ){
			init( x1, y1, x2, y2, 1 );
		}
		public void init( int x1, int y1, int x2, int y2, double len ) {
			startX = x1;
			startY = y1;
			endX = x2;
			endY = y2;
			this.lengthModifier = len;
			w = x2-x1;
			h = y2-y1;
			
			if ( w == 0 && h == 0 ) {
				stepY = 0.1;
				stepX = 0.1;
			}
			else if ( Math.Abs( h ) > Math.Abs( w ) ) {
				stepY = 1;
				stepX = Math.Abs( w ) / Math.Abs( h );
			} else {
				stepX = 1;
				stepY = Math.Abs( h ) / Math.Abs( w );
			}
			if ( h < 0 ) stepY*=-1;
			if ( w < 0 ) stepX*=-1;
			pointerY = 0;
			pointerX = 0;
		}
		
		public RPoint getNextPoint() {
			pointerY+=stepY;
			pointerX+=stepX;
			// The bounds are the segment's extents times lengthModifier, so Create(l, 2) runs
			// twice as far. A zero-length segment returns null on the first call.
			if ( Math.Abs(pointerY) > Math.Abs( h*lengthModifier ) ) return null;
			if ( Math.Abs(pointerX) > Math.Abs( w*lengthModifier ) ) return null;
			return new RPoint( startX+pointerX, startY+pointerY );
		}
		
	}
}
