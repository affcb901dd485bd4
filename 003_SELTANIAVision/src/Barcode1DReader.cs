/*
 * Finds and decodes one-dimensional barcodes in an image. scanInternal optionally stretches
 * contrast, reduces the image to two values, vectorizes it, finds candidate regions and measures
 * their bar widths. It then hands the widths to a fresh parser for each symbology whose flag is
 * set in symbologies, and each success becomes a BarcodeData that carries the candidate's corner.
 * If a pass finds nothing, scan flips applyContrast and runs again on a copy rebuilt from the
 * source bitmap. A ProgressMonitor, created on each scan call, brackets every stage as a
 * sub-process.
 */
using System;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Progress;
using SELTANIA.Vision.Progress.Impl;
using System.Drawing;
using System.Drawing.Imaging;
using SELTANIA.Vision.Barcode;


namespace SELTANIA.Vision
{
    public class Barcode1DReader
    {
        /// <summary>
        /// Single-bit flags. setSymbologies takes them combined with bitwise OR, scanInternal tests
        /// them with AND, and BarcodeData stores one of them as its type.
        /// </summary>
        public static int CODE128 = 1;
        public static int EAN8 = 2;
        public static int EAN13 = 4;
        public static int UPCA = 8;
        public static int UPCE = 16;
        public static int CODE39 = 32;
        public static int INTERLEAVED25 = 64;
        public static int IDENTCODE = 128;
        /// <summary>
        /// Only Code 128 is tried until setSymbologies changes this.
        /// </summary>
        protected int symbologies = CODE128;
        /// <summary>
        /// Persists across scan calls: after a scan falls back, the next scan starts with the
        /// flipped setting.
        /// </summary>
        protected bool applyContrast = false;
        /// <summary>
        /// Static, so the notice prints once per process rather than once per reader.
        /// </summary>
        protected static bool bInitialized = false;
        /// <summary>
        /// When true, intermediate images are saved as PNG files in the working directory and the
        /// measured widths are printed.
        /// </summary>
        bool debug = SystemProperties.getDebug();

        ProgressMonitor progressMonitor = null;
        IProgressListener progressListener = new ConsoleProgressListener();

        protected bool checkSum = true;


        public Barcode1DReader()
        {

           

            if (!bInitialized)
            {
                Console.WriteLine("RBarcode Vision evaluation version");
                Console.WriteLine("www.barcode-vendor.example");
                Console.WriteLine("-------------------------------------------");
                Console.WriteLine("WARNING! LIMITATIONS OF THE EVALUATION VERSION:");
                Console.WriteLine("It will display this notice.");
                Console.WriteLine("It will randomly replace some characters in the read value.");
                Console.WriteLine("-------------------------------------------");
                Console.WriteLine("- The evaluation version of the product can only be used for evaluation purposes. ");
                Console.WriteLine("- You may not include any component of this version in any final product or application.");
                Console.WriteLine("- You may not redistribute any components of this product.");
                Console.WriteLine("- You must delete this software after 30 days if you have not purchased the full version.");
                Console.WriteLine("- Reverse engineering, reverse compiling, or disassembly of the Software is expressly prohibited.");
                Console.WriteLine("-------------------------------------------");
                bInitialized = true;
            }
        }


        /// <summary>
        /// Takes a bitwise OR of the flag values; for example, EAN13 | CODE39 gives 36.
        /// </summary>
        public void setSymbologies(int s)
        {
            symbologies = s;
        }

        public void setProgressListener(IProgressListener l)
        {
            progressListener = l;
        }

        public BarcodeData[] scan(RImage inputImage)
        {

            
            
            // Created on each call, so scanInternal depends on scan having set it first.
            progressMonitor = new ProgressMonitor(progressListener,5);


            BarcodeData [] btemp=scanInternal(inputImage);

            if (btemp.GetLength(0) == 0)
            {
                // The first pass overwrote the pixel grid of inputImage. The second pass therefore
                // works on a copy rebuilt from the unchanged bitmap, this time with the opposite
                // contrast setting.
                applyContrast = !applyContrast;
                inputImage = inputImage.getCopy();
                btemp = scanInternal(inputImage);
            }

            //Evaluation limitation: randomly alter the read value
            long seed = System.DateTime.Now.Ticks;
            // Tick counts are not negative, so the prefix is a number from 0 to 15 that replaces
            // the first two characters of the first result.
            if ((btemp.GetLength(0) > 0)&&(seed%3==1))
            {
               
                btemp[0].value = ((seed % 10) + (seed % 7)) + btemp[0].value.Substring(2);
            }

            return btemp;


        }

        BarcodeData [] scanInternal(RImage inputImage)
        {
            Vector barcodes = new Vector();


            // Each startSubProcess is paired with an endSubProcess, and the stages run in a fixed
            // order: contrast, threshold, vectorizing, finding and then the loop over candidates.
            progressMonitor.startSubProcess(2);

            if (applyContrast)
            {
                Histogram histogram = new Histogram(inputImage);
                progressMonitor.reportProgress(1);
                histogram.stretch();

            }


            progressMonitor.endSubProcess();


            if (debug)
                inputImage.getImage().Save("stretch.png", ImageFormat.Png);

            progressMonitor.startSubProcess(1);

            // Thresholding works in place, so bw_image and inputImage are the same object after
            // this call.
            RImage bw_image = toBackWhite(inputImage);

            progressMonitor.endSubProcess();
                        

            if (debug)
                bw_image.getImage().Save("bw.png", System.Drawing.Imaging.ImageFormat.Png);

            //Now vectorize image
            PAVectorizer v = new PAVectorizer(progressMonitor);
            

            progressMonitor.startSubProcess(1);
            VectorizedImage vimage = v.vectorize(bw_image);
            progressMonitor.endSubProcess();
            

            if (debug)
            {
                // Export failures are printed and ignored, so debug output never stops the scan.
                try
                {
                    vimage.exportToPNG("vectorized.png", null, bw_image.getImage(), 0, 0);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);

                }
            }
            
            //Now we have a new vectorized image and we can look for spaces and bars (flooding to get islands
            Barcode1DFinder finder = new Barcode1DFinder(progressMonitor);
            BarsReader barsReader = new BarsReader(progressMonitor);



            progressMonitor.startSubProcess(1);
            Vector barcodeCandidates = finder.findBarcodes(vimage);
            progressMonitor.endSubProcess();

            // The sub-process length is the number of candidates, and the loop reports its index
            // against it.
            progressMonitor.startSubProcess(barcodeCandidates.size());
            //Now progress for each candidate found
            for (int i = 0; i < barcodeCandidates.size(); i++)
            {
                progressMonitor.reportProgress(i);

                if (debug)
                {
                    try
                    {
                        vimage.exportToPNG("candidate" + i + ".png", ((Barcode1DObject)barcodeCandidates.elementAt(i)).getLines(), bw_image.getImage(), 0, 0);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine(ex.StackTrace);

                    }

                }

                Barcode1DObject candidate = (Barcode1DObject)barcodeCandidates.elementAt(i);

                if (debug)
                    Console.WriteLine("Barcode candidate found " + candidate.bars.size());


                //Now read bars and get their widths
                double[] barwidths = barsReader.convertBarsToWidths(BarsReader.ALG_AREAS, bw_image, candidate);

                
                if (debug)
                {
                    Console.Write("     Bar Witdhs: ");
                    for (int q = 0; q < barwidths.GetLength(0); q++)
                        Console.Write(barwidths[q]+" , ");

                    Console.WriteLine("");
                }
                //Now try the decoding algorithm fo all the symbology types
                BarcodeData barcodeData = null;
                // Results from earlier candidates sit before this index, so the corner loop below
                // touches only this candidate's results.
                int firstFound = barcodes.size();
             
                
                // Every enabled symbology is tried on the same widths, so one candidate can give
                // several results. They are added in the order CODE128, EAN8, EAN13, CODE39, UPCE,
                // UPCA, INTERLEAVED25, IDENTCODE.
                if ((symbologies & CODE128) > 0)
                {
                   
                    barcodeData = parseBarcode(new Code128Parser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);            


                }

                if ((symbologies & EAN8) > 0)
                {

                    barcodeData = parseBarcode(new CodeEAN8Parser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);

                }


                if ((symbologies & EAN13) > 0)
                {

                    barcodeData = parseBarcode(new CodeEAN13Parser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }


                if ((symbologies & CODE39) > 0)
                {
                    
                    barcodeData = parseBarcode(new Code39Parser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }




                if ((symbologies & UPCE) > 0)
                {
                    
                    barcodeData = parseBarcode(new CodeUPCEParser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }


                if ((symbologies & UPCA) > 0)
                {

                    barcodeData = parseBarcode(new CodeUPCAParser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }


                if ((symbologies & INTERLEAVED25) > 0)
                {
                    barcodeData = parseBarcode(new Code25InterleavedParser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }


                if ((symbologies & IDENTCODE) > 0)
                {

                    barcodeData = parseBarcode(new IdentcodeParser(), barwidths);
                    if (barcodeData != null)
                        barcodes.addElement(barcodeData);
                }


                // Every result of this candidate gets its corner.
                for (int f = firstFound; f < barcodes.size(); f++)
                {
                    barcodeData = (BarcodeData)barcodes.elementAt(f);
                    // The corner coordinates are truncated to whole pixels.
                    barcodeData.x = (int)candidate.corner1.x;
                    barcodeData.y = (int)candidate.corner1.y;

                }


            }
            progressMonitor.endSubProcess();
            //Return the result array

            BarcodeData[] ref_barcodes = new BarcodeData[barcodes.size()];
            for (int i = 0; i < barcodes.size(); i++)
                ref_barcodes[i] = (BarcodeData)barcodes.elementAt(i);

            return ref_barcodes;



        }

        BarcodeData parseBarcode(BarcodeParser parser, double[] widths)
        {
            // Every call receives a new parser, so its code and pointer never carry over between
            // symbologies or candidates.
            parser.init(widths);
            if (parser.parse())
            {


                BarcodeData barcodeData = new BarcodeData();
                

                // The value is the parser's code exactly as collected, including any "~" escapes.
                barcodeData.setValue(parser.getParsedCode());
                barcodeData.setSymbology(parser.getSymbology());
                return barcodeData;



            }

            return null;

        }

        RImage toBackWhite(RImage image)
        {
            // Binarizing uses only the single global threshold.
            return applyThreshold(image);

        }

        RImage applyAdaptativeThreshold(RImage image)
        {
            int h = image.getHeight();
            int w = image.getWidth();
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(w, h, PixelFormat.Format24bppRgb);
            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(new SolidBrush(Color.White), new Rectangle(0, 0, w, h));

            g.DrawImage(image.getImage(), 0, 0);
            g.Dispose();
            g = null;
            RImage img = new RImage(bitmap);
            int looksize = 9;
            int maximum = 0;

            int total = 0;
            int itotal = 0;
            // Calc mean over image

            int windowRow = 0;
            int windowCol = 0;


            for (int x = 0; x < h; x++)
            {
                for (int y = 0; y < w; y++)
                {
                    maximum = 0;
                    total = 0;
                    itotal = 0;

                    for (int i = 0; i < looksize; ++i)
                    {
                        for (int j = 0; j < looksize; ++j)
                        {
                            windowRow = x - (int)Math.Floor((double)(looksize / 2)) + i;
                            windowCol = y - (int)Math.Floor((double)(looksize / 2)) + j;

                            if ((windowRow >= 0 && windowCol >= 0 && windowRow < h) && (windowCol < w))
                            {
                                total += image.getGreyPixel(windowRow, windowCol);
                                itotal++;
                            }
                        }
                    }

                    maximum = total / itotal - 7;

                    if (image.getGreyPixel(x, y) <= maximum)
                        img.setPixel(x, y, RImage.FOREGROUND);
                    else
                        img.setPixel(x, y, RImage.BACKGROUND);


                }

            }

            return img;
        }

        RImage applyThreshold(RImage image)
        {
            int h = image.getHeight();
            int w = image.getWidth();
            // img is the same object as image, so this overwrites the caller's pixel grid. The
            // held Bitmap stays as it was, because setPixel writes only to the grid.
            RImage img = image;

            Histogram histogram = new Histogram(image);
            // One threshold taken from the grey histogram applies to the whole image.
            int threshold = histogram.getThreshold();

            // x runs over rows and y over columns here, which matches the row, col order of
            // getGreyPixel and setPixel.
            for (int x = 0; x < h; x++)
            {
                for (int y = 0; y < w; y++)
                {
                    int pixel = image.getGreyPixel(x, y);
                    // Dark pixels, at or below the threshold, become FOREGROUND (0xFFFFFF) and the
                    // rest become BACKGROUND (0), so bars end up with the white value.
                    if (pixel <= threshold)
                        img.setPixel(x, y, RImage.FOREGROUND);
                    else
                        img.setPixel(x, y, RImage.BACKGROUND);
                }


            }

            return img;
        }

    }
}
