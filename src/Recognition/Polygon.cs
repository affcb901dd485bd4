/*
 * Stores a polygon as an ordered Vector of System.Drawing.Point vertices, with the closing edge
 * implied from the last vertex back to the first. contains answers point-in-polygon queries with
 * the even-odd crossing count in contains1. contains2, with crossesEdge and calculateRect, is a
 * second crossing test that adds a bounding-box rejection.
 */
using System;
using System.Drawing;

/*
 * This class represents a polygon object, composed of a list of points.
 * This class is used for storing the recognized objects, from the recognition
 * point of view, so, using this object you will receive as a final result a
 * list of points, that form a polygon.
 */
namespace SELTANIA.Vision.Recognition
{
    //this class is a polygon. points are stored in order to form a polygon.
    public class Polygon : SELTANIA.Vision.Util.Vector
    {
        public void addPoint (int x, int y)
        {
            addElement (new Point (x, y));
        }

        public int getX (int i)
        {
            return ((Point)elementAt (i)).X;
        }

        public int getY (int i)
        {
            return ((Point)elementAt (i)).Y;
        }

        public bool contains (int x, int y)
        {
            return contains1 (x, y);
        }

        /// <summary>
        /// Example: for the square (0,0),(10,0),(10,10),(0,10) and point (5,5), only the edge at
        /// x=10 lies right of the point on row 5, so c toggles once and the result is true. An
        /// empty polygon returns false.
        /// </summary>
        bool contains1 (int x, int y)
        {
            int i, j;
            bool c = false;
            // j trails i, so the first edge checked is the closing one from the last vertex to the
            // first.
            for (i = 0, j = size () - 1; i < size (); j = i++) {
                // The half-open test on y counts a vertex on the ray for only one of its two edges
                // and skips horizontal edges, so the division below never has a zero divisor.
                if ((getY (i) <= y && y < getY (j)) ||
                    (getY (j) <= y && y < getY (i))) 
                {
                    // The edge's x at row y is computed with integer division, so it is truncated.
                    if (x < (getX (j) - getX (i)) * (y - getY (i)) / (getY (j) - getY (i)) + getX (i)) {
                        c = !c;
                    }
                }
            }
            return c;
        }
        
	  /*
    * The second method.
    */
        bool contains2 (int x, int y)
        {
            if (size () <= 2)
                return false;
            else {
                int hits = 0;
                // Rectangle.Contains excludes the right and bottom borders, so points on the
                // largest vertex x or y are rejected here.
                if (!calculateRect ().Contains (x, y))
                    return false;

                int lastx = getX (size () - 1);
                int lasty = getY (size () - 1);
                int curx, cury;

                for (int i = 0; i < size (); i++) {
                    curx = getX (i);
                    cury = getY (i);
                    // Horizontal edges are skipped, which keeps lasty-cury nonzero in crossesEdge;
                    // an edge counts when it crosses row y to the right of (x, y).
                    if (cury != lasty && crossesEdge (x, y, curx, cury, lastx, lasty))
                        hits++;
                    lastx = curx;
                    lasty = cury;
                }
                return ((hits & 1) != 0);
            }
        }

        bool crossesEdge (int x, int y, int curx, int cury, int lastx, int lasty)
        {
            int x0;
            double leftx;
            double dy;

            if (curx < lastx) {
                if (x >= lastx)
                    return false;
                x0 = curx;
            } else {
                if (x >= curx)
                    return false;
                x0 = lastx;
            }

            if (cury < lasty) {
                if (y < cury || y >= lasty)
                    return false;
                if (x < x0)
                    return true;
                leftx = x - curx;
                dy = y - cury;
            } else {
                if (y < lasty || y >= cury)
                    return false;
                if (x < x0)
                    return true;
                leftx = x - lastx;
                dy = y - lasty;
            }
            // Tests whether x lies left of the edge's x at row y, interpolated from the lower
            // endpoint.
            return leftx < dy / (lasty - cury) * (lastx - curx);
        }
        
        Rectangle calculateRect ()
        {
            int minx = 999999; 
            int miny = 999999;
            int maxx = -999999; 
            int maxy = -999999;
            for (int p = 0; p < size (); p++) {
                int x = getX (p);
                minx = Math.Min (minx, x);
                maxx = Math.Max (maxx, x);
                int y = getY (p);
                miny = Math.Min (miny, y);
                maxy = Math.Max (maxy, y);
            }
            return new Rectangle (minx, miny, maxx - minx, maxy - miny);
        }
    }
}
