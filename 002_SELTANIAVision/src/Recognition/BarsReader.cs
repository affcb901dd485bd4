/*
 * Converts a located barcode into a sequence of bar and space widths using one of three methods
 * picked by an integer constant. The central-line method walks a scan line through the middle of
 * the corner box, run-length encodes pixel values and rounds each run to a multiple of the
 * narrowest one. The area method derives bar widths from each object's area over its length, and
 * space widths from background pixels counted between neighbouring axes. The histogram method
 * prints the foreground fraction of a line cast at each step along an edge and returns null.
 */
using System;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{
    public class BarsReader
    {
        public static int ALG_AREAS = 0;
        public static int ALG_LINE = 1;
        public static int ALG_HISTOGRAM = 2;

        ProgressMonitor progressMonitor = null;

        public BarsReader(ProgressMonitor m) {
            progressMonitor = m;
        }

        /// <summary>
        ///  Convert bars to widths
        /// </summary>
        public double[] convertBarsToWidths(int algorithm, RImage image, Barcode1DObject barcode)
        {
            // Any value other than ALG_AREAS or ALG_HISTOGRAM, ALG_LINE included, uses the
            // central-line method.
            if (algorithm == ALG_AREAS) return convertAreasToBars(image, barcode);
            else if (algorithm == ALG_HISTOGRAM) return convertHistogramToBars(image, barcode);

            return convertCentralLineToBars(image, barcode);
        }

        /// <summary>
        /// Walks from corner2 to corner3 and, at each step, casts a sample line as long as the
        /// barcode's height back along the bar direction, recording the fraction of its pixels
        /// equal to RImage.FOREGROUND.
        /// </summary>
        private double[] convertHistogramToBars(RImage image, Barcode1DObject barcode)
        {
            Vector histogram = new Vector();
            double black = 0;
            int read = 0;

            RPoint p1 = barcode.corner2;
            RPoint p2 = barcode.corner3;

            double slope = barcode.getOrientation() + 90;
            double h = barcode.getHeight(); // Scan line length

            // With slope = t + 90, the end point start + (-O1, N1) equals start - h·(cos t, sin
            // t), the reverse of the offset that built corner2 from corner1.
            double N1 = h * Math.Cos(MathTools.toRadians(slope));
            double O1 = h * Math.Sin(MathTools.toRadians(slope));

            LineWalker lw = new LineWalker((int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y);

            RPoint r = lw.getNextPoint();
            RPoint prevR = r;
            while (r != null)
            {
                // prevR starts equal to r, so the walk's first point is never sampled; later
                // points are sampled only when their rounded position changes.
                if (Math.Round(r.x) != Math.Round(prevR.x) || Math.Round(r.y) != Math.Round(prevR.y))
                {
                    RPoint start = r;
                    RPoint end = new RPoint(Math.Round(start.x - O1), Math.Round(start.y + N1));

                    LineWalker lw2 = new LineWalker((int)start.x, (int)start.y, (int)end.x, (int)end.y);

                    // Number of pixels = 0
                    black = 0;
                    read = 0;

                    RPoint r2 = lw2.getNextPoint();
                    RPoint prevR2 = r2;
                    while (r2 != null)
                    {
                        if (Math.Round(r2.x) != Math.Round(prevR2.x) || Math.Round(r2.y) != Math.Round(prevR2.y))
                        {
                            read = (int)(read + 1);

                            int valor = image.getPixel(r2);
                            if (valor == RImage.FOREGROUND)
                            {
                                black = (int)(black + 1);
                            }
                        }

                        prevR2 = r2;
                        r2 = lw2.getNextPoint();
                    }

                    // If the sample line has no length, its walker returns no point, read stays 0
                    // and the fraction is NaN.
                    histogram.addElement(new RDouble(black / (double)read));
                }

                prevR = r;
                r = lw.getNextPoint();
            }

            // Show result on console
            Console.WriteLine();
            for (int i = 0; i < histogram.size(); i++)
            {
                Console.Write("" + ((RDouble)histogram.elementAt(i)).doubleValue() + " , ");
            }
            Console.WriteLine("");

            return null;
        }

        // scan along the middle line of the barcode and count the pixels of each bar and space
        private double[] convertCentralLineToBars(RImage image, Barcode1DObject barcode)
        {
            // Produces run lengths of equal pixel values along the scan line, trims background at
            // both ends and expresses each run as a rounded multiple of the narrowest.
            Vector result = new Vector(); // Store number of pixels
            Vector resultColor = new Vector(); // Store value of pixels

            int pixels = 0;
            int lastColor = 0;

            // p1 and p2 are the midpoints of the two edges built from the first bar's length, so
            // the scan line crosses the barcode halfway along its bars.
            RPoint p1 = Line.createLine(barcode.corner1, barcode.corner2).getMiddlePoint();
            RPoint p2 = Line.createLine(barcode.corner3, barcode.corner4).getMiddlePoint();

            ImageDebugger deb = new ImageDebugger(image.getImage());

            // The walker truncates p1 and p2 to whole pixels and never returns p1 itself, so point
            // is already one step in.
            LineWalker lw = new LineWalker((int)p1.x, (int)p1.y, (int)p2.x, (int)p2.y);
            RPoint point = lw.getNextPoint();
            deb.exportPoint(point);

            RPoint prevPoint = point;
            // The first point starts the first run with a count of 1, which is why the loop below
            // skips it through the equal prevPoint.
            lastColor = image.getPixel(point); pixels = 1;

            while (point != null)
            {
                if (Math.Round(point.x) != Math.Round(prevPoint.x) || Math.Round(point.y) != Math.Round(prevPoint.y))
                {
                    deb.exportPoint(point);

                    // Get pixel value
                     int pixelColor = image.getPixel(point);

                    //  It has changed the color -> Break bar
                    if (pixelColor != lastColor)
                    {
                        // The finished run is stored with the value it had, and the new run starts
                        // with this pixel already counted.
                        resultColor.addElement(new RInteger(lastColor));
                        result.addElement(new RInteger(pixels));

                        lastColor = pixelColor;
                        pixels = 1;
                    }
                    else
                    {
                        pixels++;
                    }
                }

                prevPoint = point;
                point = lw.getNextPoint();
            }

            // Written into the working directory in debug mode only, as the reader's other images.
            if (SystemProperties.getDebug()) deb.export("scanline.png");

            // The run still open when the walk ends is stored here.
            resultColor.addElement(new RInteger(lastColor));
            result.addElement(new RInteger(pixels));

            // Delete background bar if it's last bar
            if (((RInteger)resultColor.elementAt(resultColor.size() - 1)).intValue() == RImage.BACKGROUND)
            {
                result.RemoveAt(resultColor.size() - 1);
                resultColor.RemoveAt(resultColor.size() - 1);
            }

            // Delete background bar if it's first bar
            if (resultColor.size() > 0 && ((RInteger)resultColor.elementAt(0)).intValue() == RImage.BACKGROUND)
            {
                result.RemoveAt(0);
                resultColor.RemoveAt(0);
            }
            
            // Convert to integer int
            double[] ww = new double[result.size()];
            // Runs of background 5, bar 2, space 2, bar 4 and background 7 leave 2, 2, 4 after
            // trimming, so the first and last widths are always bars.
            for (int i = 0; i < result.size(); i++)
                ww[i] = ((RInteger)result.elementAt(i)).intValue();

            // Calc barcode minor pixel; a line of background alone gives no widths
            double minor = double.MaxValue;
            for (int i = 0; i < ww.GetLength(0); i++)
                if (ww[i] < minor) minor = ww[i];

            // Find multipliers
            double[] bits = new double[ww.GetLength(0)];
            // Each width is divided by the narrowest run and rounded, so 2, 2, 4 give 1, 1, 2.
            // Math.Round rounds halves to even, so widths 3 and 4.5 give 1 and 2 (from 1.5), and
            // the 0.5 deviation prints the warning.
            for (int i = 0; i < ww.GetLength(0); i++)
            {
                ww[i] = ww[i] / minor;
                bits[i] = Math.Round(ww[i]);

                if (Math.Abs(ww[i] - bits[i]) > 0.4) Console.WriteLine("**** Can't be sure about bar width (" + ww[i] + ") ****");
            }

            return bits;
        }


        /// <summary>
        /// Returns 2n - 1 values for n bars, with bars at even indices and the spaces between them
        /// at odd ones; three bars give bar, space, bar, space, bar. Each value is an average width
        /// in pixels, area divided by length, not a rounded multiple.
        /// </summary>
        private double[] convertAreasToBars(RImage image, Barcode1DObject barcode)
        {
            double[] ww = new double[barcode.bars.size() * 2 - 1];

            // convert objects to bars
            for (int a = 0; a < barcode.bars.size(); a++)
            {
                ImageObject b1 = (ImageObject)barcode.bars.elementAt(a);
                // black bar
                int area = b1.getArea();
                // Integer area over a double length gives a double; an area of 60 and a length of
                // 20 give a width of 3.
                double decArea = Math.Abs(area / b1.getLength());

                ww[a * 2] = decArea;
            }

            // scan space between bars
            for (int a = 0; a < barcode.bars.size() - 1; a++)
            {
                Line pa1 = ((ImageObject)barcode.bars.elementAt(a)).getPA();
                Line pa2 = ((ImageObject)barcode.bars.elementAt(a + 1)).getPA();

                Line lineMinor;
                // Swaps so that pa1 is the shorter axis and the search region does not run past
                // its ends.
                if (pa1.getLength() > pa2.getLength())
                {
                    lineMinor = pa2;
                    pa2 = pa1;
                    pa1 = lineMinor;
                }

                // calculate rectangle to search
                // use perpendiculars to the shorter bar
                Line perp1 = pa1.getPerp(new RPoint(pa1.x1, pa1.y1), 500);
                Line perp2 = pa1.getPerp(new RPoint(pa1.x2, pa1.y2), 500);

                RPoint i1 = pa2.getIntersect(perp1);
                RPoint i2 = pa2.getIntersect(perp2);

                Polygon pol = new Polygon();
                pol.addPoint((int)pa1.x1, (int)pa1.y1);
                pol.addPoint((int)pa1.x2, (int)pa1.y2);
                pol.addPoint((int)i2.x, (int)i2.y);
                pol.addPoint((int)i1.x, (int)i1.y);

                // search for background pixels
                RPoint mp = new Line(pa1.x1, pa1.y1, i2.x, i2.y).getMiddlePoint();
                mp.x = Math.Round(mp.x);
                mp.y = Math.Round(mp.y);

                ww[a * 2 + 1] = getPolygonColorSize(image, pol, mp, RImage.BACKGROUND);
                // The background pixel count over the shorter axis length gives the mean gap
                // width; 60 pixels over a length of 20 give 3.
                ww[a * 2 + 1] = Math.Abs(ww[a * 2 + 1] / pa1.getLength());

            }

            return ww;
        }
        // calculates the size of the connected area of the given color
        public int getAreaSize(RImage image, RPoint startingPoint, int black)
        {
            Vector newPoints = new Vector();
            bool[,] visited = new bool[image.getWidth(), image.getHeight()];
            visited[(int)startingPoint.x, (int)startingPoint.y] = true;
            int counter = 1;
            RPoint p = startingPoint;

            while (p != null)
            {
                // search in left side
                if (p.x > 0)
                {
                    RPoint testingPoint1 = new RPoint(p.x - 1, p.y);

                    if (!visited[(int)testingPoint1.x, (int)testingPoint1.y] && image.getPixel(testingPoint1) == black)
                    {
                        counter++;
                        newPoints.addElement(testingPoint1);
                    }

                    visited[(int)testingPoint1.x, (int)testingPoint1.y] = true;
                }

                // search in right side
                if (p.x < image.getWidth() - 1)
                {
                    RPoint testingPoint2 = new RPoint(p.x + 1, p.y);

                    if (!visited[(int)testingPoint2.x, (int)testingPoint2.y] && image.getPixel(testingPoint2) == black)
                    {
                        counter++;
                        newPoints.addElement(testingPoint2);
                    }

                    visited[(int)testingPoint2.x, (int)testingPoint2.y] = true;
                }

                // search in top side
                if (p.y > 0)
                {
                    RPoint testingPoint3 = new RPoint(p.x, p.y - 1);

                    if (!visited[(int)testingPoint3.x, (int)testingPoint3.y] && image.getPixel(testingPoint3) == black)
                    {
                        counter++;
                        newPoints.addElement(testingPoint3);
                    }

                    visited[(int)testingPoint3.x, (int)testingPoint3.y] = true;
                }

                // search in bottom side
                if (p.y < image.getHeight() - 1)
                {
                    RPoint testingPoint4 = new RPoint(p.x, p.y + 1);

                    if (!visited[(int)testingPoint4.x, (int)testingPoint4.y] && image.getPixel(testingPoint4) == black)
                    {
                        counter++;
                        newPoints.addElement(testingPoint4);
                    }

                    visited[(int)testingPoint4.x, (int)testingPoint4.y] = true;
                }

                // search in all folowing points
                p = null;

                if (newPoints.size() > 0)
                {
                    p = (RPoint)newPoints.elementAt(0);
                    newPoints.RemoveAt(0);
                }
            }

            return counter;
        }
        /// <summary>
        /// Breadth-first search through the 4-connected pixels inside pol that are reachable from
        /// startingPoint, whatever their value, counting those equal to color; the start counts
        /// only if it matches. Because the fill also crosses pixels of other values, matching
        /// pixels separated by them are still counted.
        /// </summary>
        private int getPolygonColorSize(RImage image, Polygon pol, RPoint startingPoint, int color)
        {
            Vector newPoints = new Vector();
            bool[,] visited = new bool[image.getWidth(), image.getHeight()];


            RPoint p = startingPoint;
            int cont = 0;
            if (image.getPixel(p) == color) cont++;
            visited[(int)p.x, (int)p.y] = true;

            while (p != null)
            {
                if (p.x > 0)
                {
                    RPoint testingPoint1 = new RPoint(p.x - 1, p.y);

                    if (!visited[(int)testingPoint1.x, (int)testingPoint1.y] && pol.contains((int)testingPoint1.x, (int)testingPoint1.y))
                    {
                        if (image.getPixel(testingPoint1) == color) cont++;
                        newPoints.addElement(testingPoint1);
                    }

                    visited[(int)testingPoint1.x, (int)testingPoint1.y] = true;
                }

                // search in right side
                if (p.x < image.getWidth() - 1)
                {
                    RPoint testingPoint2 = new RPoint(p.x + 1, p.y);

                    if (!visited[(int)testingPoint2.x, (int)testingPoint2.y] && pol.contains((int)testingPoint2.x, (int)testingPoint2.y))
                    {
                        if (image.getPixel(testingPoint2) == color) cont++;
                        newPoints.addElement(testingPoint2);
                    }

                    visited[(int)testingPoint2.x, (int)testingPoint2.y] = true;
                }

                // search in top side
                if (p.y > 0)
                {
                    RPoint testingPoint3 = new RPoint(p.x, p.y - 1);

                    if (!visited[(int)testingPoint3.x, (int)testingPoint3.y] && pol.contains((int)testingPoint3.x, (int)testingPoint3.y))
                    {
                        if (image.getPixel(testingPoint3) == color) cont++;
                        newPoints.addElement(testingPoint3);
                    }
                    visited[(int)testingPoint3.x, (int)testingPoint3.y] = true;
                }

                // search in bottom side
                if (p.y < image.getHeight() - 1)
                {
                    RPoint testingPoint4 = new RPoint(p.x, p.y + 1);

                    if (!visited[(int)testingPoint4.x, (int)testingPoint4.y] && pol.contains((int)testingPoint4.x, (int)testingPoint4.y))
                    {
                        if (image.getPixel(testingPoint4) == color) cont++;
                        newPoints.addElement(testingPoint4);
                    }

                    visited[(int)testingPoint4.x, (int)testingPoint4.y] = true;
                }

                // search in all folowing points
                p = null;

                if (newPoints.size() > 0)
                {
                    p = (RPoint)newPoints.elementAt(0);
                    newPoints.RemoveAt(0);
                }
            }

            return cont;
        }
    }
}
