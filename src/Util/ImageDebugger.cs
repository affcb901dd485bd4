/*
 * Draws debugging shapes onto an 800×800 white bitmap, optionally over a background image, and
 * saves the result as PNG. The constructor creates the Graphics that every drawing method uses.
 * export releases that Graphics and sets it to null, so all drawing must come before export.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace SELTANIA.Vision.Util
{
  public class ImageDebugger
  {
    // --------------------------------------------
    // Basic
    // --------------------------------------------
    private Bitmap outputImage = null;
    private Graphics g2 = null;

    // Colors to use e. g. when displaying shapes
    private Color[] colors = new Color[] {Color.Red, Color.Green, Color.Blue,
                                          Color.Yellow, Color.Cyan, Color.Orange, Color.Pink};
    /// <summary>
    /// It is incremented before use, so the first single line or point is Green.
    /// </summary>
    private int lastColor = 0; // last color used when displaying shapes

    public ImageDebugger( Image backImage)
    {
      int dx=800;
      int dy=800;
      outputImage = new Bitmap( dx, dy);
      g2 = Graphics.FromImage( outputImage);
      
      // The white fill comes first so that a background smaller than 800×800 sits on white.
      g2.FillRectangle( new SolidBrush( Color.White), new Rectangle( 0, 0, dx, dy));
      if( backImage != null)
        g2.DrawImage( backImage, 0, 0);
    }
    // --------------------------------------------
    // Export
    // --------------------------------------------
    public static void saveToPNG( Image image, String fileName)
    {
      Console.WriteLine( "Saving " + fileName);
      // Always writes PNG data, whatever the file name's extension.
      image.Save( fileName, ImageFormat.Png);
    }
    // --------------------------------------------
    // Commands
    // --------------------------------------------
    public void exportLines( SELTANIA.Vision.Util.Vector pLines)
    { // Display lines in the debugger.
      // Colour comes from the list index, as in VectorizedImage.render, and does not touch
      // lastColor. Every element is cast to Line.
      for( int i = 0; i < pLines.size(); i++)
      {
        SELTANIA.Vision.Recognition.Line l = (SELTANIA.Vision.Recognition.Line)pLines.elementAt( i);
        using( Pen pen = new Pen( colors[ i % colors.GetLength( 0)]))
          g2.DrawLine( pen, (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2);
      }
    }

    public void exportText( int x, int y, String t)
    {
    }

    public void exportLine( SELTANIA.Vision.Recognition.Line l)
    {
      lastColor++;
      lastColor %= colors.GetLength( 0);
      using( Pen pen = new Pen( colors[ lastColor]))
        g2.DrawLine( pen, (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2);
    }

    public void exportPoint( SELTANIA.Vision.Recognition.RPoint p)
    {
      lastColor++;
      lastColor %= colors.GetLength( 0);
      using( Pen pen = new Pen( colors[ lastColor]))
        g2.DrawLine( pen, (int)p.x, (int)p.y, (int)p.x, (int)p.y);
    }

    public void export( String file)
    { // Write the content of the debugger in a file.
      // After this, g2 is null and the debugger cannot draw again.
      g2.Dispose();
      g2 = null;
      try
      {
        saveToPNG( outputImage, file);
      }
      catch( Exception e)
      {
        // A failed save only prints the stack trace; the caller gets no exception.
        Console.Write( e.StackTrace);
      }
    }
  }
}
