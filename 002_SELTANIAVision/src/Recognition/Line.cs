/*
 * Represents a segment by its end points plus values derived once in the constructor: the implicit
 * equation a·x + b·y + c = 0, the angle in degrees, the slope and the length. The coordinate
 * fields are public, but changing them afterwards leaves a, b, c, the angle and the length as they
 * were. distanceToNextLine and marked hold per-axis state for Barcode1DFinder.
 */
using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{
    public class Line
    {
        public static Line createLine(RPoint p1, RPoint p2)
        {
            return new Line(p1.x, p1.y, p2.x, p2.y);
        }


        public double x1 = 0;
        public double y1 = 0;
        public double x2 = 0;
        public double y2 = 0;
        internal double slopeAngle = 0;
        internal double slope = 0;
        internal double length = 0;

        internal double a = 0;
        internal double b = 0;
        internal double c = 0;

        // used by Barcode1DFinder
        public double distanceToNextLine = 0;
        public bool marked = false;

        public Line(double x1, double y1, double x2, double y2)
        {
            this.x1 = x1;
            this.x2 = x2;
            this.y1 = y1;
            this.y2 = y2;

            // calculate line equation
            a = (y2 - y1);
            b = (x1 - x2);
            // Both end points satisfy the equation; for (0, 0) to (1, 0), a is 0, b is -1 and c is
            // 0, giving -y = 0.
            c = ((-(x1 - x2) * y1) + (y1 - y2) * (x1));

            // calculate angle and slope
            float w = (float)(x2 - x1);
            float h = (float)(y2 - y1);

            // Vertical segments get 90 and horizontal ones 0 in either direction, so those angles
            // do not tell the start from the end.
            if (w == 0)
            {
                slopeAngle = 90;
                slope = 0;
                length = Math.Abs(h);
            }
            else
            {
                if (h == 0)
                {
                    slopeAngle = 0;
                    slope = 0;
                    length = Math.Abs(w);
                }
                else
                {
                    // Math.Atan gives -90 to 90 degrees, and 180 is added when w is negative,
                    // giving angles between -90 and 270; (0, 0) to (-1, -1) gives 45 + 180 = 225.
                    slopeAngle = MathTools.toDegrees((Math.Atan(h / w)));

                    if ((h < 0) && (w < 0)) slopeAngle += 180;
                    if ((h >= 0) && (w < 0)) slopeAngle += 180;

                    slope = (h / w);

                    length = Math.Sqrt((h * h) + (w * w));
                }
            }
        }


        public double getLength()
        {
            return length;
        }
        public double getSlope()
        {
            return slope;
        }
        public double getAngle()
        {
            return slopeAngle;
        }
        /// <summary>
        /// distance is a fraction of the segment, 0 at the start and 1 at the end, not a number of
        /// pixels.
        /// </summary>
        public RPoint getPointInSegment(double distance)
        {
            double xa = x1 + distance * (x2 - x1);
            double ya = y1 + distance * (y2 - y1);

            return new RPoint(xa, ya);
        }
        public RPoint getMiddlePoint()
        {
            double xa = x1 + 0.5 * (x2 - x1);
            double ya = y1 + 0.5 * (y2 - y1);

            return new RPoint(xa, ya);
        }

        // compare center without respect to width, only height
        public bool isCenterAligned(Line line)
        {
            // get perpendicular
            Line pp = getPerp();

            // Returns true when the other line's midpoint lies within a tenth of that line's
            // length of this line's perpendicular through its middle.
            double d1 = pp.getDistance(line.getMiddlePoint());
            double ph1 = 0.1 * Math.Abs(line.getLength());

            return (d1 < ph1);
        }

        /// <summary>
        /// Solves both equations by Cramer's rule; d is 0 for parallel lines, and null is returned.
        /// x comes from whichever line has a non-zero a, and both cannot be zero once d is
        /// non-zero.
        /// </summary>
        public RPoint getIntersect(Line line)
        {
            double d = (line.a * b) - (a * line.b);
            if (d == 0)
            {
                return null;
            }

            double y = -((line.a * c) - (a * line.c)) / d;
            double x = 0;

            if (a == 0)
            {
                x = (-line.b / line.a) * y - line.c / line.a;
            }
            else
            {
                x = (-b / a) * y - c / a;
            }

            return new RPoint(x, y);
        }

        public double getDistance(RPoint p)
        {
            // This is the distance from p to the infinite line, not to the segment; for a
            // zero-length line a and b are 0 and the result is NaN.
            return Math.Abs(a * p.x + b * p.y + c) / Math.Sqrt((a * a) + (b * b));
        }
        /// <summary>
        /// Starts at the midpoint and runs dist pixels at the angle plus 90, with the far end
        /// truncated to whole pixels.
        /// </summary>
        public Line getPerp(double dist)
        {
            RPoint p = getMiddlePoint();
            double slopeA = getAngle();

            slopeA += 90;

            if (slopeA >= 360) slopeA -= 360;

            return Line.createLine(p, new RPoint((int)(p.x + dist * Math.Cos(MathTools.toRadians (slopeA))), (int)(p.y + dist * Math.Sin(MathTools.toRadians(slopeA)))));
        }

        public Line getPerp(RPoint p, double dist)
        {
            double slopeA = getAngle();

            slopeA += 90;

            if (slopeA >= 360) slopeA -= 360;

            return Line.createLine(p, new RPoint((int)(p.x + dist * Math.Cos(MathTools.toRadians(slopeA))), (int)(p.y + dist * Math.Sin(MathTools.toRadians(slopeA)))));
        }
        /// <summary>
        /// The result is 500 pixels long; callers use it mostly as an infinite line through
        /// getDistance and getIntersect.
        /// </summary>
        public Line getPerp()
        {
            return getPerp(500);
        }

        public bool isParallel(Line line, int h)
        {
            return false;
        }

        public void debug()
        {
            Console.WriteLine("Slope " + slope);
            Console.WriteLine("Slope angle " + slopeAngle);
        }
    }
}
