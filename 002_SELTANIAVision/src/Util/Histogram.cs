/*
 * Holds a grey-level histogram of an RImage and derives three operations from it: an iterative
 * threshold, a contrast stretch that clips five percent of the pixels at each end, and histogram
 * equalization. stretch and equalize rewrite the image's pixels in place through a lookup table
 * built from the bin counts, while getThreshold only reads the counts. All three rely on
 * histogram, MAX and image already being set.
 */
using System;

using SELTANIA.Vision.Recognition;


namespace SELTANIA.Vision.Util
{
    /* This class represents an Image histogram. Besides a few methods for processing, it contains
     * functions for finding the image-mean, for calculating threshold pixel, for stretching and 
     * doing other fancy stuff, that could help building powerfull pscientific applications.
     */ 
    public class Histogram
    {
        int MAX = 0;
        int[] histogram = null;
        int[] cumulative = null;
        RImage image = null;
        int mean = 0;
        public int getThreshold ()
        {
            int T = 0;
            int Told = 128;
            int total = 0;
            double m1;
            double m2;
            int counter = 0;
            // Intermeans iteration: split the bins at T, take the mean level below T and at or
            // above T, and move T to their midpoint until it stops changing. Example: all pixels
            // at 50 or 200 give m1=50 and m2=200, so T goes from 128 to 125, and the next pass
            // repeats 125 and stops.
            while (Told != T) {
                counter++;
                T = Told;
                m1 = m2 = 0;
                total = 0;
                for (int i = 0; i < T; i++) {
                    m1 += histogram [i] * i;
                    total += histogram [i];
                } 
                // An empty side falls back to T itself, so the division never uses a zero count.
                if (total == 0) m1 = T; else m1 /= total;
                total = 0;
                for (int i = T; i < MAX; i++) {
                    m2 += histogram [i] * i;
                    total += histogram [i];
                }
                if (total == 0) m2 = T; else m2 /= total;
                Told = (int)((m1 + m2) / 2);	
                // Caps the loop at 41 passes and returns the last midpoint even if T has not
                // settled.
                if (counter > 40) {
                    break;
                }			
            }	
            return Told;
        }
        public void stretch ()
        {
            int x1 = 0; 
            int x2 = 0;
            int stretchSize;
            int DEFAULT_STRETCH = 10;
            // 10/200 is five percent of all pixels; x1 and x2 are the first bins from each end
            // where the running count exceeds that amount.
            if (DEFAULT_STRETCH > 0)
		    	stretchSize = (int)(image.getWidth () * image.getHeight () * DEFAULT_STRETCH / (double)200);
            else
                stretchSize = 0;
            int i = -1;
            bool found = false;
            int count = 0;

            do {
                ++i;
                count += histogram [i];
                found = count > stretchSize;
            } while (!found && i < 255);

            x1 = i;

            i = 256;
            count = 0;

            do {
                --i;
                count += histogram [i];
                found = count > stretchSize;
            } while (!found && i > 0);

            x2 = i;

            // With no spread left between the cut points, the image is left unchanged.
            if (x2 <= x1)
                return;

            int[] lut = new int[256];

            // Linear map that sends x1 to 0 and x2 to 256, clamped to 0..255. For example, x1=20
            // and x2=220 map 120 to 256*100/200=128.
            for (int j = 0; j < 256; j++) {
                int value2 = j - x1;
                value2 = (int)(256.0 * value2 / (x2 - x1));
                if (value2 < 0)
                    value2 = 0;
                if (value2 > 255)
                    value2 = 255;
                lut [j] = value2;
            }


            int width=image.getWidth();
            int height=image.getHeight();
            int pixToProcess = 0;
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++) {
                    pixToProcess++;
                    // Pixels are treated as packed 0xRRGGBB, and each channel goes through the
                    // same table.
                    int v = (int)image.getPixel (y, x);
                    int rr = (v & 0xFF0000) >> 16;
                    int gg = (v & 0x00FF00) >> 8;
                    int bb = (v & 0x0000FF) >> 0;

                    rr = lut [rr];
                    gg = lut [gg];
                    bb = lut [bb];
                    v = (rr << 16) + (gg << 8) + bb;    
                    image.setPixel (y, x, v);                   
                }
            }
        }
        public int getMean ()
        {
            return mean;
        }
        public void equalize ()
        {
           
            int width=image.getWidth ();
            int height=image.getHeight ();
            int[] lut = new int[MAX];
            int sum = 0;
            // Each level maps to its cumulative pixel count scaled to 0..MAX-1. For example, with
            // MAX=256 and 100 pixels, a level with 50 pixels at or below it gives
            // round(127.5)=128. Pixel values index lut directly, so they must be below MAX.
            double scale_factor = (MAX - 1) / (double)(width * height);
            for (int i = 0; i < MAX; ++i) {
                sum += histogram [i];
                lut [i] = (int)(System.Math.Round (sum * scale_factor));
            }
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < height; y++)
                    image.setPixel (y, x, lut [image.getPixel (y, x)]);				
            }
        }
    }
}
