using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing;
using SELTANIA.Vision.Recognition;

namespace SELTANIA.Vision {


/**
* This class represents an image in memory
*/

public class RImage {
   /// <summary>
   /// Pixel values are packed 0xRRGGBB, so white is the foreground and black (0) the background.
   /// </summary>
   public static int FOREGROUND = 0xffffff;
   public static int BACKGROUND = 0;
   
   private bool[,] visited=null;
   /// <summary>
   /// Indexed [x, y] (column first), while the public accessors take (row, col).
   /// </summary>
   private int[,] bmp=null;
   private int width=0;
   private int height=0;
   
   private System.Drawing.Bitmap image = null;
   
     /**
     * The constructor takes a Bitmap object, whose pixels are read into memory
     */
   public RImage (System.Drawing.Bitmap im) {
      image = im;
      width = im.Width;
      height = im.Height;
      // Cells left unread by the loop below stay 0, the background value.
      this.bmp=new int[width,height];
      
      BitmapData bmd=null;
      
      Rectangle rect = new Rectangle(0,0,width,height);
      bmd = im.LockBits(rect,ImageLockMode.ReadOnly,im.PixelFormat == PixelFormat.Format32bppArgb ? im.PixelFormat : PixelFormat.Format24bppRgb);
      
   // Bytes per pixel: 4 only for 32bpp ARGB, otherwise 3; other pixel formats are locked as 24bpp
   // RGB, so they are read with a stride of 3.
   int pitch = 3;
   if (im.PixelFormat == PixelFormat.Format32bppArgb)
         pitch = 4;
      
      // The last column and row are not read; getPixel(int,int) reports them as background anyway.
      for (int i=0;i<width-1;i++) {
         for (int j=0;j<height-1;j++) {
         
          try {
            // ReadInt32 reads four bytes, and the mask keeps the lowest, which is the byte at the
            // given offset. Memory order is B, G, R, so R=0x12, G=0x34, B=0x56 packs to 0x123456.
            int R = Marshal.ReadInt32(bmd.Scan0,bmd.Stride*j+i*pitch+2)&0xff;
            int G = Marshal.ReadInt32(bmd.Scan0,bmd.Stride*j+i*pitch+1)&0xff;
            int B = Marshal.ReadInt32(bmd.Scan0,bmd.Stride*j+i*pitch)&0xff;
            bmp[i,j] =  (R << 16) + (G << 8) + B;
          }
          catch (System.Exception exc) {
            // A failed read leaves that pixel 0 and the loop continues.
            System.Console.WriteLine(exc.Message);
          }
         }
      }
         // Must run after the loop; bmd.Scan0 is not valid once unlocked.
         im.UnlockBits(bmd);

      
   }

   /// <summary>
   /// No Bitmap is kept, so getImage returns null and getCopy cannot be used on such an image.
   /// </summary>
   public RImage(int w,int h) {
      width=w;
      height=h;
      bmp=new int[width,height];
  }

   /**
   * Returns the width of the image
   */
  public int getWidth() {return width;}

   /**
   * Returns the height of the image
   */
  public int getHeight() {return height;}

  public Bitmap getImage() {
     return image;
  }
  
  /**
   * Returns a copy of the current image
   */
  public RImage getCopy() {

     // Create final image and get handle to its raster
     Bitmap copy = new Bitmap(width,height,PixelFormat.Format24bppRgb);
     Graphics graphics = Graphics.FromImage(copy);
     
     // White fill first, so transparent areas of the source become white in the 24bpp copy.
     using (SolidBrush white = new SolidBrush(Color.White))
        graphics.FillRectangle(white,new Rectangle(0,0,width,height));

     graphics.DrawImage(image,0,0,width,height);
     graphics.Dispose();


     // The copy is re-read from the new bitmap, so pixels changed with setPixel are not carried over.
     return new RImage(copy);
     
  }

  /**
   * Sets a deep value for the given row and column
   */
  public void setPixel(int row, int col,int val) {
    bmp[col,row]=val;
  }

  
  public void setPixel(RPoint p, int val) {
    setPixel((int)p.y,(int)p.x,val);
  }
  
  
  
  
   /**
   * Gets the grey value for the given row and column.
   */
public  int getGreyPixel(double row,double col) {
   // Negative coordinates are mirrored to positive ones rather than rejected.
   int rown=(int)Math.Abs(row);
   int coln=(int)Math.Abs(col);
   
   int R=(bmp[coln,rown] & 0xff0000)>>16;
   int G=(bmp[coln,rown] & 0x00ff00)>>8;
   int B=(bmp[coln,rown] & 0x0000ff);
   // Plain average of the three channels, rounded. For example, R=255, G=0, B=0 gives 84.99+0.5,
   // which truncates to 85.
   return (int)(R*.3333 + G*.3333 + B*.3333+.5);
   
   }

   public int getPixel(RPoint p) {
     // getNeightbour returns null past the image edge, so a missing neighbour counts as
     // background.
     if (p==null) return BACKGROUND;
     return getPixel(p.y,p.x);
   }
   
   /**
   * Gets the deep value for the given row and column. If the position falls outside the image, the backGround value
   * will be returned.
   */
  public  int getPixel(double row,double col) {
    return getPixel((int)Math.Round(row),(int)Math.Round(col));
  }

    /**
   * Gets the deep value for the given row and column. If the position falls outside the image, the backGround value
   * will be returned.
   */
  public int getPixel(int row, int col) {
  
       // The last column and row also count as outside. Negative indices are not checked here.
       if (col>=bmp.GetLength(0)-1)
         return BACKGROUND;

       if (row>=bmp.GetLength(1)-1)
         return BACKGROUND;
         
         
       return bmp[col,row];

  }
  
  public int getRPixel(int row,int col) {
    return (bmp[col,row] & 0xff0000) >> 16;
  }
  public void setRPixel(int row,int col,int val) {
     int pixel = getPixel(row,col);
     pixel = (pixel & 0x00ffff) | (val << 16);  
     setPixel(row,col,pixel); 
  
  }
  
  
 
  
  public  int getGPixel(int row,int col) {
    return (bmp[col,row] & 0xff00) >> 8;
  }
  public void setGPixel(int row,int col,int val) {
     int pixel = getPixel(row,col);
     pixel = (pixel & 0xff00ff) | (val << 8);  
     setPixel(row,col,pixel);
  }
  
  
  
  public int getBPixel(int row,int col) {
    return (bmp[col,row] & 0xff);
  }
  public void setBPixel(int row,int col,int val) {
     int pixel = getPixel(row,col);
     pixel = (pixel & 0xffff00) | val;
     setPixel(row,col,pixel);
  }

  
  public void initializeVisited() {
    visited=new bool[width,height];
  }
     
  public void setVisited(RPoint p) {
    visited[(int)p.x,(int)p.y]=true;
  }
  public void setVisited(int x,int y) {
    visited[x,y]=true;
  }
  public bool getVisited(RPoint p) {
    return visited[(int)p.x,(int)p.y];
  }
   public bool getVisited(int x,int y) {
    return visited[x,y];
  }
  
  /// <summary>
  /// True if any of the four edge neighbours (1, 3, 5, 7) is background or lies outside the image.
  /// </summary>
  public bool isInPerimeter4(RPoint point) {
    if (getPixel(getNeightbour(point,1))==BACKGROUND) return true;
    if (getPixel(getNeightbour(point,3))==BACKGROUND) return true;
    if (getPixel(getNeightbour(point,5))==BACKGROUND) return true;
    if (getPixel(getNeightbour(point,7))==BACKGROUND) return true;
    return false;
  }
  
  
    /**
   * The eight neightbours are numbered as follows:
   * <pre>
   * 7 8 1
   * 6   2
   * 5 4 3
   * </pre>
   */
  public RPoint getNeightbour(RPoint point,int p) {
    // In code, 1 is x+1, 3 is y+1, 5 is x-1 and 7 is y-1. Even numbers are the diagonals. Any
    // other p, or a step past the edge, returns null.
    if (p==1)
      if (point.x<getWidth()-1)
        return new RPoint(point.x+1,point.y);
    if (p==8)
      if (point.x<getWidth()-1 && point.y>0)
        return new RPoint(point.x+1,point.y-1);
    if (p==7)
      if (point.y>0)
        return new RPoint(point.x,point.y-1);
    if (p==6)
      if (point.x>0 && point.y>0)
        return new RPoint(point.x-1,point.y-1);
    if (p==5)
      if (point.x>0)
        return new RPoint(point.x-1,point.y);
    if (p==4)
      if (point.x>0 && point.y<getHeight()-1)
        return new RPoint(point.x-1,point.y+1);
    if (p==3)
      if (point.y<getHeight()-1)
        return new RPoint(point.x,point.y+1);
    if (p==2)
      if (point.y<getHeight()-1 && point.x<getWidth()-1)
        return new RPoint(point.x+1,point.y+1);
    return null;
  }

}
}
