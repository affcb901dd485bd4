/*
 * Collects straight line segments and image objects produced by vectorizing, and draws those
 * segments onto a Graphics surface or into a 2000×2000 PNG or JPEG file. Every drawing path goes
 * through the private render, which gives each segment a colour by its list index and shifts it by
 * an offset. Segments that belong to objects end up in the same lines list as plain segments, so
 * both are drawn together.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace SELTANIA.Vision.Recognition
{
  public class VectorizedImage
  {
    // --------------------------------------------
    // Commands
    // --------------------------------------------
    internal void addLine( Line l) {lines.addElement(l);}
    /// <summary>
    /// The object's getPA() result is appended to lines as well, so render and the exports draw it
    /// alongside segments added by addLine.
    /// </summary>
    internal void addObject( ImageObject l) {objectOs.addElement(l); lines.addElement(l.getPA());}
    // --------------------------------------------
    // Getters, setters, and creators
    // --------------------------------------------
    public SELTANIA.Vision.Util.Vector getLines() {return lines;}
    public SELTANIA.Vision.Util.Vector getObjects() {return objectOs;}
    // --------------------------------------------
    // Service
    // --------------------------------------------
    public void render( Graphics g)
    {
      render( g, lines, 0, 0);
    }

    // --------------------------------------------
    // Basic
    // --------------------------------------------
    internal SELTANIA.Vision.Util.Vector lines = new SELTANIA.Vision.Util.Vector();
    internal SELTANIA.Vision.Util.Vector objectOs = new SELTANIA.Vision.Util.Vector();

    /// <summary>
    /// Colour is colors[i % 7], so element 9 is drawn Blue. A null entry is skipped but still uses
    /// up its index, which shifts nothing else. Coordinates are truncated to int and reduced by (x,
    /// y), so the point (x, y) lands at the canvas origin.
    /// </summary>
    private void render( Graphics g, SELTANIA.Vision.Util.Vector pLines, int x, int y)
    {
      Color[] colors = new Color[ 7];
      colors[ 0] = Color.Red;
      colors[ 1] = Color.Green;
      colors[ 2] = Color.Blue;
      colors[ 3] = Color.Yellow;
      colors[ 4] = Color.Cyan;
      colors[ 5] = Color.Orange;
      colors[ 6] = Color.Pink;

      for( int i = 0; i < pLines.size(); i++)
      {
        object o = pLines.elementAt( i);
        if( o != null)
        {
          Line l = (Line)pLines.elementAt( i);
          using( Pen pen = new Pen( colors[ i % colors.GetLength( 0)]))
            g.DrawLine( pen, (int)l.x1 - x, (int)l.y1 - y, (int)l.x2 - x, (int)l.y2 - y);
        }
      }
    }
    // --------------------------------------------
    // Export
    // --------------------------------------------
    public void exportToPNG( String file, SELTANIA.Vision.Util.Vector pLines, Bitmap backImage, double px, double py)
    {
      // Passing null exports every stored segment.
      if( pLines == null)
        pLines = lines;
      int x = (int)px;
      int y = (int)py;
      // The canvas is fixed at 2000×2000; segments outside it after the offset is applied are
      // clipped.
      int width = 2000;
      int height = 2000;
			
      using( Bitmap img = new Bitmap( width, height, PixelFormat.Format24bppRgb))
      {
        using( Graphics g2 = Graphics.FromImage( img))
        {
          g2.FillRectangle ( Brushes.White, 0, 0, width, height);
          // The background is drawn at the origin without the offset, while the segments are
          // shifted by (px, py).
          if( backImage != null)
            g2.DrawImage( backImage, 0, 0);

          render( g2, pLines, x, y);
        }
        img.Save( file, ImageFormat.Png);
      }
    }

    /// <summary>
    /// Works like exportToPNG but saves as JPEG.
    /// </summary>
    public void exportToJPG( String file, SELTANIA.Vision.Util.Vector pLines, Bitmap backImage, double px, double py)
    {
      if( pLines == null)
        pLines = lines;
      int x = (int)px;
      int y = (int)py;
      using( Bitmap img = new Bitmap( 2000, 2000, PixelFormat.Format24bppRgb))
      {
        using( Graphics g2 = Graphics.FromImage( img))
        {
          g2.FillRectangle ( Brushes.White, 0, 0, 2000, 2000);
          if( backImage != null)
            g2.DrawImage( backImage, 0, 0);
          render( g2, pLines, x, y);
        }
        img.Save( file, ImageFormat.Jpeg);
      }
    } // exportToJPG
  }
}
