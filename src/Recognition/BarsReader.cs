/*
 * Turns a located 1D barcode into a sequence of bar and gap widths by one of three methods, chosen
 * with the ALG_ constants. The central-line method samples pixels on a line through the middle of
 * the barcode frame and scales the run lengths to the narrowest run. The areas method measures
 * each bar as area over length and each gap by flooding background pixels between neighbouring
 * axes. The histogram method only prints per-column foreground ratios.
 */
using System;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Util;
using Math = System.Math;

namespace SELTANIA.Vision.Recognition{
	public class BarsReader
	{
		private ProgressMonitor progressMonitor = null;
		public static int ALG_AREAS = 0;
		public static int ALG_LINE = 1;
		public static int ALG_HISTOGRAM = 2;
		
		public BarsReader( ProgressMonitor m) {
			progressMonitor = m;
		}

		/// <summary>
		/// Any value other than ALG_AREAS or ALG_HISTOGRAM, ALG_LINE included, falls through to the
		/// central-line method.
		/// </summary>
		public double[] convertBarsToWidths( int algorithm, RImage image, Barcode1DObject barcode ) {
			if ( algorithm == ALG_AREAS )
				return convertAreasToBars( image, barcode );
			else if ( algorithm == ALG_HISTOGRAM )
				return convertHistogramToBars( image, barcode );
			return convertCentralLineToBars( image, barcode );
		}

		/// <summary>
		/// For each new pixel on the corner2-to-corner3 line it walks a second line one bar length
		/// back along the bar direction and records the fraction of foreground pixels on it. The
		/// ratios go to the console and the method returns null, so ALG_HISTOGRAM yields no widths.
		/// </summary>
		private double[] convertHistogramToBars( RImage image, Barcode1DObject barcode ) {
			Vector v = new Vector();
			double black=0, quite=0;
			RPoint p1 = barcode.corner2;
			RPoint p2 = barcode.corner3;
			Line line = Line.createLine(p1,p2);
			double angle = barcode.getOrientation()+90;
			double len = barcode.getHeight();
			double w = len*Math.Cos( MathTools.toRadians( angle ) );
			double h = len*Math.Sin( MathTools.toRadians( angle ) );
			LineWalker walker = new LineWalker( (int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y );
			RPoint prevPoint = walker.getNextPoint(), point = prevPoint;
			 while ( point != null ) {
				if ( Math.Round(point.x) != Math.Round(prevPoint.x) || Math.Round(point.y) != Math.Round(prevPoint.y) ) {
					RPoint p11=point, p22 = new RPoint( Math.Round(p11.x-h), Math.Round(p11.y+w) );
					LineWalker walker2 = new LineWalker( (int)p11.x, (int)p11.y, (int)p22.x, (int)p22.y );
					black = 0; 
					quite=0;
					RPoint point2 = walker2.getNextPoint(), prevPoint2 = point2;
					while ( point2 != null ) {
						// Only positions whose rounded value changes are counted, so each walk's
						// first point is skipped. If nothing changes, quite stays 0 and the ratio
						// is NaN.
						if ( Math.Round(point2.x) != Math.Round(prevPoint2.x) || Math.Round(point2.y) != Math.Round(prevPoint2.y) ) {
							quite++;
							int pix = image.getPixel( point2 );
							if ( pix == RImage.FOREGROUND )
								black++;
						}
						prevPoint2 = point2;
						point2 = walker2.getNextPoint();
					}
					v.addElement( new RDouble(black/quite) );
				}
				prevPoint = point;
		 		point = walker.getNextPoint();
		 	}
		 	Console.WriteLine( "" );
		 	for ( int i = 0; i < v.size(); i++ ) {
		 		Console.Write( ""+((RDouble)v.elementAt(i)).doubleValue()+" , " );
		 	}
		 	Console.WriteLine( "" );

			return null;
		}
		
		
		/// <summary>
		/// Walks from the middle of edge corner1-corner2 to the middle of edge corner3-corner4 and
		/// run-length encodes the pixel values: v holds each run's length and v1 its colour, index
		/// for index. Example: colours B B F F F B F give runs 2B 3F 1B 1F, and dropping the
		/// leading background run leaves 3, 1, 1.
		/// </summary>
		private double[] convertCentralLineToBars( RImage image, Barcode1DObject barcode ) {
			Vector v = new Vector();
			Vector v1 = new Vector();
			int prev =0, cur = 0;
			RPoint p1 = Line.createLine(barcode.corner1,barcode.corner2).getMiddlePoint();
			RPoint p2 = Line.createLine(barcode.corner3,barcode.corner4).getMiddlePoint();
			ImageDebugger imageDebugger = new ImageDebugger( image.getImage() );
			LineWalker walker = new LineWalker( (int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y );
			RPoint point = walker.getNextPoint(), point0 = point;
			imageDebugger.exportPoint( point );
			// The first point seeds the first run with a count of 1; the loop skips it because it
			// equals point0 on the first pass.
			prev = image.getPixel( point );
			cur++;
			while ( point != null ) {
				if ( Math.Round(point.x) != Math.Round(point0.x) || Math.Round(point.y) != Math.Round(point0.y) ) {
					imageDebugger.exportPoint( point );
					int pix = image.getPixel( point );
					if ( pix != prev ) {
						v.addElement( new RInteger(cur) );
						v1.addElement( new RInteger(prev) );
						prev = pix;
						cur = 1;
					} else {
						cur++;
					}
				}
				point0 = point;
		 		point = walker.getNextPoint();
		 	}
		 	// Written into the working directory in debug mode only, as the reader's other images.
		 	if ( SystemProperties.getDebug() ) imageDebugger.export("scanline.png");
         	// The last run is never closed inside the loop, so it is added here, before the ends
         	// are trimmed.
         	v1.addElement( new RInteger(prev) );
			v.addElement( new RInteger(cur) );
		 	// At most one run is trimmed at each end. After the trailing trim v1 can be empty (a
		 	// line that is one background run), which the size check below guards.
		 	if ( ((RInteger)v1.elementAt( v1.size()-1 )).intValue() == RImage.BACKGROUND ) {
		 		v.RemoveAt( v1.size()-1 );
		 		v1.RemoveAt( v1.size()-1 );
		 	}
			if ( v1.size() > 0 && ((RInteger)v1.elementAt( 0 )).intValue() == RImage.BACKGROUND ) {
				v.RemoveAt( 0 );
		 		v1.RemoveAt( 0 );
			}
		 	double[] darr = new double[v.size()];
		 	for ( int i=0; i<v.size(); i++ ) {
		 		darr[i] = ((RInteger)v.elementAt(i)).intValue();
		 	}
	        // The widths are scaled to the narrowest run. For example, runs of 3, 6 and 9 give 1,
	        // 2 and 3; 4.5/3=1.5 rounds to 2 and is reported as uncertain. A line of background
	        // alone gives no widths.
	        double mW = double.MaxValue;
		 	for ( int i=0; i<darr.GetLength(0); i++ ) {
		 		if ( darr[i]<mW ) mW = darr[i];
		 	}
		 	double[] darr2 = new double[darr.GetLength(0)];
		 	for ( int i=0; i<darr.GetLength(0); i++ ) {
		 		darr[i]=darr[i]/mW;
		 		darr2[i]=Math.Round(darr[i]);
		 		if ( Math.Abs(darr[i]-darr2[i]) > 0.4 ) Console.WriteLine("**** Can't be sure about bar width ("+darr[i]+") ****");
		 	}
			return darr2;
		}
		
		/// <summary>
		/// Fills 2n-1 widths in pixels for n bars, not normalised: even slots hold bar i's mean
		/// thickness (area over axis length) and odd slots the gap between bars i and i+1. A single
		/// bar gives one entry.
		/// </summary>
		private double[] convertAreasToBars( RImage image, Barcode1DObject barcode ) {
			double[] darr = new double[barcode.bars.size()*2-1];
			for ( int i=0; i<barcode.bars.size(); i++ ) {
				ImageObject o = (ImageObject)barcode.bars.elementAt(i);
				int area = o.getArea();
				double t = Math.Abs(area/o.getLength());
		 		darr[i*2] = t;
			}
			for ( int i=0; i<barcode.bars.size()-1; i++ ) {
				Line l1 = ((ImageObject)barcode.bars.elementAt(i)).getPA();
				Line l2 = ((ImageObject)barcode.bars.elementAt(i+1)).getPA();
				// l1 becomes the shorter axis. The perpendiculars from its ends are intersected
				// with l2, and getIntersect throws when l2 is parallel to one of them.
				if ( l1.getLength() > l2.getLength() ) {
					Line linet = l2;
					l2 = l1;
					l1 = linet;
				}
				Line l3 = l1.getPerp( new RPoint(l1.x1, l1.y1),500 );
				Line l4 = l1.getPerp( new RPoint(l1.x2, l1.y2),500 );
				RPoint p1 = l2.getIntersect( l3 );
				RPoint p2 = l2.getIntersect( l4 );
				// The quadrilateral l1 start, l1 end, p2, p1 spans the gap. Background pixels
				// flooded inside it from the middle of its diagonal, divided by l1's length, give
				// the mean gap: 120 pixels over a 40-pixel axis give 3.
				Polygon poly = new Polygon();
				poly.addPoint((int)l1.x1,(int)l1.y1);
				poly.addPoint((int)l1.x2,(int)l1.y2);
				poly.addPoint((int)p2.x,(int)p2.y);
				poly.addPoint((int)p1.x,(int)p1.y);
				RPoint pp = new Line(l1.x1,l1.y1,p2.x,p2.y).getMiddlePoint();
				pp.x = Math.Round(pp.x);
				pp.y = Math.Round(pp.y);
				darr[i*2+1] = getPolygonColorSize( image, poly, pp, RImage.BACKGROUND );
				darr[i*2+1] = Math.Abs(darr[i*2+1]/l1.getLength());
			}
			return darr;
		}
		
		/// <summary>
		/// Breadth-first 4-connected flood that spreads only through pixels equal to black and
		/// returns their count, with the start counted as 1 whatever its value. Each tested
		/// neighbour is marked visited, matching or not, so every pixel is examined at most once.
		/// </summary>
		public int getAreaSize( RImage image, RPoint startingPoint, int black ) {
			Vector points = new Vector();
			bool[,] visited = new bool[image.getWidth(), image.getHeight()];
			visited[(int)startingPoint.x,(int)startingPoint.y] = true;
			int ret = 1;
			RPoint point = startingPoint;
			while ( point != null ) {
				if ( point.x > 0 ) {
					RPoint p1 = new RPoint( point.x-1, point.y );
					if ( !visited[(int)p1.x,(int)p1.y] ) {
						if ( image.getPixel( p1 ) == black ) {
							ret++;
							points.addElement( p1 );
						}
					}
					visited[(int)p1.x,(int)p1.y] = true;
				}
				if ( point.x < image.getWidth()-1 ) {
					RPoint p2 = new RPoint( point.x+1, point.y );
					if ( !visited[(int)p2.x,(int)p2.y] ) {
						if ( image.getPixel( p2 ) == black ) {
							ret++;
							points.addElement( p2 );
						}
					}
					visited[(int)p2.x,(int)p2.y] = true;
				}
				if ( point.y > 0 ) {
					RPoint p3 = new RPoint( point.x, point.y-1 );
					if ( !visited[(int)p3.x,(int)p3.y] ) {
						if ( image.getPixel( p3 ) == black ) {
							ret++;
							points.addElement( p3 );
						}
					}
					visited[(int)p3.x,(int)p3.y] = true;
				}
				if ( point.y < image.getHeight()-1 ) {
					RPoint p4 = new RPoint( point.x, point.y+1 );
					if ( !visited[(int)p4.x,(int)p4.y] ) {
						if ( image.getPixel( p4 ) == black ) {
							ret++;
							points.addElement( p4 );
						}
					}
					visited[(int)p4.x,(int)p4.y] = true;
				}
				point = null;
				if ( points.size() > 0 ) {
					point = (RPoint)points.elementAt(0);
					points.RemoveAt(0);
				}
			}
			return ret;
		}

		/// <summary>
		/// Unlike getAreaSize, this flood spreads through every pixel the polygon contains,
		/// whatever its colour, and returns only the count equal to color. The start is counted
		/// only if it matches, and it is not itself tested against the polygon.
		/// </summary>
		private int getPolygonColorSize( RImage image, Polygon pol, RPoint startingPoint, int color) {
			Vector points = new Vector();
			bool[,] visited = new bool[image.getWidth(), image.getHeight()];
			for ( int i=0; i<image.getWidth(); i++ ) 
				for (int j=0; j<image.getHeight(); j++ ) 
					visited[i,j] = false;
			int ret = 0;
			RPoint point = startingPoint;
			if ( image.getPixel( point ) == color ) ret++;
			visited[(int)point.x,(int)point.y] = true;
			int rs = 0;
			while ( point != null ) {
				if ( point.x > 0 ) {
					RPoint p1 = new RPoint( point.x-1, point.y );
					if ( !visited[(int)p1.x,(int)p1.y] && pol.contains((int)p1.x,(int)p1.y) ) {
						if ( image.getPixel( p1 ) == color ) ret++;
						points.addElement( p1 );
						rs++;
					}
					visited[(int)p1.x,(int)p1.y] = true;
				}
				if ( point.x < image.getWidth()-1 ) {
					RPoint p2 = new RPoint( point.x+1, point.y );
					if ( !visited[(int)p2.x,(int)p2.y]  && pol.contains((int)p2.x,(int)p2.y)) {
						if ( image.getPixel( p2 ) == color ) ret++;
						points.addElement( p2 );
						rs++;
					}
					visited[(int)p2.x,(int)p2.y] = true;
				}
				if ( point.y > 0 ) {
					RPoint p3 = new RPoint( point.x, point.y-1 );
					if ( !visited[(int)p3.x,(int)p3.y]  && pol.contains((int)p3.x,(int)p3.y)) {
						if ( image.getPixel( p3 ) == color ) ret++;
						points.addElement( p3 );
						rs++;
					}
					visited[(int)p3.x,(int)p3.y] = true;
				}
				if ( point.y < image.getHeight()-1 ) {
					RPoint p4 = new RPoint( point.x, point.y+1 );
					if ( !visited[(int)p4.x,(int)p4.y]  && pol.contains((int)p4.x,(int)p4.y)) {
						if ( image.getPixel( p4 ) == color ) ret++;
						points.addElement( p4 );
						rs++;
					}
					visited[(int)p4.x,(int)p4.y] = true;
				}
				point = null;
				if ( points.size() > 0 ) {
					point = (RPoint)points.elementAt(0);
					points.RemoveAt(0);
				}
			}
			return ret;
		}

	}
}
