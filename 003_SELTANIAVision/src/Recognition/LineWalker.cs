using System;

namespace SELTANIA.Vision.Recognition
{
    /// <summary>
    /// This class are used with a loop, only returns next point in a virtual straight
    /// line between {x1, y1} and {x2, y2} points
    /// </summary>
    public class LineWalker
    {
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
            this.startX = x1;
            this.startY = y1;
            this.endX = x2;
            this.endY = y2;

            this.w = x2 - x1;
            this.h = y2 - y1;

            // The axis with the larger extent steps by 1 and the other by a fraction. From (0,0)
            // to (2,6), y steps by 1 and x by 1/3.
            if (Math.Abs(this.h) > Math.Abs(this.w))
            {
                this.stepY = 1;
                this.stepX = Math.Abs(this.w) / Math.Abs(this.h);
            }
            else
            {
                this.stepX = 1;
                this.stepY = Math.Abs(this.h) / Math.Abs(this.w);
            }
            if (this.h < 0) this.stepY *= -1;
            if (this.w < 0) this.stepX *= -1;

            this.pointerY = 0;
            this.pointerX = 0;
        }

        /// <summary>
        /// Gets the next point object.
        /// </summary>
        /// <returns cref="RPoint">
        /// RPoint object
        /// </returns>
        public RPoint getNextPoint()
        {
            // Stops once both offsets have reached the end, or an axis has no extent. The first
            // point returned is already one step past the start, and the last one is the end.
            if ((Math.Abs(pointerY) >= Math.Abs(this.h) || this.h == 0) && (Math.Abs(pointerX) >= Math.Abs(this.w) || this.w == 0))
                return null;
            // The steps are added before the point is built, so the start point itself is never
            // returned.
            this.pointerY += this.stepY;
            this.pointerX += this.stepX;

            return new RPoint(startX + pointerX, startY + pointerY);

        }
    } // LineWalker
}
