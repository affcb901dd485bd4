using System;
using SELTANIA.Vision.Util;
using Math = System.Math;
using System.Drawing;

namespace SELTANIA.Vision.Recognition {
	
	/// <summary>
	/// Image components
	/// </summary>
	public class ImageObject
	{
		private RPoint startPoint = null;
		private RPoint centerOfMass = null;
		private int area = 0;
		private Line longPA = null;
		private Line realPA = null;
		private RPoint[] perimeterPixels = null;
		private int perimeterLength = 0;
		private double maxLength = 0;
		
		internal RPoint nearestCorner = new RPoint( 999999, 999999 );
		internal double nearestCornerDistance = 999999;
		internal RPoint farestCorner = new RPoint( 0, 0 );
		internal double farestCornerDistance = 0;
		public double minX = 1000000, minY = 1000000, maxY = 0, maxX = 0;
		
		/// <summary>
		/// Collects the connected component from p and measures it; calculatePA must run before
		/// getPA or getLength return anything useful.
		/// </summary>
		public ImageObject( RImage image, RPoint p) {
			startPoint = p;
			initialize( image, p );
		}
		
		private void initialize( RImage image, RPoint start ) {
			AreaWalker walker = new AreaWalker( image, start, false );
			double p = 0, q = 0;
			minX = start.x;
			maxX = start.x;
			minY = start.y;
			maxY = start.y;
			area = 0;
			Vector ppVector = new Vector();
			
			RPoint p1 = walker.getNextPoint(); 
			while ( p1 != null ) {
				if ( p1.x < minX ) 
					minX = p1.x;
				if ( p1.y < minY ) 
					minY = p1.y;
				if ( p1.x > maxX ) 
					maxX = p1.x;
				if ( p1.y > maxY ) 
					maxY = p1.y;
				// Distance from the image origin, so nearestCorner is the pixel closest to (0,0)
				// and farestCorner the farthest.
				double dist = Math.Sqrt(p1.x*p1.x+p1.y*p1.y);
				if ( dist < nearestCornerDistance ) {
					nearestCornerDistance = dist;
					nearestCorner = p1;
				}
				if ( dist > farestCornerDistance ) {
					farestCornerDistance = dist;
					farestCorner = p1;
				}
				area++;
				p += (int)p1.y;
				q += (int)p1.x;
				if ( image.isInPerimeter4(p1) ) ppVector.addElement( p1 );
				p1 = walker.getNextPoint();
			}
			perimeterPixels = new RPoint[ppVector.size()];
			perimeterLength = perimeterPixels.Length;
			for (int i=0; i<perimeterPixels.Length; i++)
				perimeterPixels[i] =(RPoint)ppVector.elementAt(i);
			// Center of mass is the pixel mean; area is at least 1 when the walker returns the
			// start point, otherwise this divides by zero.
			centerOfMass = new RPoint( q/(double)area, p/(double)area );
		}
		
		public RPoint getStarPoint() {
			return startPoint;
		}
		public RPoint getCenterOfMass() {
			return centerOfMass;
		}
		public int getArea() {
			return area;
		}
		public int getPerimeterLength() {
			return perimeterLength;
		}
		public Line getPA() {
			return realPA;
		}

		/// <summary>
		/// Runs only once; the perimeter pixels are released at the end, so a second call would
		/// have nothing to work on. getPerimeterLength keeps its count.
		/// </summary>
		public void calculatePA( RImage image ) {
			if ( longPA != null ) return;
			double minDist = -1;
			RPoint endPoint = null;
			//First stage - find the perimeter point above the center of mass
			//(Y <= Y of the Center of Mass) whose line from the center best fits the perimeter
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint perimeterPixelPoint = perimeterPixels[i];
				// The 0.5 margin keeps pixels on the center row in both halves.
				if ( perimeterPixelPoint.y <= centerOfMass.y+0.5 ) { //==Calculation of distance to the line which ends in a point defined by the "perimeterPixelPoint"
					Line line = new Line( centerOfMass.x, centerOfMass.y, perimeterPixelPoint.x, perimeterPixelPoint.y );
					double dist = calculateDistances( image, line );
					// minDist of -1 marks that no candidate has been seen yet; the score is the
					// sum of squared perimeter distances, so lower means a better fit.
					if ( dist < minDist  || minDist == -1 ) {
						minDist = dist;
						endPoint = perimeterPixelPoint;
					}
				}
			}
			// Throws if no perimeter pixel lies on or above the center row, because endPoint stays
			// null.
			Line guideLine = new Line( centerOfMass.x, centerOfMass.y, endPoint.x, endPoint.y );
			double mLen = endPoint.distanceTo( centerOfMass );
			minDist = -1;
			//Second stage - find the perimeter point below the center of mass
			//(Y >= Y of the Center of Mass) whose line from the end point best fits the perimeter
			RPoint secondEndPoint = centerOfMass;
			double secondEndPointMaxDist = 0;
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint perimeterPixelPoint = perimeterPixels[i];
				if ( perimeterPixelPoint.y >= centerOfMass.y-0.5 ) { //==Calculation of distance to the line which ends in a point defined by the "perimeterPixelPoint"
					double dist = endPoint.distanceTo( perimeterPixelPoint );
					// Only points farther than the center-to-endPoint distance count, so the
					// second end lies past the center.
					if ( dist > mLen ) {
						Line line = new Line( endPoint.x, endPoint.y, perimeterPixelPoint.x, perimeterPixelPoint.y );
						double approximatedDist = calculateDistances( image, line );
						if ( approximatedDist < minDist  || minDist == -1) {
							minDist = approximatedDist;
							secondEndPoint = perimeterPixelPoint;
						}
					}
				}
			}
			secondEndPointMaxDist = 0;
			realPA = new Line( endPoint.x, endPoint.y, secondEndPoint.x, secondEndPoint.y );
			guideLine = realPA;
			// Stretches the far end along the fitted line: it takes the farthest perimeter pixel
			// within 1 pixel of realPA.
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint perimeterPixelPoint = perimeterPixels[i];
				if ( perimeterPixelPoint.y >= centerOfMass.y-0.5 ) {
					double dist = endPoint.distanceTo( perimeterPixelPoint );
					if ( dist > mLen ) {
						double distFomGuidLine = guideLine.getDistance( perimeterPixelPoint );
						if ( distFomGuidLine <= 1 && dist > secondEndPointMaxDist ) {
							secondEndPoint = perimeterPixelPoint;
							secondEndPointMaxDist = dist;
						}
					}
				}
			}
			// Repeat the above procedure to find the first end point measured from the 2nd end point
			secondEndPointMaxDist = 0;
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint perimeterPixelPoint = perimeterPixels[i];
				if ( perimeterPixelPoint.y <= centerOfMass.y+0.5 ) {
					double dist = secondEndPoint.distanceTo( perimeterPixelPoint );
					if ( dist > mLen ) {
						double distFomGuidLine = guideLine.getDistance( perimeterPixelPoint );
						if ( distFomGuidLine <= 1 && dist > secondEndPointMaxDist ) {
							endPoint = perimeterPixelPoint;
							secondEndPointMaxDist = dist;
						}
					}
				}
			}
			// realPA keeps the first fit, while longPA and maxLength use the stretched ends;
			// getLength returns the stretched length.
			longPA = new Line( endPoint.x, endPoint.y, secondEndPoint.x, secondEndPoint.y );
			maxLength = longPA.getLength();
			perimeterPixels = null;
		}
		
		private double calculateMaxDistance( RImage image, RPoint p ) {
			double maxDist = 0;
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint point2 = perimeterPixels[i];
				double dist = p.distanceTo( point2 );
				if ( dist > maxDist ) maxDist = dist;
			}
			return maxDist;
		}
		private double calculateDistances( RImage image, Line line ) {
			double totalDist = 0;
			for ( int i=0; i<perimeterPixels.Length; i++ ) {
				RPoint point = perimeterPixels[i];
				double dist = line.getDistance( point );
				totalDist+=(dist*dist);
			}
			return totalDist;
		}

		/// <summary>
		/// True when the other object's center lies within 40% of this bar's length from the
		/// perpendicular through this bar's midpoint.
		/// </summary>
		public bool isAligned( ImageObject objectO ) {
			Line line = getPA().getPerp();
            double dist = line.getDistance( objectO.getCenterOfMass() );
			double threshold = 0.4*Math.Abs(maxLength);
			return dist<threshold;
		} 
		
		public double getLength() {
			return maxLength;
		}
	}
}
