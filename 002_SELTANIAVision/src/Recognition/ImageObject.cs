/*
 * Measures one connected region of an RImage and fits the principal axis that the barcode code
 * relies on. The constructor walks the region's pixels with AreaWalker to get its area, its centre
 * of mass, the pixels nearest to and farthest from the image origin, and its 4-perimeter pixels.
 * calculatePA must be called before getPA returns a line or getLength a non-zero length. It runs
 * only once and releases the perimeter pixels when done.
 */
using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{
    public class ImageObject
    {
        private RPoint startPoint = null;
        private RPoint centerOfMass = null;
        private int area = 0;
        private Line longPA = null;
        private Line realPA = null;
        private RPoint[] perimeterPixels = null;
        private double maxLength = 0;

        /// <summary>
        /// These are the region pixels nearest to and farthest from (0, 0) by Euclidean distance;
        /// Barcode1DObject uses them as box corners.
        /// </summary>
        internal RPoint nearestCorner = new RPoint(999999, 999999);
        internal double nearestCornerDistance = 999999;
        internal RPoint farestCorner = new RPoint(0, 0);
        internal double farestCornerDistance = 0;


        public ImageObject(RImage image, RPoint p)
        {
            startPoint = p;
            initialize(image, p);
        }


        private void initialize(RImage image, RPoint start)
        {
            // initalize instance values

            AreaWalker walker = new AreaWalker(image, start, false);
            double y = 0;
            double x = 0;
            area = 0;

            Vector allPerimeterPixels = new Vector();

            RPoint p = walker.getNextPoint();
            while (p != null)
            {
                // getting corners
                double dist = Math.Sqrt((p.x * p.x) + (p.y * p.y));
                // Strict comparisons keep the first pixel met at the minimum or maximum distance.
                if (dist < nearestCornerDistance)
                {
                    nearestCornerDistance = dist;
                    nearestCorner = p;
                }

                if (dist > farestCornerDistance)
                {
                    farestCornerDistance = dist;
                    farestCorner = p;
                }

                area++;
                // Coordinates are truncated before summing, so the centre of mass is the mean of
                // whole-pixel positions.
                y += (int)p.y;
                x += (int)p.x;

                if (image.isInPerimeter4(p))
                {
                    allPerimeterPixels.addElement(p);
                }

                p = walker.getNextPoint();
            }

            perimeterPixels = new RPoint[allPerimeterPixels.size()];

            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                perimeterPixels[i] = (RPoint)allPerimeterPixels.elementAt(i);
            }

            centerOfMass = new RPoint(x / area, y / area);
        }


        // acessors
        public RPoint getStarPoint()
        {
            return startPoint;
        }
        public RPoint getCenterOfMass()
        {
            return centerOfMass;
        }
        public int getArea()
        {
            return area;
        }

        public Line getPA()
        {
            return realPA;
        }
        
        // utility member functions
        public void calculatePA(RImage image)
        {
            // longPA is set at the end, so later calls return at once.
            if (longPA != null) return;

            // *** calculates PA - Part A ***
            double cmAux1 = -1;
            RPoint centerOfMassAux1 = null;

            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint p = perimeterPixels[i];

                if (p.y <= centerOfMass.y + 0.5)
                {
                    Line line = new Line(centerOfMass.x, centerOfMass.y, p.x, p.y);
                    double distanceSum = calculateDistances(image, line);

                    if (distanceSum < cmAux1 || cmAux1 == -1)
                    {
                        cmAux1 = distanceSum;
                        centerOfMassAux1 = p;
                    }
                }
            }

            Line linePA = new Line(centerOfMass.x, centerOfMass.y, centerOfMassAux1.x, centerOfMassAux1.y);
            double maxDistancePA = centerOfMassAux1.distanceTo(centerOfMass);

            cmAux1 = -1;
            // If no lower pixel qualifies, B stays at the centre of mass.
            RPoint centerOfMassAux2 = centerOfMass;
            double maxDistanceCM = 0;
            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint p1 = perimeterPixels[i];
                if (p1.y >= centerOfMass.y - 0.5)
                {
                    double dist1 = centerOfMassAux1.distanceTo(p1);
                    if (dist1 > maxDistancePA)
                    {
                        Line line = new Line(centerOfMassAux1.x, centerOfMassAux1.y, p1.x, p1.y);
                        double distanceSum = calculateDistances(image, line);

                        if (distanceSum < cmAux1 || cmAux1 == -1)
                        {
                            cmAux1 = distanceSum;
                            centerOfMassAux2 = p1;
                        }
                    }
                }
            }

            maxDistanceCM = 0;
            realPA = new Line(centerOfMassAux1.x, centerOfMassAux1.y, centerOfMassAux2.x, centerOfMassAux2.y);
            linePA = realPA;

            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint p1 = perimeterPixels[i];
                if (p1.y >= centerOfMass.y - 0.5)
                {
                    double dist1 = centerOfMassAux1.distanceTo(p1);
                    if (dist1 > maxDistancePA)
                    {
                        double pd = linePA.getDistance(p1);
                        if (pd <= 1 & dist1 > maxDistanceCM)
                        {
                            centerOfMassAux2 = p1;
                            maxDistanceCM = dist1;
                        }
                    }
                }
            }

            maxDistanceCM = 0;
            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint p1 = perimeterPixels[i];
                if (p1.y <= centerOfMass.y + 0.5)
                {
                    double dist1 = centerOfMassAux2.distanceTo(p1);

                    if (dist1 > maxDistancePA)
                    {
                        double pd = linePA.getDistance(p1);
                        if (pd <= 1 & dist1 > maxDistanceCM)
                        {
                            centerOfMassAux1 = p1;
                            maxDistanceCM = dist1;
                        }
                    }
                }
            }

            longPA = new Line(centerOfMassAux1.x, centerOfMassAux1.y, centerOfMassAux2.x, centerOfMassAux2.y);
            maxLength = longPA.getLength();

            // perimeterPixels is null from here on, so calculateDistances and calculateMaxDistance
            // cannot be used afterwards.
            perimeterPixels = null;
        }
        

        private double calculateMaxDistance(RImage image, RPoint p)
        {
            double distance = 0;
            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint pp = perimeterPixels[i];
                double d = p.distanceTo(pp);
                if (d > distance) distance = d;
            }

            return distance;
        }

        /// <summary>
        /// Sums the distances from every perimeter pixel to the infinite line; a smaller sum means
        /// the line follows the outline more closely.
        /// </summary>
        private double calculateDistances(RImage image, Line line)
        {
            double sum = 0;

            for (int i = 0; i < perimeterPixels.Length; i++)
            {
                RPoint p = perimeterPixels[i];
                sum += line.getDistance(p);
            }

            return sum;
        }

        /// <summary>
        /// Returns true when the other object's centre of mass lies within 0.3 times this object's
        /// extended length of the perpendicular through the middle of its fitted axis; a length of
        /// 40 allows 12 pixels.
        /// </summary>
        public bool isAligned(ImageObject objectO)
        {
            Line pa = getPA().getPerp();

            double d = pa.getDistance(objectO.getCenterOfMass());
            double ml = 0.3 * Math.Abs(maxLength);

            return (d < ml);
        }

        public double getLength()
        {
            return maxLength;
        }
    }
}
