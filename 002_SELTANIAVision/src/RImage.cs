/*
 * Holds an image as packed 0xRRGGBB integers, read once from a Bitmap. It offers row-and-column
 * pixel access, grey conversion, per-channel edits, a visited mask and neighbour lookup for
 * tracing regions. The source Bitmap is kept, and this class never writes to it: every edit goes
 * to the integer array, so getImage and getCopy still give the picture as loaded.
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
        /// Binary images use white, 0xFFFFFF, for foreground and black, 0, for background.
        /// </summary>
        public static int FOREGROUND = 16777215;
        public static int BACKGROUND = 0;

        private bool[,] visited = null;
        /// <summary>
        /// Indexed [x, y], that is [column, row], while the public methods take the row first.
        /// </summary>
        private int[,] bmp = null;
        private int width = 0;
        private int height = 0;
        private Bitmap image = null;

        public RImage(Bitmap im)
        {
            image = im;
            width = im.Width;
            height = im.Height;
            bmp = new int[width, height];
            Rectangle rect = new Rectangle(0, 0, width, height);
            // Reads the locked buffer directly: 3 bytes per pixel, as every format but 32bpp ARGB
            // is locked as 24bpp RGB, with blue at the lowest byte of each pixel.
            BitmapData data = im.LockBits(rect, ImageLockMode.ReadOnly, im.PixelFormat == PixelFormat.Format32bppArgb ? im.PixelFormat : PixelFormat.Format24bppRgb);
            int bytesPerPixel = 3;
            if (im.PixelFormat == PixelFormat.Format32bppArgb)
                bytesPerPixel = 4;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    int offset = data.Stride * y + x * bytesPerPixel;
                    // Each channel is the single byte at that offset, so the last pixel reads
                    // nothing past the buffer; for offset 12, red comes from byte 14.
                    int red = Marshal.ReadByte(data.Scan0, offset + 2) & 255;
                    int green = Marshal.ReadByte(data.Scan0, offset + 1) & 255;
                    int blue = Marshal.ReadByte(data.Scan0, offset) & 255;
                    bmp[x, y] = (red << 16) + (green << 8) + blue;
                }
            }
            im.UnlockBits(data);
        }

        /// <summary>
        /// Leaves the Bitmap null and every pixel 0, which is BACKGROUND.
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
            // Drawing onto a white 24-bit canvas turns any transparency into white before the
            // pixels are read again.
            Bitmap copy = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(copy);
            using (SolidBrush white = new SolidBrush(Color.White))
                g.FillRectangle(white, new Rectangle(0, 0, width, height));
            g.DrawImage(image, 0, 0, width, height);
            g.Dispose();
            g = null;
            return new RImage(copy);
        }

        public void setPixel(int row, int col, int val)
        {
            bmp[col, row] = val;
        }

        public void setPixel(RPoint p, int val)
        {
            setPixel((int)p.y, (int)p.x, val);
        }

        /// <summary>
        /// Math.Abs mirrors negative coordinates and the cast truncates fractions. Grey is the
        /// rounded mean of the three channels: pure red 255, 0, 0 gives 85.49, so 85, and white
        /// gives 255.
        /// </summary>
        public int getGreyPixel(double row, double col)
        {
            int r = (int)Math.Abs(row);
            int c = (int)Math.Abs(col);
            int red = (bmp[c, r] & 16711680) >> 16;
            int green = (bmp[c, r] & 65280) >> 8;
            int blue = bmp[c, r] & 255;
            return (int)(red * 0.3333 + green * 0.3333 + blue * 0.3333 + 0.5);
        }

        /// <summary>
        /// A null point, which getNeightbour returns off the image edge, reads as BACKGROUND.
        /// </summary>
        public int getPixel(RPoint p)
        {
            if (p == null)
                return BACKGROUND;
            return getPixel(p.y, p.x);
        }

        /// <summary>
        /// Rounds fractional coordinates to the nearest pixel.
        /// </summary>
        public int getPixel(double row, double col)
        {
            return getPixel((int)Math.Round(row), (int)Math.Round(col));
        }

        public int getPixel(int row, int col)
        {
            return bmp[col, row];
        }

        public int getRPixel(int row, int col)
        {
            return (bmp[col, row] & 16711680) >> 16;
        }

        /// <summary>
        /// Keeps green and blue through the 0x00FFFF mask and puts val into the red byte; values
        /// above 255 would spill past that byte.
        /// </summary>
        public void setRPixel(int row, int col, int val)
        {
            int pixel = getPixel(row, col);
            pixel = pixel & 65535 | val << 16;
            setPixel(row, col, pixel);
        }

        public int getGPixel(int row, int col)
        {
            return (bmp[col, row] & 65280) >> 8;
        }

        public void setGPixel(int row, int col, int val)
        {
            int pixel = getPixel(row, col);
            // The mask keeps red and blue and clears the green byte before val is shifted in.
            pixel = pixel & 16711935 | val << 8;
            setPixel(row, col, pixel);
        }

        public int getBPixel(int row, int col)
        {
            return bmp[col, row] & 255;
        }

        public void setBPixel(int row, int col, int val)
        {
            int pixel = getPixel(row, col);
            // The mask keeps red and green and clears the blue byte before val is ORed in.
            pixel = pixel & 16776960 | val;
            setPixel(row, col, pixel);
        }

        /// <summary>
        /// Must be called before any visited accessor; calling it again clears all earlier marks.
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

        /// <summary>
        /// True when any of the four direct neighbours is background or lies off the image, so
        /// every pixel on the image border counts as perimeter.
        /// </summary>
        public bool isInPerimeter4(RPoint point)
        {
            if (getPixel(getNeightbour(point, 1)) == BACKGROUND)
                return true;
            else if (getPixel(getNeightbour(point, 3)) == BACKGROUND)
                return true;
            else if (getPixel(getNeightbour(point, 5)) == BACKGROUND)
                return true;
            else if (getPixel(getNeightbour(point, 7)) == BACKGROUND)
                return true;
            return false;
        }

        /// <summary>
        /// Numbers the neighbours from +x turning toward +y: 1 (x+1, y), 2 (x+1, y+1), 3 (x, y+1),
        /// 4 (x−1, y+1), 5 (x−1, y), 6 (x−1, y−1), 7 (x, y−1), 8 (x+1, y−1). It returns null for
        /// any other number or for a neighbour outside the image.
        /// </summary>
        public RPoint getNeightbour(RPoint point, int p)
        {
            if (p == 1 && point.x < getWidth() - 1)
                return new RPoint(point.x + 1, point.y);
            else if (p == 8 && point.x < getWidth() - 1 && point.y > 0)
                return new RPoint(point.x + 1, point.y - 1);
            else if (p == 7 && point.y > 0)
                return new RPoint(point.x, point.y - 1);
            else if (p == 6 && point.x > 0 && point.y > 0)
                return new RPoint(point.x - 1, point.y - 1);
            else if (p == 5 && point.x > 0)
                return new RPoint(point.x - 1, point.y);
            else if (p == 4 && point.x > 0 && point.y < getHeight() - 1)
                return new RPoint(point.x - 1, point.y + 1);
            else if (p == 3 && point.y < getHeight() - 1)
                return new RPoint(point.x, point.y + 1);
            else if (p == 2 && point.y < getHeight() - 1 && point.x < getWidth() - 1)
                return new RPoint(point.x + 1, point.y + 1);
            return null;
        }
    }
}
