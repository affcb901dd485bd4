/*
 * Splits the image's detected objects into groups that form 1D barcodes and wraps each group in a
 * Barcode1DObject. findBarcodes repeatedly takes the first object of suitable length as a base and
 * pulls every parallel, similarly long and aligned object out of the shared list. It sorts that
 * set across the bars, stores each bar's gap to its neighbour, and then cuts the run into barcodes
 * wherever a gap exceeds quiteZoneMultiplier times the smallest gap. The distanceToNextLine and
 * marked fields on each object's principal axis Line carry the state between calculateDistances,
 * getGroupsOfObjects and getMinDistanceLine. Every object must already return a line from getPA,
 * which ImageObject sets only in calculatePA.
 */
using System;
using SELTANIA.Vision.Util;
using SELTANIA.Vision.Progress.core;

namespace SELTANIA.Vision.Recognition
{
    public class Barcode1DFinder
    {
        // barcode parameters
        public int minbars = 10; // min number of bars in a barcode
        /// <summary>
        /// This length and maxBarLength are compared with ImageObject.getLength, the length of the
        /// object's extended principal axis.
        /// </summary>
        public int minBarLength = 15; // min number og pixel lenght of a bar
        public int maxBarLength = 500; // max number of pixel lenght of a bar
        bool debug = SystemProperties.getDebug(); // shows debug on console
        /// <summary>
        /// A gap wider than this many times a group's smallest gap ends the group; with a smallest
        /// gap of 3 pixels and the value 10, any gap over 30 pixels splits the barcode.
        /// </summary>
        public int quiteZoneMultiplier = 10;
        /// <summary>
        /// When true, neighbouring bars closer than about half a bar width are collapsed into the
        /// longer one before gaps are measured.
        /// </summary>
        public bool supportBrokenBars = true; // this avoids that two bars inside a tiny distance are concatened into one bar

        // monitor
        ProgressMonitor progressMonitor = null;

        public Barcode1DFinder(ProgressMonitor m)
        {
            progressMonitor = m;
        }


        /// <summary>
        /// Entries are removed from the vector returned by getObjects as they are consumed, and the
        /// loop runs until that vector is empty.
        /// </summary>
        public Vector findBarcodes(VectorizedImage image)
        {
            Vector objects = image.getObjects();

            Vector barcodes = new Vector();

            // Each call to getParallelObjectsSet removes at least one object, either discarded as
            // out of range or taken as a base, so this loop always ends.
            while (objects.size() > 0)
            {
                Vector parallelObjects = getParallelObjectsSet(objects);

                if (parallelObjects.size() > 0)
                {
                    // sort and filter bars in the same barcode
                    Vector alignedObjects = sortParallelAlignedObjects(parallelObjects);

                    calculateDistances(alignedObjects);

                    // Needs strictly more than minbars bars here, while getGroupsOfObjects keeps
                    // groups of minbars or more.
                    if (alignedObjects.size() > minbars)
                    {
                        Vector groupsOfObjects = getGroupsOfObjects(alignedObjects);

                        for (int a = 0; a < groupsOfObjects.size(); a++)
                        {
                            barcodes.addElement(new Barcode1DObject((Vector)groupsOfObjects.elementAt(a)));
                        }
                    }
                }
            }

            return barcodes;
        }

        // sort objects by its distance to the base point. Also remove inside broken parts
        private Vector sortParallelAlignedObjects(Vector objectOs)
        {
            // The set is never empty here because findBarcodes checks its size first, and its
            // first entry is the base object chosen in getParallelObjectsSet.
            Line objA = ((ImageObject)objectOs.elementAt(0)).getPA();

            // calculate virtual point. It's the intesec of a line perpendicular
            // to the first object and a horizontal perpendicular to this one. This
            // virtual point is used to calculate and sort the objects

            Line h1 = new Line(0, 0, 1, 0);
            // h1 is the line y = 0 and h2 the line x = 0; the reference point is where the first
            // bar's perpendicular crosses one of them.
            Line h2 = new Line(0, 0, 0, 1);

            Line p = objA.getPerp();
            Line hType = h1;
            // A perpendicular within 25 degrees of horizontal would cross y = 0 far away or not at
            // all, so x = 0 is used instead; the second test catches angles near 180.
            if (Math.Abs(p.getAngle() % 360) < 25) hType = h2;
            if (Math.Abs((p.getAngle() + 180) % 360) < 25) hType = h2;


            Vector distOs = new Vector();
            Vector distAligned = new Vector();
            RPoint point = hType.getIntersect(p);
            for (int a = 0; a < objectOs.size(); a++)
            {
                ImageObject objOFor2 = (ImageObject)objectOs.elementAt(a);
                Line objPAFor2 = objOFor2.getPA();
                // This is the distance from the reference point to each bar's infinite axis line;
                // since the bars are parallel, it orders them across the barcode.
                double dist2 = objPAFor2.getDistance(point);

                // Insertion sort: m is the first position holding a larger distance, so equal
                // distances keep arrival order, and inserting 2, 9, 5 gives 2, 5, 9. Both vectors
                // are inserted at the same index and stay in step.
                int m = distOs.size();

                for (int i = 0; i < distOs.size(); i++)
                {
                    if (((RDouble)distOs.elementAt(i)).doubleValue() > dist2)
                    {
                        m = i;
                        break;
                    }
                }

                distOs.addElement(m, new RDouble(dist2));
                distAligned.addElement(m, objOFor2);

            }

            // Walking from the end means a removal at a or a - 1 leaves the pairs still to be
            // checked at the same indices, and the survivor is compared with its next neighbour.
            int start = distOs.size() - 1;

            // check area/length relation
            double minLenght = (((ImageObject)distAligned.elementAt(0)).getArea() / ((ImageObject)distAligned.elementAt(0)).getLength());
            double minDistance = minLenght * 0.5;

            if (minDistance < 1.5) minDistance = 1.5;

            // remove inside broken objects
            if (supportBrokenBars)
            {
                for (int a = start; a > 0; a--)
                {
                    double v11 = ((RDouble)distOs.elementAt(a - 1)).doubleValue();
                    double v22 = ((RDouble)distOs.elementAt(a)).doubleValue();

                    if ((v22 - v11) < minDistance)
                    {
                        ImageObject ob11 = (ImageObject)distAligned.elementAt(a - 1);
                        ImageObject ob22 = (ImageObject)distAligned.elementAt(a);

                        // On equal lengths the nearer object is kept.
                        if (ob22.getLength() > ob11.getLength())
                        {
                            // keep ob2, remove ob1
                            distOs.RemoveAt(a - 1);
                            distAligned.RemoveAt(a - 1);
                        }
                        else
                        {
                            // keep ob1, remove ob2
                            distOs.RemoveAt(a);
                            distAligned.RemoveAt(a);
                        }
                    }
                }
            }

            return distAligned;
        }

        /// <summary>
        /// Returns true when the two angles in degrees differ by less than diff, either directly,
        /// across the 0/360 seam, or after turning one by 180, so a line and its reverse count as
        /// parallel. For example, 10 and 188 with diff 3 match because 10 + 180 is 190.
        /// </summary>
        private bool compareAngles(double a1, double a2, double diff)
        {
            if (Math.Abs(a1 - a2) < diff)
            {
                return true;
            }

            // The same direction on either side of the 0/360 seam, such as 359 and 1.
            if (Math.Abs(Math.Abs(a1 - a2) - 360) < diff)
            {
                return true;
            }

            double aa;

            aa = a1 + 180;
            // Wraps into 0..360.
            if (aa > 360) aa -= 360;

            if (Math.Abs(aa - a2) < diff)
            {
                return true;
            }

            aa = a2 + 180;
            if (aa > 360) aa -= 360;

            if (Math.Abs(a1 - aa) < diff)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Takes as the base the first object whose length lies within minBarLength and
        /// maxBarLength inclusive, and permanently drops the objects before it that fall outside.
        /// It then collects every later object within 3 degrees of the base that has a length ratio
        /// under 5, a length strictly between the bounds and a centre of mass passing isAligned.
        /// All collected objects, the base included, are removed from objectOs.
        /// </summary>
        private Vector getParallelObjectsSet(Vector objectOs)
        {
            Vector segmentOs = new Vector();
            Vector indexSegments = new Vector();

            // get the first valid object as baseObject
            ImageObject baseObject = (ImageObject)objectOs.elementAt(0);
            while (baseObject.getLength() < minBarLength || baseObject.getLength() > maxBarLength)
            {
                objectOs.RemoveAt(0);

                if (objectOs.size() == 0) return segmentOs;

                baseObject = (ImageObject)objectOs.elementAt(0);
            }
            
            segmentOs.addElement(baseObject);
            indexSegments.addElement(new RInteger(0));

            for (int b = 1; b < objectOs.size(); b++)
            {
                ImageObject testingObject = (ImageObject)objectOs.elementAt(b);
                Line testingLine = testingObject.getPA();

                if (compareAngles(testingLine.getAngle(), baseObject.getPA().getAngle(), 3))
                {
                    // calculate line lenght parity
                    double pd = baseObject.getLength() / testingObject.getLength();
                    if (pd < 1) pd = testingObject.getLength() / baseObject.getLength();

                    if ((pd < 5) &&
                         (testingObject.getLength() > minBarLength) && (testingObject.getLength() < maxBarLength) &&
                         (baseObject.isAligned(testingObject)))
                    {
                        segmentOs.addElement(testingObject);
                        indexSegments.addElement(new RInteger(b));
                    }
                }
            }

            // Indices were recorded in ascending order, so removing from the last keeps the
            // earlier indices valid.
            for (int a = indexSegments.size() - 1; a >= 0; a--)
                objectOs.RemoveAt(((RInteger)indexSegments.elementAt(a)).intValue());

            return segmentOs;
        }

        private void addDebug(String s)
        {
            if (debug) Console.WriteLine(s);
        }
        /// <summary>
        /// Stores on each bar's axis the perpendicular distance from its infinite line to the first
        /// endpoint of the next bar's axis. The last bar keeps the 0 assigned before it, and
        /// getMinDistanceLine ignores zero, so that bar never seeds a group.
        /// </summary>
        private void calculateDistances(Vector result)
        {
            for (int a = 0; a < result.size() - 1; a++)
            {
                Line o1 = ((ImageObject)result.elementAt(a)).getPA();
                Line o2 = ((ImageObject)result.elementAt(a + 1)).getPA();

                o2.distanceToNextLine = 0;

                o1.distanceToNextLine = o1.getDistance(new RPoint(o2.x1, o2.y1));
            }
        }
        /// <summary>
        /// Seeds each group at the unmarked bar with the smallest positive gap and grows it both
        /// ways while gaps stay within referenceDist times quiteZoneMultiplier. Every bar taken is
        /// marked, even in a group later dropped for having fewer than minbars bars. The loop
        /// repeats until getMinDistanceLine finds no unmarked bar.
        /// </summary>
        private Vector getGroupsOfObjects(Vector parallelObjects)
        {
            // search minimun distance fragment
            int minDistance = getMinDistanceLine(parallelObjects);
            Vector result = new Vector();
            while (minDistance != -1)
            {
                Vector newSegmentOs = new Vector();
                double referenceDist = ((Line)((ImageObject)parallelObjects.elementAt(minDistance)).getPA()).distanceToNextLine;

                // segments left
                for (int i = minDistance - 1; i >= 0; i--)
                {
                    ImageObject tmpObj = (ImageObject)parallelObjects.elementAt(i);
                    Line tmpPa = ((ImageObject)parallelObjects.elementAt(i)).getPA();

                    if (tmpPa.marked)
                    {
                        // already used
                        break;
                    }

                    // The gap stored on bar i is its distance to bar i + 1, which is already in
                    // the group, so a wide gap means bar i lies beyond the quiet zone.
                    if (tmpPa.distanceToNextLine > referenceDist * quiteZoneMultiplier)
                    {
                        break;
                    }
                    else
                    {
                        tmpPa.marked = true;
                        // Inserting at the front keeps the group in sorted order.
                        newSegmentOs.addElement(0, tmpObj);
                    }
                }

                // segments right
                for (int i = minDistance; i < parallelObjects.size(); i++)
                {
                    ImageObject tmpObj = (ImageObject)parallelObjects.elementAt(i);
                    Line tmpPa = ((ImageObject)parallelObjects.elementAt(i)).getPA();

                    if (tmpPa.marked)
                    {
                        break;
                    }
                    else
                    {
                        tmpPa.marked = true;
                        newSegmentOs.addElement(tmpObj);
                    }

                    // The test follows the add, so the bar whose own gap to the next is wide is
                    // still the group's last bar. With gaps of 3, 3 and 40 and a threshold of 30,
                    // the third bar is included and the walk stops.
                    if (tmpPa.distanceToNextLine > referenceDist * quiteZoneMultiplier)
                    {
                        break;
                    }
                }

                if (newSegmentOs.size() >= minbars)
                {
                    result.addElement(newSegmentOs);
                }
                
                // The seed is always unmarked and the right walk marks it, so each pass marks at
                // least one bar and the loop ends.
                minDistance = getMinDistanceLine(parallelObjects);
            }

            return result;
        }

        /// <summary>
        /// Returns the index of the unmarked axis with the smallest positive distanceToNextLine,
        /// with the first of equals winning, or -1 when none exists; gaps of 999999 or more are
        /// never chosen.
        /// </summary>
        private int getMinDistanceLine(Vector objectOs)
        {
            double minDist = 999999;
            int minPos = -1;

            for (int i=0; i<objectOs.size(); i++)
            {
                Line pl = ((ImageObject)objectOs.elementAt(i)).getPA();

                if ((pl.marked == false) &&
                    (minDist > pl.distanceToNextLine) &&
                    (pl.distanceToNextLine > 0))
                {
                    minPos = i;
                    minDist = pl.distanceToNextLine;
                }
            }

            return minPos;
        }
    }
}
