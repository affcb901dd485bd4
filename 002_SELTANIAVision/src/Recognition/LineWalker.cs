/*
 * Steps along a straight pixel path from (x1, y1) toward (x2, y2), one unit along the longer axis
 * and a fraction along the other, returning fractional points that callers round. From (0, 0) to
 * (4, 2) it returns (1, 0.5), (2, 1), (3, 1.5) and (4, 2), then null; the start itself is never
 * returned.
 */
using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{
    public class LineWalker
    {
        // private fields
        private int endY;
        private int startX = 0;
        private int startY = 0;
        private int endX = 0;
        private double stepX = 999999;
        private double stepY = 999999;
        private double w = 0;
        private double h = 0;
        private double pointerX = 0;
        private double pointerY = 0;


        public LineWalker(int x1, int y1, int x2, int y2)
        {
            startX = x1;
            startY = y1;
            endX = x2;
            endY = y2;

            w = x2 - x1;
            h = y2 - y1;

            // Equal extents take the else branch with both steps set to 1. For zero length both
            // extents are 0, stepY becomes NaN, and getNextPoint returns null at once.
            if (Math.Abs(h) > Math.Abs(w))
            {
                stepY = 1;
                stepX = Math.Abs(w) / Math.Abs(h);
            }
            else
            {
                stepX = 1;
                stepY = Math.Abs(h) / Math.Abs(w);
            }

            if (h < 0) stepY *= -1;
            if (w < 0) stepX *= -1;

            pointerY = 0;
            pointerX = 0;
        }

        // Public methods
        public RPoint getNextPoint()
        {
            // Stops once both pointers have reached the extent, or an axis has no extent, so the
            // last point is the end point.
            if ((Math.Abs(pointerY) >= Math.Abs(h) || h == 0) && (Math.Abs(pointerX) >= Math.Abs(w) || w == 0)) return null;

            pointerY += stepY;
            pointerX += stepX;

            return new RPoint(startX + pointerX, startY + pointerY);
        }
    }
}
