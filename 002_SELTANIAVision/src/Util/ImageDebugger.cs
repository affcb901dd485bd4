/*
 * Draws debugging overlays onto a fixed 800x800 bitmap and writes it out as PNG. The bitmap starts
 * white, with an optional background image drawn at its top-left. The draw methods share one
 * Graphics object, so export must come last: it disposes that object and sets it to null before
 * saving.
 */
using System;
using SELTANIA.Vision.Recognition;
using System.Drawing;
using System.Drawing.Imaging;

namespace SELTANIA.Vision.Util
{

    /* class used for debugging complex interfaces, such as, the recognizer,
     * the vectorization engine and so on..
     * 
     */
    public class ImageDebugger
    {
        Bitmap outputImage = null;
        Graphics g2 = null;
        Color[] colors = { Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Cyan, Color.Orange, Color.Pink };
        int lastColor = 0;
        public ImageDebugger (System.Drawing.Image backImage)
        {
            int width = 800;
            int height = 800;
            outputImage = new Bitmap (width, height);
            g2 = System.Drawing.Graphics.FromImage (outputImage);
            g2.FillRectangle (new SolidBrush(Color.White), new Rectangle(0,0,width,height));
            if (backImage != null) g2.DrawImage (backImage, 0, 0);
        }
       
        public static void saveToPNG (Image image, String fileName)
        {
            Console.WriteLine ("Saving " + fileName);
            image.Save (fileName, ImageFormat.Png);
        }
        

        /// <summary>
        /// Colour follows the line's index, cycling through the seven colours.
        /// </summary>
        public void exportLines (Vector pLines)
        {
            for (int i = 0; i < pLines.size (); i++) {
                Line l = (Line)pLines.elementAt (i);
                g2.DrawLine (new Pen (colors [i % colors.GetLength (0)]), (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2);
            }
        }
        public void exportText (int x, int y, String t)
        {
        }
        public void exportLine (Line l)
        {
            // lastColor advances before use, so the first single line or point is drawn in green.
            lastColor++;
            lastColor %= colors.GetLength (0);
            g2.DrawLine (new Pen (colors [lastColor]), (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2);
        }
        public void exportPoint (RPoint p)
        {
            lastColor++;
            lastColor %= colors.GetLength (0);
            // A line from the point to itself is used to mark the point.
            g2.DrawLine (new Pen (colors [lastColor]), (int)p.x, (int)p.y, (int)p.x, (int)p.y);
        }

        public void export (String file)
        {
            g2.Dispose ();
            g2 = null;
            
            // Save errors are printed as a stack trace instead of reaching the caller.
            try
            {
                saveToPNG (outputImage, file);
            }
            catch (Exception e)
            {
                Console.Write (e.StackTrace);
            }
        }
    }
}
