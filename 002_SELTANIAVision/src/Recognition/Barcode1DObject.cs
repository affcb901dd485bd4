/*
 * Holds the ordered bars of one barcode and derives its four corners from the first and last bars.
 * corner1 and corner3 are the pixels of the first and last bar nearest to and farthest from the
 * image origin. corner2 and corner4 are moved from them by the first bar's length along its axis
 * direction, forward and backward respectively.
 */
using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{
    public class Barcode1DObject
    {
        public Vector bars = new Vector();
        public RPoint corner1 = new RPoint(0, 0);
        public RPoint corner2 = new RPoint(0, 0);
        public RPoint corner3 = new RPoint(0, 0);
        public RPoint corner4 = new RPoint(0, 0);

        public Barcode1DObject(Vector bars)
        {
            this.bars = bars;

            // calculate rectangle points
            ImageObject firstBar = (ImageObject)bars.elementAt(0);
            // The bar vector must hold at least one object.
            ImageObject lastBar = (ImageObject)bars.elementAt(bars.size() - 1);

            double angle = firstBar.getPA().getAngle() - 90;
            double d1 = firstBar.getLength(); // First bar defines barcode size
            // With axis angle t, N1 is d·sin t and O1 is -d·cos t, so corner2 is corner1 plus
            // d·(cos t, sin t); a bar at 90 degrees with length 40 puts corner2 at corner1's x and
            // its y plus 40.
            double N1 = d1 * Math.Cos(MathTools.toRadians(angle));
            double O1 = d1 * Math.Sin(MathTools.toRadians(angle));

            corner1 = firstBar.nearestCorner;
            corner2 = new RPoint(Math.Round(corner1.x - O1), Math.Round(corner1.y + N1));

            corner3 = lastBar.farestCorner;
            corner4 = new RPoint(Math.Round(corner3.x + O1), Math.Round(corner3.y - N1));
        }

        public Vector getLines()
        {
            Vector finalVector = new Vector();
            for (int i = 0; i < bars.size(); i++)
            {
                ImageObject o = (ImageObject)bars.elementAt(i);
                finalVector.addElement(o.getPA());
            }

            return finalVector;
        }
        public double getOrientation()
        {
            return ((ImageObject)bars.elementAt(0)).getPA().getAngle();
        }
        /// <summary>
        /// The height is the first bar's extended axis length, the same value used to place corner2
        /// and corner4.
        /// </summary>
        public double getHeight()
        {
            // return barcode's height
            return ((ImageObject)bars.elementAt(0)).getLength();
        }

        /// <summary>
        /// Draws each bar's axis over backImage with ImageDebugger and writes the result to file.
        /// </summary>
        public void exportToPNG(String file, System.Drawing.Bitmap backImage)
        {
            ImageDebugger debugger = new ImageDebugger(backImage);

            for (int i = 0; i < bars.size(); i++)
            {
                Line pa = ((ImageObject)bars.elementAt(i)).getPA();

                debugger.exportLine(pa);
            }

            debugger.export(file);
        }
    }
}
