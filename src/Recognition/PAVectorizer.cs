/*
 * Scans a binary image row by row and builds an ImageObject from each unvisited foreground pixel.
 * It keeps the objects whose size passes the configured limits and, when asked, computes their
 * principal axes before collecting them into a VectorizedImage. The scan position lives in
 * currentI and currentJ, which vectorize resets, so each findObject call continues from the
 * previous find.
 */
using System;
using SELTANIA.Vision.Util;
using Math = System.Math;

namespace SELTANIA.Vision.Recognition{
	/// <summary>
	/// This class finds components in an image and describes them as lines.
	/// </summary>
	public class PAVectorizer
	{
		public int minArea = Convert.ToInt32(SystemProperties.getProperty("minArea","30"));
		public int maxArea = Convert.ToInt32(SystemProperties.getProperty("maxArea","9000"));
		public int maxBarLength = Convert.ToInt32(SystemProperties.getProperty("maxBarLength","1000"));
		private Vector points = new Vector();
		private RPoint pointer = new RPoint(0,0);
		private int currentI = 0, currentJ = 0;
		public bool debug = SystemProperties.getDebug();
		
		public PAVectorizer() {}
		
		public VectorizedImage vectorize( RImage image ) {
			return vectorize( image, true, true );
		}
		
		public VectorizedImage vectorize( RImage image, bool needPA, bool barsMode ) {
			VectorizedImage vi = new VectorizedImage();
			Vector objects = new Vector();
			image.initializeVisited();
			currentI=0;
			currentJ=0;
			ImageObject o = findObject( image );
			while ( o != null ) {
				// With the defaults, areas from 31 to 8999 pass, and in bars mode the perimeter
				// pixel count must stay under 8000.
				if ( o.getArea() > minArea && o.getArea() < maxArea ) {
					if ( o.getPerimeterLength() < maxBarLength*8 || !barsMode )
						objects.addElement(o);
				}
				o = findObject( image );
			}
			image.initializeVisited();
			for ( int i=0; i<objects.size(); i++ ) {
				o = (ImageObject)objects.elementAt( i );
				if ( needPA ) o.calculatePA( image );
				vi.addObject( o );
			}
			return vi;
		}
		
		private ImageObject findObject( RImage image ) {
			//Find the object
			while ( currentJ < image.getHeight() ) {
				// Restarting the row at column 0 on each call is harmless for pixels already
				// scanned, since each was marked visited before being tested.
				currentI=0;
				while ( currentI < image.getWidth() ) {
					if ( !image.getVisited( currentI, currentJ ) ) {
						image.setVisited( currentI, currentJ );
						if ( image.getPixel(currentJ,currentI) == RImage.FOREGROUND ) {
							return new ImageObject( image, new RPoint(currentI,currentJ) );
						}
					}
				currentI++;
				}
				currentJ++;
			}
			return null;
		}
	}
}
