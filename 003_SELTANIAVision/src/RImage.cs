/*
 * Holds an image as a grid of 24-bit RGB integers indexed [x, y], read once from a Bitmap, with
 * accessors that take row then column and swap into that order. Pixel writes go only to the grid.
 * The Bitmap kept alongside serves getImage and getCopy, so a copy shows the original picture, not
 * later edits. A visited grid and an eight-way neighbour lookup support walks over pixel regions;
 * initializeVisited must run before the visited accessors are used.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SELTANIA.Vision.Recognition;

namespace SELTANIA.Vision
{
    public class RImage
    {
        /// <summary>
        /// As RGB values, FOREGROUND is white and BACKGROUND is black; thresholding marks dark
        /// pixels as FOREGROUND.
        /// </summary>
        public static int FOREGROUND = 0xFFFFFF;
        public static int BACKGROUND = 0x000000;

        /// <summary>
        /// Indexed [x, y] like bmp, and null until initializeVisited runs.
        /// </summary>
        bool[,] visited = null;
        int[,] bmp = null;
        int width = 0;
        int height = 0;

        System.Drawing.Bitmap image = null;

        public RImage(Bitmap im)
        {
            image = im;
            width = im.Width;
            height = im.Height;
            bmp = new int[width, height];
           
            System.Drawing.Imaging.BitmapData bitmapData;
            
            Rectangle rec = new Rectangle(0, 0, width, height);
            

            // Only 32bpp ARGB is locked in its own format, with 4 bytes per pixel; every other
            // format is locked as 24bpp RGB, so it is read as 3 bytes per pixel.
            bitmapData = im.LockBits(rec, System.Drawing.Imaging.ImageLockMode.ReadOnly, im.PixelFormat == PixelFormat.Format32bppArgb ? im.PixelFormat : PixelFormat.Format24bppRgb);


            int bytesPerPixel = 3;
            if (im.PixelFormat == PixelFormat.Format32bppArgb)
                bytesPerPixel = 4;
            
            // Despite the names, row runs over x (the width) and col over y (the height), so the
            // byte offset is Stride * y + x * bytesPerPixel.
            for (int row = 0; row < width; row++)
            {
                for (int col = 0; col < height; col++)
                {
                    // Each pixel is stored in memory as B, G, R, so red sits at offset +2.
                    // ReadByte reads that single byte, so the last pixel reads nothing past the
                    // buffer.
                    int r = Marshal.ReadByte(bitmapData.Scan0, bitmapData.Stride * col + row * bytesPerPixel + 2) & 0xFF;
                    int g = Marshal.ReadByte(bitmapData.Scan0, bitmapData.Stride * col + row * bytesPerPixel + 1) & 0xFF;
                    int b = Marshal.ReadByte(bitmapData.Scan0, bitmapData.Stride * col + row * bytesPerPixel) & 0xFF;

                    // Packs red, green and blue as 0xRRGGBB; alpha is dropped for 32-bit images.
                    bmp[row, col] = (r << 16) + (g << 8) + b;

                }
            }
            im.UnlockBits(bitmapData);

        }

        /// <summary>
        /// No Bitmap is attached here, so getImage returns null for such an image.
        /// </summary>
        public RImage(int w, int h)
        {
            width = w;
            height = h;
            bmp = new int[width, height];

        }

        public int getWidth()
        {
            return width;
        }

        public int getHeight()
        {
            return height;
        }

        public Bitmap getImage()
        {
            return image;
        }

        public RImage getCopy()
        {

            Bitmap bmp1 = new Bitmap(width,height,PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(bmp1);
            // The white fill shows through transparent parts of the source, so those parts copy as
            // white rather than black.
            using (SolidBrush white = new SolidBrush(Color.White))
                g.FillRectangle(white, new Rectangle(0, 0, width, height));

            // Draws the source at the copy's own size, and the new RImage then reads it back into
            // a fresh grid.
            g.DrawImage(image, 0, 0, width, height);
            g.Dispose();
            g = null;
            RImage im = new RImage(bmp1);

            return im;
        }

        public void setPixel(int row, int col, int val)
        {

            // row is y and col is x, so the grid index is [x, y].
            bmp[col, row] = val;
        }

        public void setPixel(RPoint p, int val)
        {

            // An RPoint's x is the column and its y is the row.
            setPixel((int)p.y, (int)p.x, val);

        }

        public int getGreyPixel(double row, double col)
        {

            // Negative coordinates are turned into positive ones by Math.Abs, not rejected.
            int i_row = (int)Math.Abs(row);
            int i_col = (int)Math.Abs(col);

            int r = (bmp[i_col, i_row] & 0xFF0000) >> 16;
            int g = (bmp[i_col, i_row] & 0xFF00) >> 8;
            int b = bmp[i_col, i_row] & 0xFF;

            // Weights the three channels equally and adds 0.5 before truncating; white (255, 255,
            // 255) gives 254.97 + 0.5, which truncates to 255.
            return (int)(r * 0.3333 + g * 0.3333 + b * 0.3333+0.5);

        }

        public int getPixel(RPoint p)
        {
            // A null point, which getNeightbour returns beyond the border, reads as BACKGROUND.
            if (p == null)
                return BACKGROUND;

            return getPixel(p.y, p.x);
        }

        public int getPixel(double row, double col)
        {
            
            // Math.Round rounds halves to even by default, so 2.5 reads pixel 2 and 3.5 reads
            // pixel 4.
            return getPixel((int)Math.Round(row), (int)Math.Round(col));
        }

        public int getPixel(int row, int col)
        {
            
            return bmp[col, row];

        }

        public int getRPixel(int row, int col)
        {

            return ((bmp[col, row] & 0xFF0000) >> 16);
        }

        public void setRPixel(int row, int col, int val)
        {
            int pix = getPixel(row, col);


            // Keeps green and blue and ORs in the new red; for example, red 0x12 written into
            // 0x345678 gives 0x125678. Values above 255 are not masked.
            pix = pix & 0x00FFFF;
            pix = pix | (val << 16);

            setPixel(row, col, pix);

        }

        public int getGPixel(int row, int col)
        {
            return ((bmp[col, row] & 0x00FF00) >> 8);
        }

        public void setGPixel(int row, int col, int val)
        {
            int pix = getPixel(row, col);


            pix = pix & 0xFF00FF;
            pix = pix | (val << 8);

            setPixel(row, col, pix);

        }

        public int getBPixel(int row, int col)
        {
            return bmp[col, row] & 0x00FF;
        }

        public void setBPixel(int row, int col, int val)
        {
            int pix = getPixel(row, col);


            pix = pix & 0xFFFF00;
            pix = pix | val;

            setPixel(row, col, pix);

        }


        /// <summary>
        /// Allocates a new grid with every entry false, discarding earlier marks.
        /// </summary>
        public void initializeVisited()
        {
            visited = new bool[width, height];

        }


        public void setVisited(RPoint p)
        {
            visited[(int)p.x, (int)p.y] = true;

        }

        public void setVisited(int x, int y)
        {
            visited[x, y] = true;

        }

        public bool getVisited(RPoint p)
        {
            return visited[(int)p.x, (int)p.y];

        }

        public bool getVisited(int x, int y)
        {
            return visited[x, y];

        }

        public bool isInPerimeter4(RPoint point)
        {


            // Checks only the four edge neighbours 1, 3, 5 and 7. A missing neighbour at the
            // border reads as background, so pixels on the image edge always count as perimeter.
            if (getPixel(getNeightbour(point, 1)) == BACKGROUND)
                return true;
            if (getPixel(getNeightbour(point, 3)) == BACKGROUND)
                return true;
            if (getPixel(getNeightbour(point, 5)) == BACKGROUND)
                return true;
            if (getPixel(getNeightbour(point, 7)) == BACKGROUND)
                return true;


            return false;


        }

        /// <summary>
        /// Numbers the neighbours around the point: 1 is x+1; 2 is x+1, y+1; 3 is y+1; 4 is x-1,
        /// y+1; 5 is x-1; 6 is x-1, y-1; 7 is y-1; 8 is x+1, y-1. Returns null when that neighbour
        /// lies outside the image or when p is not between 1 and 8.
        /// </summary>
        public RPoint getNeightbour(RPoint point, int p)
        {

            if (p == 1)
            {
                if (point.x < getWidth() - 1)
                    return new RPoint(point.x + 1, point.y);

            }


            if (p == 8)
            {
                if (point.x < getWidth() - 1 && point.y > 0)
                    return new RPoint(point.x + 1, point.y - 1);

            }

            if (p == 7)
            {
                if (point.y > 0)
                    return new RPoint(point.x, point.y - 1);

            }

            if (p == 6)
            {

                if (point.x > 0 && point.y > 0)
                    return new RPoint(point.x - 1, point.y - 1);

            }

            if (p == 5)
            {
                if (point.x > 0)
                    return new RPoint(point.x - 1, point.y);

            }


            if (p == 4)
            {


                if (point.x > 0 && point.y < getHeight() - 1)
                    return new RPoint(point.x - 1, point.y + 1);

            }

            if (p == 3)
            {
                if (point.y < getHeight() - 1)
                    return new RPoint(point.x, point.y + 1);

            }



            if (p == 2)
            {
                if (point.y < getHeight() - 1 && point.x < getWidth() - 1)
                    return new RPoint(point.x + 1, point.y + 1);

            }
            return null;

        }

    }
}
