/*
 * Finds and decodes one-dimensional barcodes in an image. scan runs the pipeline once and, if
 * nothing is decoded, flips the contrast setting and runs it again on a fresh copy. scanInternal
 * optionally stretches the histogram and thresholds to two pixel values. It then vectorizes the
 * image, asks Barcode1DFinder for candidates, turns each candidate into a width array and hands
 * that array to every parser enabled in the symbology mask. One ProgressMonitor per scan is shared
 * by all steps, each wrapped in a start/end sub-process pair.
 */
using System;
using SELTANIA.Vision.Barcode;
using SELTANIA.Vision.Progress;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Progress.Impl;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision
{
    public class Barcode1DReader
    {
        /// <summary>
        /// Each flag is a distinct power of two, so several can be ORed into the mask given to
        /// setSymbologies; each result carries exactly one flag.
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
        /// The default mask enables Code 128 only.
        /// </summary>
        protected int symbologies = CODE128;
        /// <summary>
        /// scan toggles this when a pass finds nothing and never sets it back, so the next scan
        /// starts from the toggled value.
        /// </summary>
        protected bool applyContrast = false;
        private bool debug = SystemProperties.getDebug();
        private ProgressMonitor progressMonitor = null;
        private IProgressListener progressListener = new ConsoleProgressListener();
        protected bool checkSum = true;
        /// <summary>
        /// Static, so the notice below prints once per process rather than once per reader.
        /// </summary>
        protected static bool bInitialized = false;

        public Barcode1DReader()
        {
            if (!bInitialized)
            {
                //Evaluation limitations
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
        /// Expects an OR of the flags above; for example, EAN13 | UPCA is 12.
        /// </summary>
        public void setSymbologies(int s)
        {
            symbologies = s;
        }

        public void setProgressListener(IProgressListener l)
        {
            this.progressListener = l;
        }

        public BarcodeData[] scan(RImage inputImage)
        {
            // Five sub-processes follow: contrast, thresholding, vectorizing, finding and the
            // candidate loop.
            this.progressMonitor =new ProgressMonitor(progressListener, 5);
            BarcodeData[] bc = scanInternal(inputImage);
            if (bc.Length == 0)
            {
                applyContrast = !applyContrast; //Do not apply again if this new variable set is incorrect
                // getCopy rebuilds the pixel array from the stored Bitmap, which setPixel never
                // writes, so the thresholded pixels of the first pass do not carry over.
                inputImage = inputImage.getCopy();
                bc = scanInternal(inputImage);
            }

            // When the tick count leaves remainder 1 modulo 3 and something was found, the first
            // two characters of the first value are replaced by ticks mod 10 plus ticks mod 7, a
            // number from 0 to 15; Substring(2) requires that value to have at least two
            // characters.
            long mili = DateTime.Now.Ticks;
            if (bc.Length > 0 && mili % 3 == 1)
            {
                bc[0].value = (mili % 10 + mili % 7) + bc[0].value.Substring(2);
            }

            return bc;
        }

        private BarcodeData[] scanInternal(RImage inputImage)
        {
            // Collects results from all candidates in candidate order.
            Vector codes = new Vector();
            //Apply histogram stretching
            this.progressMonitor.startSubProcess(2);

            if (applyContrast)
            {
                Histogram h = new Histogram(inputImage);
                this.progressMonitor.reportProgress(1);
                h.stretch();
            }
            this.progressMonitor.endSubProcess();

            // Debug images are written to the working directory under fixed names, so each scan
            // overwrites the files of the previous one.
            if (debug)
                inputImage.getImage().Save("stretch.png", System.Drawing.Imaging.ImageFormat.Png);

            this.progressMonitor.startSubProcess(1);
            RImage bwImage = toBackWhite(inputImage);
            this.progressMonitor.endSubProcess();
            if (debug)
                bwImage.getImage().Save("bw.png", System.Drawing.Imaging.ImageFormat.Png);

            PAVectorizer vectorizer = new PAVectorizer(this.progressMonitor);
            this.progressMonitor.startSubProcess(1);
            VectorizedImage vi = vectorizer.vectorize(bwImage);
            this.progressMonitor.endSubProcess();
            if (debug)
            {
                try
                {
                    vi.exportToPNG("vectorized.png", null, bwImage.getImage(), 0, 0);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }

            //First get barcode
            Barcode1DFinder finder = new Barcode1DFinder(this.progressMonitor);
            BarsReader reader = new BarsReader(this.progressMonitor);

            this.progressMonitor.startSubProcess(1);
            Vector candidates = finder.findBarcodes(vi);
            this.progressMonitor.endSubProcess();
            // The sub-process size is the candidate count, and progress is reported by candidate
            // index.
            this.progressMonitor.startSubProcess(candidates.size());

            for (int i = 0; i < candidates.size(); i++)
            {
                this.progressMonitor.reportProgress(i);
                if (debug)
                {
                    try
                    {
                        vi.exportToPNG("candidate" + i + ".png", ((Barcode1DObject)candidates.elementAt(i)).getLines(), bwImage.getImage(), 0, 0);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Console.WriteLine(e.StackTrace);
                    }
                }

                Barcode1DObject candidate = (Barcode1DObject)candidates.elementAt(i);
                if (debug) Console.WriteLine("Barcode candidate found " + candidate.bars.size());
                // One width array per candidate is shared by all enabled parsers; the base parser
                // reverses by building a new array, not by writing into this one.
                double[] widths = reader.convertBarsToWidths(BarsReader.ALG_AREAS, bwImage, candidate);
                if (debug)
                {
                    Console.Write("     Bar Witdhs: ");
                    for (int k = 0; k < widths.Length; k++)
                    {
                        Console.Write(widths[k] + " , ");
                    }
                    Console.WriteLine("");
                }

                BarcodeData bd = null;
                // Remembers the count so that the loop below sets a position only on results added
                // for this candidate.
                int firstFound = codes.size();
                // Each enabled symbology gets a fresh parser, tried in a fixed order; a candidate
                // yields several results when more than one parser accepts it.
                if ((symbologies & CODE128) > 0)
                {
                    bd = parseBarcode(new Code128Parser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & EAN8) > 0)
                {
                    bd = parseBarcode(new CodeEAN8Parser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & EAN13) > 0)
                {
                    bd = parseBarcode(new CodeEAN13Parser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & CODE39) > 0)
                {
                    bd = parseBarcode(new Code39Parser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & UPCE) > 0)
                {
                    bd = parseBarcode(new CodeUPCEParser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & UPCA) > 0)
                {
                    bd = parseBarcode(new CodeUPCAParser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & INTERLEAVED25) > 0)
                {
                    bd = parseBarcode(new Code25InterleavedParser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                if ((symbologies & IDENTCODE) > 0)
                {
                    bd = parseBarcode(new IdentcodeParser(), widths);
                    if (bd != null) codes.addElement(bd);
                }

                // Every result of this candidate gets its corner.
                for (int f = firstFound; f < codes.size(); f++)
                {
                    bd = (BarcodeData)codes.elementAt(f);
                    bd.x = (int)candidate.corner1.x;
                    bd.y = (int)candidate.corner1.y;
                }
            }

            this.progressMonitor.endSubProcess();
            BarcodeData[] c = new BarcodeData[codes.size()];
            for (int i = 0; i < codes.size(); i++)
            {
                c[i] = (BarcodeData)codes.elementAt(i);
            }
            return c;
        }

        /// <summary>
        /// Returns null when the parser rejects the widths; otherwise it wraps the parser's text
        /// and flag and leaves the position at 0 for the caller to fill.
        /// </summary>
        private BarcodeData parseBarcode(BarcodeParser parser, double[] widths)
        {
            parser.init(widths);
            if (parser.parse())
            {
                BarcodeData d = new BarcodeData();
                d.setValue(parser.getParsedCode());
                d.setSymbology(parser.getSymbology());
                return d;
            }
            return null;
        }

        private RImage toBackWhite(RImage image)
        {
            return applyThreshold(image);
        }

        private RImage applyAdaptativeThreshold(RImage image)
        {
            int cuantasFilas = image.getHeight();
            int cuantasColumnas = image.getWidth();

            System.Drawing.Bitmap image2 = new System.Drawing.Bitmap(cuantasColumnas, cuantasFilas, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            System.Drawing.Graphics G = System.Drawing.Graphics.FromImage(image2);
            G.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, cuantasColumnas, cuantasFilas);
            G.DrawImage(image.getImage(), 0, 0);
            G.Dispose();
            G = null;

            RImage newE = new RImage(image2);
            int window = 9; //Array should be odd (no pair number)
            int umbral = 0;
            int media = 0;
            int r, c;
            int interadorAdyacente;
            int interadorAdyacente2;
            int mayor;
            for (int m1 = 0; m1 < cuantasFilas; m1++)
            {
                for (int n1 = 0; n1 < cuantasColumnas; n1++)
                {
                    umbral = 0;
                    mayor = 0;
                    media = 0;
                    for (int x = 0; x < window; x++)
                    {
                        for (int y = 0; y < window; y++)
                        {
                            r = m1 - (int)Math.Floor((double)(window / 2)) + x;
                            c = n1 - (int)Math.Floor((double)(window / 2)) + y;
                            if ((r >= 0) && (c >= 0) && r < cuantasFilas && c < cuantasColumnas)
                            {
                                media += image.getGreyPixel(r, c);
                                mayor++;
                            }
                        }
                    }
                    umbral = (media / mayor) - 7;
                    if (image.getGreyPixel(m1, n1) > umbral)
                        newE.setPixel(m1, n1, RImage.BACKGROUND);
                    else
                        newE.setPixel(m1, n1, RImage.FOREGROUND);
                }
            }
            return newE;
        }

        /// <summary>
        /// Thresholds in place: the returned image is the argument object itself. Grey levels above
        /// the histogram threshold become BACKGROUND, 0, and the rest become FOREGROUND, so dark
        /// bars end up with the value 16777215.
        /// </summary>
        private RImage applyThreshold(RImage image)
        {
            int cuantasFilas = image.getHeight();
            int cuantasColumnas = image.getWidth();

            //PRUEBA PARA GRIS
            RImage newE = image;
            Histogram hist = new Histogram(image);
            int umbral = hist.getThreshold();
            for (int m1 = 0; m1 < cuantasFilas; m1++)
            {
                for (int n1 = 0; n1 < cuantasColumnas; n1++)
                {
                    int tono = image.getGreyPixel(m1, n1);
                    if (tono > umbral)
                        newE.setPixel(m1, n1, RImage.BACKGROUND);
                    else
                        newE.setPixel(m1, n1, RImage.FOREGROUND);
                }
            }
            return newE;
        }

    }
}
