/*
 * Groups bar components found in an image into one 1D barcode and frames them with four corners
 * taken from its first and last bars. The list must hold at least one bar, and every bar must
 * already have its principal axis computed (ImageObject.calculatePA), because the constructor and
 * the accessors read getPA and getLength. The first bar stands in for the whole barcode's angle
 * and height, and BarsReader reads the corners to place its scan lines.
 */
using System;
using SELTANIA.Vision.Util;
using System.Drawing;

namespace SELTANIA.Vision.Recognition{
	public class Barcode1DObject
	{
		public Vector bars=new Vector();
		public RPoint corner1 = new RPoint(0,0);
		public RPoint corner2 = new RPoint(0,0);
		public RPoint corner3 = new RPoint(0,0);
		public RPoint corner4 = new RPoint(0,0);
		public double pdf417BarcodeWidthCorrection = 0;

		private double[] barWidths;
		private int flag=0;
		private double firstBarAngle=0;
		
		public Barcode1DObject( Vector bars ) {
			this.bars = bars;
			ImageObject firstBar = (ImageObject)bars.elementAt(0);
			ImageObject lastBar = (ImageObject)bars.elementAt( bars.size()-1 );
			double angle = firstBar.getPA().getAngle()-90;
			firstBarAngle = angle;
			double len = firstBar.getLength();
			double x = len*Math.Cos( MathTools.toRadians( angle ) );
			double y = len*Math.Sin( MathTools.toRadians( angle ) );
			// corner1 is the first bar's pixel nearest the image origin and corner3 the last bar's
			// farthest one. The offset (-y, x) works out to the bar's own direction times its
			// length, so corner2 lies one bar length along the bar from corner1 and corner4 one
			// bar length back from corner3.
			corner1 = firstBar.nearestCorner;
			corner2 = new RPoint( Math.Round( corner1.x-y ), Math.Round( corner1.y+x ) );
			corner3 = lastBar.farestCorner;
			corner4 = new RPoint( Math.Round( corner3.x+y ), Math.Round( corner3.y-x ) );
		}
		
		public Vector getLines() {
			Vector lines = new Vector();
			for ( int i=0; i<bars.size(); i++ ) {
				ImageObject obj = (ImageObject)bars.elementAt(i);
				lines.addElement( obj.getPA() );
			}
			return lines;
		}
		
		public Line[] getBarsArray() {
			Line[] lines = new Line[bars.size()];
			for ( int i=0; i<bars.size(); i++ ) {
				ImageObject obj = (ImageObject)bars.elementAt(i);
				lines[i] = obj.getPA();
			}
			return lines;
		}
		public double getOrientation() {
			return ((ImageObject)bars.elementAt(0)).getPA().getAngle();
		}
		public double getHeight() {
			return ((ImageObject)bars.elementAt(0)).getLength();
		}
		public void setWidths( double[] w ) {
			barWidths = w;
		}
		public double[] getWidths() {
			return barWidths;
		}
		
		public void  setFlag( int f ) {
			flag = f;
		}
		public int getFlag() {
			return flag;
		}
		public double getFirstBarAngle() {
			return firstBarAngle;
		}
		
		public void exportToPNG( String file, Bitmap backImage ) {
			ImageDebugger id = new ImageDebugger( backImage );
			for ( int i=0; i<bars.size(); i++ ) {
				Line l = ((ImageObject)bars.elementAt(i)).getPA();
				id.exportLine( l );
			}
			id.export( file );
		}
	}
}
