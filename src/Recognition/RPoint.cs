using System;

/*
 * This class represents a point, with the changes that have been made to it, over the time.
 * It contains methods and functions for calculating the distance from a point to another.
 */
namespace SELTANIA.Vision.Recognition
{
    /// <summary>
    /// Mutable point with double coordinates.
    /// </summary>
    public class RPoint
    {
        public double x = 0;
        public double y = 0;

        public RPoint (double x, double y)
        {
            this.x = x;
            this.y = y;
        }
        
        public double distanceTo (RPoint p)
        {
            return Math.Sqrt ((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y));
        }
        /// <summary>
        /// Lower-case name, so it does not override ToString and string concatenation will not use
        /// it.
        /// </summary>
        public String tostring ()
        {
            return "(" + x + "," + y + ")";
        }

    }
}
