using System;
using System.Drawing.Imaging;
using System.Drawing;
using SELTANIA.Vision.Util;

/* This class represents a Vectorized Image. Basically, it's a handy container for vector vectors.
 * I keep all lines here, degenerated or not properly, and all objects. as you will see, it
 * contains functions for exporting to image, or rendering, or to choose to draw onto it.
 */
namespace SELTANIA.Vision.Recognition
{
    /// <summary>
    /// Holds lines plus the objects they came from; addObject stores an object's principal axis
    /// alongside it in lines, so both lists stay index-aligned only when addLine is never mixed in.
    /// </summary>
    public class VectorizedImage
    {
        internal Vector lines = new Vector ();
        internal Vector objectOs = new Vector ();
        
        internal void addLine (Line l)
        {
            lines.addElement (l);
        }

        internal void addObject (ImageObject l)
        {
            objectOs.addElement (l);
            lines.addElement (l.getPA ());
        }
        public Vector getLines ()
        {
            return lines;
        }
        public Vector getObjects ()
        {
            return objectOs;
        }

        /// <summary>
        /// Null entries are skipped; colours cycle every seven lines; (x, y) is subtracted to shift
        /// the view.
        /// </summary>
        void render (Graphics g, Vector pLines, int x, int y)
        {
            Color[] colors = { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Cyan, Color.Orange, Color.Pink };
            for (int i = 0; i < pLines.size (); i++) {
                Object o = pLines.elementAt (i);
                if (o != null) {
                    Line l = (Line)pLines.elementAt (i);
                    using (Pen pen = new Pen (colors [i % colors.GetLength (0)]))
                        g.DrawLine (pen, (int)l.x1 - x, (int)l.y1 - y, (int)l.x2 - x, (int)l.y2 - y);
                }					
            }
        }
        
        /* This function renders the lines found in VectorizedImage to the graphics
		 */
        public void render (Graphics g)
        {
            render (g, lines, 0, 0);
        }

        /// <summary>
        /// Draws onto a fixed 2000x2000 white canvas, so content beyond that is clipped; px and py
        /// are truncated toward zero. A null pLines means this image's own lines.
        /// </summary>
        public void exportToPNG (String file, Vector pLines, Bitmap backImage, double px, double py)
        {
            Graphics g = null;
            int sx = (int)px;
            int sy = (int)py;
            if (pLines == null) pLines = lines;
            int width=2000;
            int height=2000;
            using (Bitmap img = new Bitmap (width, height, PixelFormat.Format24bppRgb)) {
                using (g = Graphics.FromImage (img)) {
                    g.FillRectangle (Brushes.White, 0, 0, width, height);
                    if (backImage != null) g.DrawImage (backImage, 0, 0);
                    render (g, pLines, sx, sy);
                }
                g = null;
                img.Save (file, ImageFormat.Png);
            }
	
        }

        public void exportToJPG (String file, Vector pLines, Bitmap backImage, double px, double py)
        {
            Graphics g = null;
            int sx = (int)px;
            int sy = (int)py;
            if (pLines == null) pLines = lines;
        }
    }
}
