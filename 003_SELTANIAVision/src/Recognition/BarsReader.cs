/*
 * Turns a located 1D barcode into a sequence of relative bar and space widths. convertBarsToWidths
 * picks one of three strategies. The first walks a scan line and run-length encodes pixel colours.
 * The second divides each bar's area by its axis length and counts the gaps with a flood fill
 * limited to a polygon. The third samples foreground ratios along short segments. All three
 * compare RImage pixels against RImage.FOREGROUND and BACKGROUND. The scan-line and sampling paths
 * step through pixels with LineWalker and skip steps that round to the previous pixel.
 */
using System;

using SELTANIA.Vision.Util;

using SELTANIA.Vision.Progress.core;

namespace SELTANIA.Vision.Recognition
{
	/// <summary>
	/// Class to transform detected 1D Barcode bars to bar widths
	/// </summary>
	public class BarsReader {
        
        /// <summary>
        /// These are the values for the algorithm argument of convertBarsToWidths. Any value other
        /// than ALG_AREAS or ALG_HISTOGRAM, including ALG_LINE, selects the scan-line path.
        /// </summary>
        public static int ALG_AREAS = 0;
        public static int ALG_LINE = 1;
        public static int ALG_HISTOGRAM = 2;

        // other
        private ProgressMonitor progressMonitor = null;

		public BarsReader(ProgressMonitor m) {
			progressMonitor = m;
		}

        /// <summary>
        /// Transform a 1D barcode to an array of doubles, each double store thickness of one bar
        /// this function calculate centerLine of a barcode. Next it summary throgh centerLine,
        /// each color found adds a new double to array.
        /// 
        /// Theorically each position of the array is a bar in the 1D barcode.
        /// <param name="image"> </param>
        /// <param name="barcode"> </param>
        /// <returns></returns>
        /// </summary>
        public double[] convertBarsToWidths(int algorithm, RImage image, Barcode1DObject barcode) {
            if (algorithm == ALG_AREAS) return convertAreasToBars(image, barcode);
            if (algorithm == ALG_HISTOGRAM) return convertHistogramToBars(image, barcode);
            return convertCentralLineToBars(image, barcode);
        }

        /// <summary>
        /// Walks the corner2–corner3 edge. From each new pixel it samples a segment as long as the
        /// barcode's height and records the fraction of that segment's distinct pixels that are
        /// foreground. The ratios are printed to the console, and the method returns null.
        /// </summary>
        private double[] convertHistogramToBars(RImage image, Barcode1DObject barcode) {
            Vector aa = new Vector();

            double colorSum = 0;
            double pixelsC = 0;
            
		    int actualColor = 0;

            RPoint p1 = barcode.corner2;
            RPoint p2 = barcode.corner3;
            Line l = Line.createLine(p1, p2);

            double angle= barcode.getOrientation() +90;
            double height = barcode.getHeight();

		    // (x, y) is the height vector at orientation + 90 degrees. The sampling step uses it
		    // as (-y, x), rotated a further 90 degrees, so each segment runs at orientation + 180
		    // degrees.
		    double x = height * Math.Cos(MathTools.toRadians(angle));
		    double y = height * Math.Sin(MathTools.toRadians(angle));

            LineWalker aw = new LineWalker((int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y);
		    RPoint p = aw.getNextPoint();
		    RPoint ant = p;

		    while (p != null) {
		        if (Math.Round(p.x)!=Math.Round(ant.x) || Math.Round(p.y)!=Math.Round(ant.y)) {
            	RPoint p0 = p;
			        RPoint p3 = new RPoint(Math.Round(p0.x-y), Math.Round(p0.y+x));
                    LineWalker perpWalker = new LineWalker((int)p0.x, (int)p0.y, (int)p3.x, (int)p3.y);
			        colorSum= 0;
                    pixelsC= 0;

                    RPoint pp= perpWalker.getNextPoint();
                    RPoint ant2= pp;
                            while (pp!=null) {
				                if (Math.Round(pp.x)!=Math.Round(ant2.x) || Math.Round(pp.y)!=Math.Round(ant2.y)) {
					                pixelsC++;
					                int color = image.getPixel(pp);
					                if (color == RImage.FOREGROUND) colorSum++;
				                }
				                ant2= pp;
				                pp= perpWalker.getNextPoint();
                            }

			        // The value is foreground pixels over sampled pixels; for example, 7 of 10
			        // gives 0.7.
			        aa.addElement(new RDouble(colorSum/pixelsC));         
		        }
		        ant= p;
			        p = aw.getNextPoint();
            }


            Console.WriteLine ();

		    for (int i = 0; i < aa.size(); i++) {
			    RDouble o = (RDouble) aa.elementAt(i);
                Console.Write(o.doubleValue() + " , ");
		    }
            Console.WriteLine();
            return null;
        }
        
        /// <summary>
        /// Walks from the midpoint of the corner1–corner2 edge to the midpoint of the
        /// corner3–corner4 edge and run-length encodes the colours it meets. It then trims
        /// background runs at both ends and divides each remaining run by the shortest one,
        /// rounding to whole module counts.
        /// </summary>
        private double[] convertCentralLineToBars(RImage image, Barcode1DObject barcode) {
            Vector dimV = new Vector();
            Vector colorsV = new Vector();
            int dim = 0;
            int actualColor = 0;

            RPoint p1 = Line.createLine(barcode.corner1, barcode.corner2).getMiddlePoint();
            RPoint p2 = Line.createLine(barcode.corner3, barcode.corner4).getMiddlePoint();

            ImageDebugger id = new ImageDebugger(image.getImage());

            LineWalker aw = new LineWalker((int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y);
            RPoint p = aw.getNextPoint();
            id.exportPoint(p);

            RPoint ant = p;
            // The first point opens the first run with length 1. Each later new pixel either
            // extends the current run or closes it and starts a new run of length 1.
            actualColor = image.getPixel(p);
            dim++;
            while (p != null) {
                if (Math.Round(p.x) != Math.Round(ant.x) || Math.Round(p.y) != Math.Round(ant.y)) {
                    id.exportPoint(p);
                    int color = image.getPixel(p);
                    if (color != actualColor) {
                        colorsV.addElement(new RInteger(actualColor));
                        dimV.addElement(new RInteger(dim));
                        actualColor = color;
                        dim = 1;
                    } else {
                        dim++;
                    }
                }
                ant = p;
                p = aw.getNextPoint();
            }
            // Written into the working directory in debug mode only, as the reader's other images.
            if (SystemProperties.getDebug()) id.export("scanline.png");
            // The last run is still open when the walk ends, so it is appended here; without this
            // step the final bar would be lost.
            colorsV.addElement(new RInteger(actualColor));
            dimV.addElement(new RInteger(dim));

		    // colorsV always holds at least one run at this point, so the trailing check needs no
		    // size test. Both lists have the same length, so the index taken from colorsV is also
		    // valid for dimV. The leading check does test the size, because the removal above may
		    // have emptied the lists.
		    if (((RInteger)colorsV.elementAt(colorsV.size() - 1)).intValue() == RImage.BACKGROUND) {
			    dimV.RemoveAt(colorsV.size() - 1);
			    colorsV.RemoveAt(colorsV.size() - 1);
		    }
		    if (colorsV.size() > 0 && ((RInteger)colorsV.elementAt(0)).intValue() == RImage.BACKGROUND) {
			    dimV.RemoveAt(0);
			    colorsV.RemoveAt(0);
		    }
		    double[] dims = new double[dimV.size()];

		    for (int i = 0; i < dimV.size(); i++) {
			    dims[i] = ((RInteger)dimV.elementAt(i)).intValue();
		    }

		    // calculate minimum dim; a line of background alone gives no widths
		    double minimumDim = double.MaxValue;
		    for (int i = 0; i < dims.GetLength(0); i++) {
			    if (dims[i] < minimumDim) minimumDim = dims[i];
		    }

		    // normalize to 1.0 each thickness
		    double[] normalizedDimensions = new double[dims.GetLength(0)];
        
            // Example: runs [3 bg, 4, 2, 8, 5 bg] trim to [4, 2, 8], the minimum is 2, and the
            // result is [2, 1, 4]. A run of 5 over a minimum of 2 is 2.5, which Math.Round takes
            // to 2 (round half to even). The 0.5 gap exceeds 0.4, so a warning is printed, but the
            // rounded value is still returned.
            for (int i = 0; i < dims.GetLength(0); i++) {
                dims[i]= dims[i] / minimumDim;
                normalizedDimensions[i] = Math.Round(dims[i]);
                if (Math.Abs(dims[i] - normalizedDimensions[i]) > 0.4) 
				    Console.WriteLine("**** Can't be sure about bar width (" + dims[i] +") ****");
		    }
		    return normalizedDimensions;
	   }

	    /// <summary>
	    /// For n bars this builds 2n-1 slots alternating bar, gap, bar. Slot 2i holds bar i's area
	    /// over its length, and slot 2i+1 holds the background pixels between list entries i and
	    /// i+1 over the shorter axis. With n = 0 the size is -1 and array creation throws. getPA
	    /// and getLength return values set by calculatePA, so that must have run on every bar
	    /// first.
	    /// </summary>
	    private double[] convertAreasToBars(RImage image, Barcode1DObject barcode) {
		    double[] numbers = new double[barcode.bars.size() * 2 - 1];
		    for (int i = 0; i < barcode.bars.size(); i++) {
			    ImageObject o = (ImageObject) barcode.bars.elementAt(i);
			    int area = o.getArea();
			    // area is an int but getLength returns a double, so this is a floating division;
			    // area 120 over length 40 gives 3.0.
			    double distance = Math.Abs(area / o.getLength());
			    numbers[i * 2] = distance;
		    }

		    for (int i = 0; i < barcode.bars.size() - 1; i++) {
			    Line pa = ((ImageObject) barcode.bars.elementAt(i)).getPA();
			    Line pa2 = ((ImageObject) barcode.bars.elementAt(i + 1)).getPA();

			    // After the swap, pa is the shorter axis. The gap quadrilateral is pa's two
			    // endpoints plus their perpendicular projections onto pa2's line.
			    if (pa.getLength() > pa2.getLength()) {
				    Line other = pa2;
				    pa2 = pa;
				    pa = other;
			    }
			    // getIntersect works on the infinite lines through both segments, so the 500-pixel
			    // length only fixes the direction of each perpendicular.
			    Line l = pa.getPerp(new RPoint(pa.x1, pa.y1), 500);
			    Line l2 = pa.getPerp(new RPoint(pa.x2, pa.y2), 500);

			    RPoint p = pa2.getIntersect(l);
			    RPoint p2 = pa2.getIntersect(l2);

			    SELTANIA.Vision.Recognition.Polygon polygon = new SELTANIA.Vision.Recognition.Polygon();
			    polygon.addPoint((int)pa.x1, (int)pa.y1);
			    polygon.addPoint((int)pa.x2, (int)pa.y2);
			    polygon.addPoint((int)p2.x, (int)p2.y);
			    polygon.addPoint((int)p.x, (int)p.y);

			    // The flood fill starts at the midpoint of the quadrilateral's diagonal. It is
			    // rounded because the fill indexes its visited array by truncated coordinates.
			    RPoint pp = new Line(pa.x1, pa.y1, p2.x, p2.y).getMiddlePoint();
			    pp.x = Math.Round(pp.x);
			    pp.y = Math.Round(pp.y);
			    numbers[i * 2 + 1] = getPolygonColorSize(image, polygon, pp, RImage.BACKGROUND);

			    // Dividing the gap's pixel count by the shorter axis length turns it into an
			    // average width, in the same units as the bar slots.
			    numbers[i * 2 + 1] = Math.Abs(numbers[i * 2 + 1] / pa.getLength());
		    }
		    return numbers;
	    }


	    /// <summary>
	    /// Returns the area (in pixels) of an color area in a RImage image starting
	    /// in RPoint startingPoint
	    /// </summary>
	    public int getAreaSize(RImage image, RPoint startingPoint, int black) {
		    // A breadth-first fill over 4-connected neighbours, with the queue kept in v and taken
		    // from the front. The start pixel is counted without checking its colour. Each
		    // neighbour is marked in be once tested, whether it matched or not, so every pixel is
		    // examined at most once. The be array spans the whole image on every call.
		    Vector v = new Vector();
		    bool[,] be = new bool[image.getWidth(), image.getHeight()];
		    be[(int) startingPoint.x, (int) startingPoint.y] = true;
		    int cuantos = 1;
		    RPoint p = startingPoint;
		    while (p != null) {
			    if (p.x > 0) {
				    RPoint p2 = new RPoint(p.x - 1, p.y);
				    if (!be[(int) p2.x, (int) p2.y]) {
					    if (image.getPixel(p2) == black) {
						    cuantos++;
						    v.addElement(p2);
					    }
				    }
				    be[(int) p2.x, (int) p2.y] = true;

			    }
			    if (p.x < image.getWidth() - 1) {
				    RPoint p2 = new RPoint(p.x + 1, p.y);
				    if (!be[(int) p2.x, (int) p2.y]) {
					    if (image.getPixel(p2) == black) {
						    cuantos++;
						    v.addElement(p2);
					    }
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    if (p.y > 0) {
				    RPoint p2 = new RPoint(p.x, p.y - 1);
				    if (!be[(int) p2.x, (int) p2.y]) {
					    if (image.getPixel(p2) == black) {
						    cuantos++;
						    v.addElement(p2);
					    }
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    if (p.y < image.getHeight() - 1) {
				    RPoint p2 = new RPoint(p.x, p.y + 1);
				    if (!be[(int) p2.x, (int) p2.y]) {
					    if (image.getPixel(p2) == black) {
						    cuantos++;
						    v.addElement(p2);
					    }
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    p = null;
			    if (v.size() > 0) {
				    p = (RPoint) v.elementAt(0);
				    v.RemoveAt(0);
			    }
		    }
		    return cuantos;
	    }

	    /// <summary>
	    /// Returns the number of pixels of the given color inside the polygon,
	    /// reached from RPoint startingPoint in a RImage image
	    /// </summary>
	    private int getPolygonColorSize(RImage image, SELTANIA.Vision.Recognition.Polygon pol, RPoint startingPoint, int color) {
		    Vector v = new Vector();
		    bool[,] be = new bool[image.getWidth(), image.getHeight()];
		    RPoint p = startingPoint;
		    int cuantos = 0;

		    // The start pixel counts only if it has the given colour, and it is not tested against
		    // the polygon.
		    if (image.getPixel(p) == color) cuantos++;
		    be[(int) p.x, (int) p.y] = true;
		    while (p != null) {
			    if (p.x > 0) {
				    RPoint p2 = new RPoint(p.x - 1, p.y);
				    // Every unvisited neighbour inside the polygon is queued whatever its colour,
				    // so the fill passes through bar pixels and reaches separate background
				    // patches. Only pixels of the given colour are counted.
				    if (!be[(int) p2.x, (int) p2.y] && pol.contains((int) p2.x, (int) p2.y)) {
					    if (image.getPixel(p2) == color) cuantos++;
					    v.addElement(p2);
				    }
				    be[(int) p2.x, (int) p2.y] = true;

			    }
			    if (p.x < image.getWidth() - 1) {
				    RPoint p2 = new RPoint(p.x + 1, p.y);
				    if (!be[(int) p2.x, (int) p2.y] && pol.contains((int) p2.x, (int) p2.y)) {
					    if (image.getPixel(p2) == color) cuantos++;
					    v.addElement(p2);
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    if (p.y > 0) {
				    RPoint p2 = new RPoint(p.x, p.y - 1);
				    if (!be[(int) p2.x, (int) p2.y] && pol.contains((int) p2.x, (int) p2.y)) {
					    if (image.getPixel(p2) == color) cuantos++;
					    v.addElement(p2);
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    if (p.y < image.getHeight() - 1) {
				    RPoint p2 = new RPoint(p.x, p.y + 1);
				    if (!be[(int) p2.x, (int) p2.y] && pol.contains((int) p2.x, (int) p2.y)) {
					    if (image.getPixel(p2) == color) cuantos++;
					    v.addElement(p2);
				    }
				    be[(int) p2.x, (int) p2.y] = true;
			    }
			    p = null;
			    if (v.size() > 0) {
				    p = (RPoint) v.elementAt(0);
				    v.RemoveAt(0);
			    }
		    }
		    return cuantos;
	    }
    } // BarsReader
}
