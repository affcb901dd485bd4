/*
 * Finds one-dimensional barcodes in an image and decodes them with every enabled symbology parser.
 * scan runs a pipeline: an optional histogram stretch, black-and-white conversion, vectorizing,
 * candidate search and width measurement. The widths of each candidate then go to a new parser for
 * each enabled symbology. If nothing decodes, scan toggles contrast stretching and scans a copy
 * once more. One ProgressMonitor per scan call is shared by all stages through nested
 * sub-processes. Results carry their candidate's corner1 position, and the first result's value
 * may be altered as an evaluation limitation.
 */
using System;
using System.Drawing.Imaging;

using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;
using SELTANIA.Vision.Progress;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Progress.Impl;



using SELTANIA.Vision.Barcode;

namespace SELTANIA.Vision {
/**
* This class reads one-dimensional barcodes from an image
*/

public class Barcode1DReader {

            /// <summary>
            /// The flags are distinct powers of two, so setSymbologies takes a bitwise OR; for
            /// example, CODE128 | EAN13 is 5.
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
            /// Only CODE128 is parsed until setSymbologies is called.
            /// </summary>
            protected int symbologies=CODE128;
            
            /// <summary>
            /// scan toggles this after a failed pass and does not restore it, so the next scan call
            /// starts with the toggled setting.
            /// </summary>
            protected bool applyContrast=false;
           
           private bool debug=SELTANIA.Vision.Util.SystemProperties.getDebug();
           
           
           private ProgressMonitor progressMonitor=null;
           private IProgressListener progressListener=new ConsoleProgressListener();
           protected bool checkSum=true;
           /// <summary>
           /// Static, so the notice prints once per process rather than once per reader.
           /// </summary>
           protected static bool bInitialized = false;
           
      public Barcode1DReader() {
      
      
      
          if (!bInitialized) {
          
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


      public void setSymbologies(int s) {
         symbologies=s;
      }

      public void setProgressListener(IProgressListener l) {
         progressListener=l;
      }

      public BarcodeData[] scan(RImage inputImage) {


         // Rebuilt on each call, so stage reporting starts over for every image.
         progressMonitor = new ProgressMonitor(progressListener,5);

         BarcodeData[] resultArray=scanInternal(inputImage);
         
         //If no barcode found, retry with contrast adjustment
         if (resultArray.GetLength(0)==0) {
           // The retry uses the opposite contrast setting on a copy re-read from the input's
           // bitmap; its result is returned even if it is also empty.
           applyContrast=!applyContrast;
           inputImage=inputImage.getCopy();
           resultArray=scanInternal(inputImage);
         }

         //Evaluation limitation: the read value is randomly altered
         long seconds=System.DateTime.Now.Ticks;
         if (resultArray.GetLength(0)>0) {
            // When Ticks modulo 3 is 1, the first two characters of the first value become the sum
            // of Ticks modulo 10 and Ticks modulo 7; for example, 22 ticks gives 2 + 1 = 3.
            if (seconds%3==1)
             resultArray[0].value=""+((seconds%10) + (seconds%7))+resultArray[0].value.Substring(2);
         }
         
         return resultArray;

      }


      private BarcodeData[] scanInternal(RImage inputImage) {



          // Collects results from every candidate and every symbology, in the order they are
          // found.
          Vector barCodeData=new Vector();
         


         

         // Stages report through sub-processes sized 2, 1, 1 and 1, then one per candidate.
         progressMonitor.startSubProcess(2);

         //Apply contrast adjustment
         if (applyContrast) {
            Histogram histogram=new Histogram(inputImage);
            progressMonitor.reportProgress(1);

            // This function stretches the image so the darkest pixel has value 0 and the lighest 255
            histogram.stretch();
         }
         progressMonitor.endSubProcess();
         
         progressMonitor.startSubProcess(1);
         //Convert to back and white
         RImage blackWhiteImage = ImageTools.toBackWhite(inputImage);
         progressMonitor.endSubProcess();

         //Vectorize the image
         PAVectorizer v = new PAVectorizer();
         progressMonitor.startSubProcess(1);
         VectorizedImage vim = v.vectorize(blackWhiteImage);
         progressMonitor.endSubProcess();

         // Debug images are written to the working directory; failures are only printed, so
         // scanning continues.
         if (debug) {
            try {
              vim.exportToPNG("vectorized.png",null,blackWhiteImage.getImage(),0,0);
            }
            catch (System.Exception exc) {
               Console.WriteLine(exc.Message);
            };
         }

         Barcode1DFinder candidateFinder = new Barcode1DFinder(progressMonitor);
         BarsReader barsReader = new BarsReader(progressMonitor);



         progressMonitor.startSubProcess(1);
         Vector lineObjects = candidateFinder.findBarcodes(vim, blackWhiteImage, false);
         progressMonitor.endSubProcess();

         progressMonitor.startSubProcess(lineObjects.size());

         for (int k = 0; k < lineObjects.size(); k++) {
            progressMonitor.reportProgress(k);

            if (debug) {
               try {
                  vim.exportToPNG("candidate"+k+".png",((Barcode1DObject)lineObjects.elementAt(k)).getLines(), blackWhiteImage.getImage(), 0,
                           0);
               }
               catch (System.Exception e) {
                   Console.WriteLine(e.Message);
               }
            }



            Barcode1DObject currentBarCode = (Barcode1DObject) lineObjects.elementAt(k);

            if (debug)
               Console.WriteLine("Barcode candidate found " + currentBarCode.bars.size());

            // Widths are measured on the black-and-white image with the area-based mode.
            double[] widths = barsReader.convertBarsToWidths(BarsReader.ALG_AREAS,
                     blackWhiteImage, currentBarCode);
	    
            if (debug) {
                System.Console.Write("     Bar Witdhs: ");
                for (int i=0;i<widths.GetLength(0);i++)
                  System.Console.Write(widths[i]+" , ");
                System.Console.WriteLine("");
            }

                     
            BarcodeData data = null;
            // The count before this candidate, so only results added for it receive its
            // coordinates below.
            int firstFound = barCodeData.size();


            //Once we have the barcode module widths we find the symbology
            //and try to parse it correctly

            if ((symbologies&CODE128) > 0) {
               data = parseBarcode(new Code128Parser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&EAN8) > 0) {
               data = parseBarcode(new CodeEAN8Parser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&EAN13) > 0) {
               data = parseBarcode(new CodeEAN13Parser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&CODE39) > 0) {
               data = parseBarcode(new Code39Parser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&UPCE) > 0) {
               data = parseBarcode(new CodeUPCEParser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&UPCA) > 0) {
               data = parseBarcode(new CodeUPCAParser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&INTERLEAVED25) > 0) {
               data = parseBarcode(new Code25InterleavedParser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            if ((symbologies&IDENTCODE) > 0) {
               data = parseBarcode(new IdentcodeParser(), widths);
               if (data != null) barCodeData.addElement(data);
            }

            // The candidate's corner1 coordinates are truncated to int.
            for (int f = firstFound; f < barCodeData.size(); f++) {
               BarcodeData found = (BarcodeData) barCodeData.elementAt(f);
               found.x=(int)currentBarCode.corner1.x;
               found.y=(int)currentBarCode.corner1.y;
            }

         }
         
         
         progressMonitor.endSubProcess();

         // An empty array tells scan that nothing decoded.
         BarcodeData[] result = new BarcodeData[barCodeData.size()];
         for (int k = 0; k < barCodeData.size(); k++) {
            result[k] = (BarcodeData) barCodeData.elementAt(k);
         }

         return result;

      }
      
      
      /// <summary>
      /// Callers pass a new parser each time, so no pointer or learned widths carry over; null
      /// means parse returned false, and getParsedCode is read only after success.
      /// </summary>
      private BarcodeData parseBarcode(BarcodeParser parser,double[] widths) {
         parser.init(widths);
	 
	 if (parser.parse()) {
         
            BarcodeData ret=new BarcodeData();
	    ret.setValue(parser.getParsedCode());
	    ret.setSymbology(parser.getSymbology());
	    return ret;
	 } 
	 return null;
      }



}
}
