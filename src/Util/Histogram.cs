/*
 * Builds a 256-bin grey histogram of an RImage when constructed, together with a truncated mean
 * and a cumulative count table. It offers a threshold search, a contrast stretch and an
 * equalization. stretch and equalize write back into the same RImage, but the counts and mean are
 * not recomputed, so later calls still see the values from construction.
 */
using System;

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
      // Never set to true, so only the grey branch below runs.
      bool singlechannel = false;
      int n = 0;
      int p, r, g, b;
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
            // Adding 0.5 makes the truncation round. White (255,255,255) gives 255.47, so it lands
            // in bin 255; (1,0,0) gives 0.83 and lands in bin 0.
            grey = r * 0.3333 + g * 0.3333 + b * 0.3333 + 0.5;
            histogram[ (int)grey]++;
            sum += (int)grey;
          }
        }
      }

      // sum/n is integer division, so the mean is truncated before Round: 250/3 gives 83. An image
      // with no pixels makes n zero and throws DivideByZeroException.
      mean = (int)Math.Round( (double)(sum/n));

      // cumulative[c] counts the pixels whose grey level is at most c.
      cumulative[ 0] = histogram[ 0];
      for( int c =  1; c < histogram.GetLength( 0); c++)
        cumulative[ c] = histogram[ c] + cumulative[ c-1];
    }
    // ---------------------------------------------
    // Core
    // ---------------------------------------------
    public int getThreshold()
    {
      // The search starts at 128 and splits the histogram into levels below t1 and levels at or
      // above it. The new threshold is the truncated average of the two class means. It stops when
      // the threshold repeats or after 41 rounds. Example: half the pixels at 20 and half at 200
      // give means 20 and 200, so the threshold becomes 110, and the next round confirms 110.
      int t1 = 0;
      int t2 = 128;
      int sum;
      double s1, s2;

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
        // An empty class takes t1 as its mean.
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

      // 10/200 means each end cuts off 5% of the pixels: 500 for a 100×100 image.
      int percentage = 10;
      int nPoints;
      if( percentage > 0)
        nPoints = image.getWidth() * image.getHeight() * percentage / 200;
      else
        nPoints = 0;

      int i = -1;
      bool found = false;
      int sum = 0;

      // t1 is the lowest level at which the running count from the dark end exceeds nPoints.
      do
      {
        i++;
        sum += histogram[ i];
        found = sum > nPoints;
      } while( (!found) && (i < 255));
      t1 = i;

      i = MAX;
      sum = 0;
      // t2 is found the same way from the bright end.
      do
      {
        i--;
        sum += histogram[ i];
        found = sum > nPoints;
      } while( !found && (i > 0));
      t2 = i;

      // Without a spread between the cuts the image is left unchanged, which also avoids dividing
      // by zero below.
      if( t2 <= t1)
        return;

      int[] stretchLut = new int[ MAX];
      int j;
      for( j = 0; j < MAX; j++)
      {
        int k = j - t1;
        // Linear map from t1 to 0 and t2 to 256, clipped to 255. With t1=50 and t2=150, level 100
        // maps to 128.
        k = 256 * k/(t2-t1);
        if( k < 0) k = 0;
        if( k > 255) k = 255;
        stretchLut[ j] = k;
      }

      int width = image.getWidth();
      int height = image.getHeight();
      j = 0;
      int pixel;
      int red, green, blue;
      // The grey-based table is applied to red, green and blue separately.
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

    /// <summary>
    /// The truncated mean from construction; stretch and equalize do not update it.
    /// </summary>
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
      // Each level maps to round(255 × share of pixels at or below it). With two pixels at 0 and
      // two at 255, level 0 gives round(127.5)=128 and level 255 gives 255.
      double scale_k = (double)(MAX-1)/n_p;
      for( int i = 0; i < MAX; i++)
      {
        sum += histogram[ i];
        lut[ i] = (int)Math.Round( sum*scale_k);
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
