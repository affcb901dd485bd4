/*
 * Turns an RImage into line segments by repeatedly tracing chains of pixels. Each findLine call
 * starts at the first pixel that still equals RImage.BACKGROUND. It writes 1 into every pixel it
 * takes, so the input image is changed. It follows 8-connected neighbours for as long as every
 * collected point stays within one pixel of the chord from the start to the next candidate.
 * vectorize keeps calling findLine until no start pixel is left.
 */
using System;

namespace SELTANIA.Vision.Recognition
{
  public class Vectorizer
  {
    // --------------------------------------------
    // Basic
    // --------------------------------------------
    private SELTANIA.Vision.Util.Vector points = new SELTANIA.Vision.Util.Vector();
    public VectorizedImage vectorize( RImage image)
    {
      VectorizedImage newImage = new VectorizedImage();
      Line l = findLine( image);
      // Each call marks at least its start pixel, so the loop ends once no pixel in the scanned
      // area equals background.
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
      // p1 is the chain's start, pFirst its last accepted point and pts every accepted point in
      // order.
      RPoint p1 = null, p2 = null, pFirst = null;
      SELTANIA.Vision.Util.Vector pts = new SELTANIA.Vision.Util.Vector();
      int background = RImage.BACKGROUND;
      // Pixels are overwritten with this value so that later scans and neighbour searches no
      // longer match them.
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

      // Returning null here is what ends vectorize.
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
          // The rejected p2 stays unmarked, so a later findLine scan can start a new chain from
          // it.
          return new Line( p1.x, p1.y, pFirst.x, pFirst.y);
        }
      }
      // The chain ran out of unmarked neighbours. A lone pixel gives a zero-length line with both
      // ends at p1.
      return new Line( p1.x, p1.y, pFirst.x, pFirst.y);
    }
    
    private RPoint getNeighbour( RImage image, RPoint p, int color)
    {
      // The offsets are tried in a fixed order: east, south-east, south, south-west, west,
      // north-west, north, north-east (y grows downward). The first match wins, so chains prefer
      // running right.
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
        // Same bounds as the start scan: the last column and row are never returned.
        if( ( pNext.x < image.getWidth() - 1) && (pNext.y < image.getHeight() - 1))
          if( ( pNext.x >= 0) && (pNext.y >= 0))
            if( image.getPixel( (int)pNext.y, (int)pNext.x) == color)
              return pNext;
      }
      return null;
    }

    /// <summary>
    /// The chord runs from the first point to (x, y); c is its slope and d its y-intercept. For
    /// each later point, distance is the smaller of its horizontal and vertical offsets from the
    /// chord, not the perpendicular one. Example: a start at (0,0) and a candidate at (4,2) give
    /// c=0.5 and d=0. The point (2,2) gives ix=4 and iy=1, so the distance is min(2,1)=1. That is
    /// not over 1, so it is accepted.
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
      // A chord that is vertical (a==0) or horizontal (b==0) is handled below without a slope,
      // which avoids dividing by zero.
      if( ( a != 0) && ( b != 0))
      {
        c = b/a;
        d = y-c*x;
      }
      // Index 0 is the chord's own end, so checking starts at 1.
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
