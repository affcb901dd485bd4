/*
 * Traces straight segments through the foreground pixels of an RImage (value 0 here) and collects
 * them as Line objects in a VectorizedImage. vectorize calls findLine until it returns null. Each
 * call scans for the first remaining foreground pixel, then follows 8-connected neighbours while
 * checkChord confirms every traced point stays within one pixel of the chord from the start to the
 * candidate. Traced pixels are overwritten with 1, so the input image is consumed as it is
 * vectorized.
 */
using System;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Progress;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Util;

/* The class I've written for vectorization. I just find ponits, or what I think to be
 * points, around the object, and according to those points I draw chords.
 * */
namespace SELTANIA.Vision.Recognition
{
    public class Vectorizer
    {
        Vector points = new Vector ();
        
        public VectorizedImage vectorize (RImage image)
        {
            VectorizedImage vImage = new VectorizedImage ();
            // Each call overwrites at least its starting pixel, so the loop ends once no pixel
            // equals 0.
            Line line = findLine (image);
            while (line != null) {
                vImage.addLine (line);
                line = findLine (image);
            }
            return vImage;
        }

        /*
        * Find Line searches for the first line in the picture. It performs a pixel by pixel
        * search, and when a foreground point is found, then, go ahead and search for other points.
        */
        Line findLine (RImage image)
        {
            RPoint firstPoint = null;
            RPoint secondPoint = null;
            RPoint current = null;
            Vector pts = new Vector ();
            int foreground = 0;		//OK, hard coded, this might be troublesome
            int progress = 1;
            // Row-major scan: i is the row and j the column, so the first hit is the topmost, then
            // leftmost, foreground pixel, stored as RPoint (x=j, y=i).
            for (int i = 0; i < image.getHeight () && firstPoint == null; i++) {
                for (int j = 0; j < image.getWidth () && firstPoint == null; j++) {
                    if (image.getPixel (i, j) == foreground) {
                        firstPoint = new RPoint (j, i);
                    }
                }
            }

            if (firstPoint == null) return null;	//no objects found

            pts.addElement (firstPoint);
            current = firstPoint;
            // Marking with 1 removes the pixel from later scans and keeps getNeighbour from
            // stepping back onto it.
            image.setPixel (firstPoint, progress);
            secondPoint = getNeighbour (image, firstPoint, foreground);
            // A neighbour that breaks the chord is not overwritten and stays foreground, so a
            // later call can start a new segment from it.
            while (secondPoint != null) {
                if (!checkChord ((int)secondPoint.x, (int)secondPoint.y, pts)) {
                    Line l = new Line (firstPoint.x, firstPoint.y, current.x, current.y);
                    break;
                }
                pts.addElement (secondPoint);
                current = secondPoint;
                image.setPixel (secondPoint, progress);
                secondPoint = getNeighbour (image, secondPoint, foreground);
                if (secondPoint == null)
                    Console.WriteLine ("end point " + current);
            }
            return new Line (firstPoint.x, firstPoint.y, current.x, current.y);
        }

        RPoint getNeighbour(RImage image, RPoint p, int foreground) {
            // Offsets are tried in a fixed clockwise order in image coordinates, starting with
            // (+1,0), and the first foreground neighbour in that order wins.
            int[][] off = { new int[2]{1,0}, new int[2]{1,1}, new int[2]{0,1}, new int[2]{-1,1}, 
                new int[2]{-1,0}, new int[2]{-1,-1}, new int[2]{0,-1}, new int[2]{1,-1}};
            for (int i = 0; i < off.GetLength (0); i++) {
                RPoint l = new RPoint (p.x + off [i] [0], p.y + off [i] [1]);
                if (l.x < image.getWidth () && l.y < image.getHeight ()
                    && l.x >= 0 && l.y >= 0 && image.getPixel ((int)l.y, (int)l.x) == foreground)
                    return l;
            }
            return null;
        }
        
        bool checkChord (int x, int y, Vector pts)
        {
            float a = 0;
            float b = 0;
            float c = 0;
            float d = 0;
            double xr = 0;
            double yr = 0;
            double dist = 0;
            int i;
            // Example: first point (0,0) and candidate (4,2) give slope c=0.5 and intercept d=0;
            // stored point (2,2) has xr=4 and yr=1, so dist=min(2,1)=1, which passes because only
            // dist > 1 fails.
            RPoint f = (RPoint)pts.elementAt (0);
            a = (float)(f.x - x);
            b = (float)(f.y - y);
            if (a != 0 && b != 0) {
                c = (float)(b / (float)a);
                d = (float)(y - c * x);
            }
            // Index 0 is the first point itself, which lies on the chord, so checking starts at 1.
            for (i = 1; i < pts.size (); i++) {
                f = (RPoint)pts.elementAt (i);
                if (a == 0) {
                    dist = (float)Math.Abs (f.x - x);
                } else if (b == 0) {
                    dist = (float)Math.Abs (f.y - y);
                } else {
                    xr = (f.y - d) / c;
                    yr = c * f.x + d;
                    dist = Math.Min (Math.Abs (f.x - xr), Math.Abs (f.y - yr));
                }
                if (dist > 1) {
                    Console.WriteLine ("fail " + dist);
                    return false;
                }
            }
            return true;
        }
    }
}
