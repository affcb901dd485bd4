using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

//+++++ SELTANIA.Vision.Recognition.VectorizedImage
namespace SELTANIA.Vision.Recognition
{
  public class VectorizedImage
  {
    // --------------------------------------------
    // Commands
    // --------------------------------------------
    internal void addLine( Line l) {lines.addElement(l);}
    /// <summary>
    /// The object's getPA() result is also added to lines, so it is drawn together with the plain
    /// lines.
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
        // Null entries are skipped but still use up a colour slot.
        if( o != null)
        {
          Line l = (Line)pLines.elementAt( i);
          // Colours cycle by index, so a given line keeps its colour between renders of the same
          // vector.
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
      if( pLines == null)
        pLines = lines;
      int x = (int)px;
      int y = (int)py;
      int width = (int)2000;
      int height = (int)2000;
			
      // The canvas is a fixed 2000x2000; anything beyond that is clipped.
      using( Bitmap img = new Bitmap( width, height, PixelFormat.Format24bppRgb))
      {
        using( Graphics g2 = Graphics.FromImage( img))
        {
          g2.FillRectangle ( Brushes.White, 0, 0, width, height);
          if( backImage != null)
            g2.DrawImage( backImage, 0, 0);

          render( g2, pLines, x, y);
        }
        // The Graphics is disposed before saving so the drawing is complete when the bitmap is
        // written.
        img.Save( file, ImageFormat.Png);
      }
    }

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

//+++++ SELTANIA.Vision.Recognition.Vectorizer
namespace SELTANIA.Vision.Recognition
{
  public class Vectorizer
  {
    // --------------------------------------------
    // Basic
    // --------------------------------------------
    private SELTANIA.Vision.Util.Vector points = new SELTANIA.Vision.Util.Vector();
    /// <summary>
    /// Repeats findLine until it finds no start pixel. Each call marks at least one pixel, so the
    /// loop ends, but the image passed in is altered.
    /// </summary>
    public VectorizedImage vectorize( RImage image)
    {
      VectorizedImage newImage = new VectorizedImage();
      Line l = findLine( image);
      while( l != null)
      {
        newImage.addLine( l);
        l = findLine( image);
      }
      return newImage;
    }
    // --------------------------------------------
    // Support
    // --------------------------------------------
    private Line findLine( RImage image)
    {
      // Finds one straight run of background-valued pixels. p1 is the start, pFirst the last point
      // accepted, and every accepted pixel is overwritten so later calls skip it.
      RPoint p1 = null, p2 = null, pFirst = null;
      SELTANIA.Vision.Util.Vector pts = new SELTANIA.Vision.Util.Vector();
      int background = 0;
      int backgroundTesting = 1;

      // Row-major scan: the start is the topmost, then leftmost, pixel that is still equal to
      // background. RImage counts the last column and row as outside, so the scan stops before them.
      for( int y = 0; (y < image.getHeight() - 1) && (p1 == null); y++)
      {
        for( int x = 0; (x < image.getWidth() - 1) && (p1 == null); x++)
        {
          if( image.getPixel( y, x) == background)
          {
            p1 = new RPoint( x, y);
          }
        }
      }

      if( p1 == null)
        return null;

      pts.addElement( p1);
      pFirst = p1;
      // mark the point
      image.setPixel( p1, backgroundTesting);

      p2 = getNeighbour( image, p1, background);
      while( p2 != null)
      {
        // test if the new point and all points until now form a chord
        if( checkChord( (int)p2.x, (int)p2.y, pts))
        {
          pts.addElement( p2);
          pFirst = p2;
          // mark the point
          image.setPixel( p2, backgroundTesting);

          p2 = getNeighbour( image, p2, background);
          if( p2 == null)
            Console.WriteLine( "end point " + pFirst);
        }
        else
        { // is not a chord, so close the vector
          // On rejection the rejected pixel stays unmarked, so a later call can start a new line
          // from it.
          return new Line( p1.x, p1.y, pFirst.x, pFirst.y);
        }
      }
      return new Line( p1.x, p1.y, pFirst.x, pFirst.y);
    }
    
    private RPoint getNeighbour( RImage image, RPoint p, int foreground)
    {
      // The eight neighbours in a fixed order beginning at +x and turning toward +y. The first
      // match wins, which biases the direction of tracing.
      int[][] d = new int[8][];
      d[ 0] = new int[ 2] { 1, 0};
      d[ 1] = new int[ 2] { 1, 1};
      d[ 2] = new int[ 2] { 0, 1};
      d[ 3] = new int[ 2] {-1, 1};
      d[ 4] = new int[ 2] {-1, 0};
      d[ 5] = new int[ 2] {-1, -1};
      d[ 6] = new int[ 2] { 0, -1};
      d[ 7] = new int[ 2] { 1, -1};

      for( int i = 0; i < d.GetLength( 0); i++)
      {
        RPoint pNext = new RPoint( p.x + d[ i][ 0], p.y + d[ i][ 1]);
        if( ( pNext.x < image.getWidth() - 1) && (pNext.y < image.getHeight() - 1))
          if( ( pNext.x >= 0) && (pNext.y >= 0))
            if( image.getPixel( (int)pNext.y, (int)pNext.x) == foreground)
              return pNext;
      }
      return null;
    }

    /// <summary>
    /// Accepts the candidate only if every earlier point except the first lies within 1 pixel of
    /// the line from the first point to the candidate. The distance is the smaller of the
    /// horizontal and vertical offsets, not the perpendicular one.
    /// </summary>
    private bool checkChord( int x, int y, SELTANIA.Vision.Util.Vector pts)
    {
      float a = 0;
      float b = 0;
      float c = 0;
      float d = 0;
      double ix = 0;
      double iy = 0;
      double distance = 0;
      RPoint p = (RPoint)pts.elementAt( 0);

      a = (float)(p.x - x);
      b = (float)(p.y - y); 
      // Vertical and horizontal chords are handled by the a==0 and b==0 branches, which avoids
      // dividing by zero when computing the slope.
      if( ( a != 0) && ( b != 0))
      {
        c = b/a;
        d = y-c*x;
      }
      for( int i = 1; i < pts.size();i++)
      {
        p = (RPoint)pts.elementAt( i);
        if( a == 0)
          distance = Math.Abs( p.x - x);
        else
        {
          if( b == 0)
            distance = Math.Abs( p.y - y);
          else
          {
            ix = (p.y - d)/c;
            iy = c * p.x + d;

            distance = Math.Min( Math.Abs( p.x - ix), Math.Abs( p.y - iy));
          }
        }
        if( distance > 1)
        {
          Console.WriteLine( "fail " + distance);
          return false;
        }
      }
      return true;
    }
  }
}
//+++++ SELTANIA.Vision.Util.Histogram
namespace SELTANIA.Vision.Util
{
  public class Histogram
  {
    // ---------------------------------------------
    // Basic
    // ---------------------------------------------
    private RImage image;
    private int MAX = 256;
    private int[] histogram = null;
    private int[] cumulative = null;
    private int mean = 0;
		
    public Histogram( RImage im) 
    {
      histogram = new int[ MAX];
      cumulative = new int[ MAX];
      image = im;
      int width = image.getWidth();
      int height = image.getHeight();
      int sum = 0;
      bool singlechannel = false;
      int n = 0;
      int i, j, p, r, g, b;
      double grey;

      for( int y = 0; y < height; y++)
      {
        for( int x = 0; x < width; x++)
        {
          n++;
          if( singlechannel)
          { // use only red channel
            p = image.getPixel( y, x);
            histogram[ p]++;
            sum += p;
          }
          else
          { // grey is an equal combination of red, green, and blue
            p = image.getPixel( y, x);
            r = (p&0x00ff0000)>>16;
            g = (p&0x0000ff00)>>8;
            b = (p&0x000000ff);
            // The +0.5 rounds before the cast. White sums to 255.4, so the index stays within
            // 0..255.
            grey = r * 0.3333 + g * 0.3333 + b * 0.3333 + 0.5;
            histogram[ (int)grey]++;
            sum += (int)grey;
          }
        }
      }

      // sum/n is integer division and truncates before the rounding happens. An image with no
      // pixels makes n zero and throws here.
      mean = (int)Math.Round( (double)(sum/n));

      cumulative[ 0] = histogram[ 0];
      for( int c =  1; c < histogram.GetLength( 0); c++)
        cumulative[ c] = histogram[ c] + cumulative[ c-1];
    }
    // ---------------------------------------------
    // Core
    // ---------------------------------------------
    public int getThreshold()
    {
      int t1 = 0;
      int t2 = 128;
      // Iterative intermediate-means threshold: starting at 128, each pass sets the new threshold
      // to the average of the mean grey below it and the mean grey at or above it. Example: class
      // means 40 and 200 give a new threshold of 120.
      int sum;
      double s1, s2;

      // At most 41 passes; the loop stops early once the threshold no longer moves, so the result
      // is a fixed point or the value after the last pass.
      for( int k = 0; k <= 40; k++)
      {
        t1 = t2;
        s1 = s2 = 0;

        sum = 0;
        for( int i = 0; i < t1; i++)
        {
          s1 += histogram[ i] * i;
          sum += histogram[ i];
        }
        // An empty class takes the current threshold as its mean, which keeps the average defined
        // when every pixel falls on one side.
        if( sum != 0)
          s1 /= sum;
        else
          s1 = t1;

        sum = 0;
        for( int i = t1; i < MAX; i++)
        {
          s2 += histogram[ i] * i;
          sum += histogram[ i];
        }
        if( sum != 0)
          s2 /= sum;
        else
          s2 = t1;

        t2 = (int)((s1+s2)/2);
        if( t2 == t1)
          break;
      } // for

      return t2;
    }

    public void stretch()
    {
      int t1 = 0;
      int t2 = 0;

      int percentage = 10;
      int nPoints;
      if( percentage > 0)
        nPoints = (int)(image.getWidth() * image.getHeight() * percentage / 200);
      else
        nPoints = 0;

      int i = -1;
      bool found = false;
      int sum = 0;

      // Scans upward from grey 0 until more than nPoints pixels have been passed; the low cut-off
      // t1 ends at 255 at most.
      do
      {
        i++;
        sum += histogram[ i];
        found = sum > nPoints;
      } while( (!found) && (i < 255));
      t1 = i;

      i = 256;
      sum = 0;
      // Scans downward from grey 255 the same way for the high cut-off t2, which ends at 0 at
      // least.
      do
      {
        i--;
        sum += histogram[ i];
        found = sum > nPoints;
      } while( !found && (i > 0));
      t2 = i;

      // A flat or nearly flat histogram yields no range to stretch, and returning here also avoids
      // dividing by zero below.
      if( t2 <= t1)
        return;

      // The same table is applied to red, green and blue separately, although the cut-offs come
      // from the combined grey histogram.
      int[] stretchLut = new int[ 256];
      int j;
      for( j = 0; j < 256; j++)
      {
        int k = j - t1;
        // Maps t1 to 0 and t2 to 256, clamped to 255 on the next lines. Example: with t1=50 and
        // t2=200, grey 125 maps to 128.
        k = (int)(256 * k/(t2-t1));
        if( k < 0) k = 0;
        if( k > 255) k = 255;
        stretchLut[ j] = k;
      }

      int width = image.getWidth();
      int height = image.getHeight();
      j = 0;
      int pixel;
      int red, green, blue;
      for( int y = 0; y < height; y++)
      {
        for( int x = 0; x < width; x++)
        {
          j++;
          pixel = image.getPixel( y, x);
          red   = (pixel & 0x00ff0000) >> 16;
          green = (pixel & 0x0000ff00) >> 8;
          blue  =  pixel & 0x000000ff;
          red   = stretchLut[ red];
          green = stretchLut[ green];
          blue  = stretchLut[ blue];
          pixel = (red<<16) + (green<<8) + blue;
          image.setPixel( y, x, pixel);
        } //x
      } //y

    }

    public int getMean()
    {
      return mean;
    }

    public void equalize()
    {
      int width = image.getWidth();
      int height = image.getHeight();

      int[] lut = new int[ MAX];
        
      int sum = 0;
      int n_p = width*height;
      // Scales the running pixel count so that the cumulative total over all pixels maps to MAX-1.
      // Example: 10000 pixels gives 0.0255 per pixel.
      double scale_k = (double)(MAX-1)/(double)n_p;
      for( int i = 0; i < MAX; i++)
      {
        sum += histogram[ i];
        lut[ i] = (int)Math.Round( (double)(sum*scale_k));
      }
        
      for( int y = 0; y < height; y++) 
      {
        for( int x = 0; x < width; x++) 
        {
          // As in stretch, the table is applied to red, green and blue separately.
          int pixel = image.getPixel( y, x);
          image.setPixel( y, x, (lut[ (pixel >> 16) & 0xff] << 16) + (lut[ (pixel >> 8) & 0xff] << 8) + lut[ pixel & 0xff]);
        } //x
      } //y
    } //equalize
  }
}
//+++++ SELTANIA.Vision.Util.ImageDebugger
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
    private int lastColor = 0; // last color used when displaying shapes

    public ImageDebugger( Image backImage)
    {
      int dx=800;
      int dy=800;
      outputImage = new Bitmap( dx, dy);
      g2 = Graphics.FromImage( outputImage);
      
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
      image.Save( fileName, ImageFormat.Png);
    }
    // --------------------------------------------
    // Commands
    // --------------------------------------------
    public void exportLines( SELTANIA.Vision.Util.Vector pLines)
    { // Display lines in the debugger.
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
      // The colour advances before drawing, so the first line or point uses index 1, not Red.
      lastColor++;
      lastColor %= colors.GetLength( 0);
      using( Pen pen = new Pen( colors[ lastColor]))
        g2.DrawLine( pen, (int)l.x1, (int)l.y1, (int)l.x2, (int)l.y2);
    }

    public void exportPoint( SELTANIA.Vision.Recognition.RPoint p)
    {
      lastColor++;
      lastColor %= colors.GetLength( 0);
      // A zero-length line draws the single point.
      using( Pen pen = new Pen( colors[ lastColor]))
        g2.DrawLine( pen, (int)p.x, (int)p.y, (int)p.x, (int)p.y);
    }

    /// <summary>
    /// Disposes the Graphics, so this debugger accepts no further drawing after export. Errors
    /// while saving are printed rather than thrown.
    /// </summary>
    public void export( String file)
    { // Write the content of the debugger in a file.
      g2.Dispose();
      g2 = null;
      try
      {
        saveToPNG( outputImage, file);
      }
      catch( Exception e)
      {
        Console.Write( e.StackTrace);
      }
    }
  }
}
//+++++ SELTANIA.Vision.Util.MathTools
namespace SELTANIA.Vision.Util
{
  public class MathTools
  {
    public static double toRadians( double d)
    {
      return Math.PI/180*d;
    }
    public static double toDegrees( double r)
    {
      return r/(Math.PI/180);
    }
  }
}
//+++++ SELTANIA.Vision.Util.RDouble
namespace SELTANIA.Vision.Util
{
  public class RDouble
  {
    // ---------------------------------------------
    // Basic
    // ---------------------------------------------
    private double dvalue = 0;

    public RDouble( double d)
    {
      dvalue = d;
    }

    public double doubleValue()
    {
      return dvalue;
    }
  }
}
//+++++ SELTANIA.Vision.Util.RInteger
namespace SELTANIA.Vision.Util
{
  public class RInteger
  {
    // ---------------------------------------------
    // Basic
    // ---------------------------------------------
    private int ivalue = 0;

    public RInteger( int i)
    {
      ivalue = i;
    }

    public int intValue()
    {
      return ivalue;
    }
  }
}
//+++++ SELTANIA.Vision.Util.SystemProperties
namespace SELTANIA.Vision.Util
{
  // This class is used for providing central information about properties such as debugging.
  public class SystemProperties
  {
    // --------------------------------------------
    // supported properties
    // --------------------------------------------
    private static bool bDebug = false;

    // --------------------------------------------
    // getters and setters
    // --------------------------------------------
    public static bool getDebug() 
    { 
      return bDebug;
    }

    public static void setDebug( bool b)
    { 
      bDebug = b;
    }

    // Test whether further parameters are assigned to the application.
    public static void registerAppArgs(String[] a) 
    { 
      for( int i = 0; i < a.GetLength( 0); i++)
      {
        if( a[ i].Equals( "-debug"))
          SystemProperties.setDebug( true);
      }
    }
    
    // ..............................
    // Properties
    // ..............................
    public static String getProperty( String name, String def)
    {
      try
      {
        String s = Environment.GetEnvironmentVariable( name);
        if( s == null)
          return def;
        // An empty variable counts as unset and also returns the default.
        if( s.Length == 0)
          return def;
        return s;
      }
      catch( Exception)
      {
        return def;
      }
    }

    // Sets the property for this process; getProperty reads it back from the environment.
    public static void setProperty( String name, String value)
    {
      Environment.SetEnvironmentVariable( name, value);
    }
  }
}
namespace SELTANIA.Vision.Progress
{
  public interface IProgressListener
  {
    void onProgress( double percentage, String info);
  }
}
