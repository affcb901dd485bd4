/*
 * A console demo that runs a one-dimensional barcode reader over a fixed list of image files and
 * prints what it finds. Main registers the command-line arguments, waits ten seconds, then calls
 * runTests. runTests sets the size limits once and calls scanImage for each entry. scanImage loads
 * the file through loadImage, limits the reader to that entry's symbology and prints each decoded
 * barcode.
 */
using System;
using SELTANIA.Vision;
using SELTANIA.Vision.Util;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
namespace SELTANIA.Vision {
	public class Sample {
		/// <summary>
		/// Each entry holds a file name and a symbology constant stored as text; runTests turns the
		/// text back into an int with Convert.ToInt32.
		/// </summary>
		private string[][] testSet = {
										   new []{"IT_04_2.jpg", "" + Barcode1DReader.CODE128},
										   new []{"ima_300dpi_90.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_5_4.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_90_2.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_90_1.GIF", "" + Barcode1DReader.CODE128},
										   new []{"ean128_266_3.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_111_3.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_10_2.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_0_2.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_45_4.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_45_3.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_30_3.png", "" + Barcode1DReader.CODE128},
										   new []{"ean128_60_3.png", "" + Barcode1DReader.CODE128},
										   new []{"ean13_0_3.png", ""+Barcode1DReader.EAN13},
										   new []{"ean8.png", ""+Barcode1DReader.EAN8},
										   new []{"upca.png", ""+Barcode1DReader.UPCA},
										   new []{"upce.png", ""+Barcode1DReader.UPCE},
										   new []{"upce_2.png", ""+Barcode1DReader.UPCE},
										   new []{"code39.png", "" + Barcode1DReader.CODE39},
										   new []{"scan_ean1.gif", ""+Barcode1DReader.EAN13},
										   new []{"scan_ean2.png", ""+Barcode1DReader.EAN13},
										   new []{"identcode.PNG", ""+Barcode1DReader.IDENTCODE},
										   new []{"scan_ean4.png", ""+Barcode1DReader.EAN13},
										   new []{"ean13_shoe.png", ""+Barcode1DReader.EAN13},
										   new []{"i25.png", ""+Barcode1DReader.INTERLEAVED25},
										   new []{"barcode_scan7_i125.png", ""+Barcode1DReader.INTERLEAVED25},
										   new []{"barcode_scan3_code128.png", ""+Barcode1DReader.CODE128},
										   new []{"barcode_scan5_ean13.png", ""+Barcode1DReader.EAN13},
										   new []{"barcode_scan_code39.png", ""+Barcode1DReader.CODE39}
										};
		/// <summary>
		/// Relative path, so it resolves against the working directory; scanImage puts it in front
		/// of each file name.
		/// </summary>
		private string dir = "images/";  	

		public Sample() {			
		}
		public void runTests() {		  
			// These limits are set before the loop, ahead of the first Barcode1DReader, and are
			// passed as strings.
			SystemProperties.setProperty("minArea", "20");
			SystemProperties.setProperty("maxArea", "90000");
			SystemProperties.setProperty("minBarLength", "15");
			SystemProperties.setProperty("maxBarLength", "500");
			// Each entry has its own try/catch, so a missing file or a failed scan prints the
			// message and stack trace and the loop moves on to the next entry.
			for(int i=0; i<testSet.GetLength(0); i++) {
				try {
					System.Console.WriteLine("");
					System.Console.WriteLine("------------------------------");
					System.Console.WriteLine("Scanning File: "+testSet[i][0]);
					System.Console.WriteLine("");
					scanImage(testSet[i][0], Convert.ToInt32(testSet[i][1]));
					System.Console.WriteLine("------------------------------");
				} catch(Exception e) {
					System.Console.WriteLine(e.Message);
					System.Console.WriteLine(e.StackTrace);
				}
			}

		}

		public void scanImage(string file, int type) {	  
			// The using block disposes the converted bitmap once the scan has finished.
			using (Bitmap image = (Bitmap)loadImage(dir+file)) {

				Barcode1DReader reader = new Barcode1DReader();
				System.Console.WriteLine("Start "+DateTime.Now);			 
				// Only the entry's expected symbology is enabled for this scan.
				reader.setSymbologies(type);						
				BarcodeData[] retArr = reader.scan(new RImage(image));	
   
				// An empty result prints the marker, and the print loop below then does nothing.
				if(retArr.GetLength(0)==0)
					System.Console.WriteLine("*** NO BARCODE FOUND ***");
				System.Console.WriteLine("End "+DateTime.Now);	

				for(int i=0; i<retArr.GetLength(0); i++) {
					System.Console.WriteLine("Barcode  found "+retArr[i].ToString());				
				}
			}

		}


		public Image loadImage(string f) {
			Image image = Image.FromFile(f);

			
			// Redrawing into a new 24bpp RGB bitmap gives the reader one pixel layout whether the
			// source is JPG, PNG or GIF. Disposing the source releases the file, and the caller
			// owns the returned bitmap.
			Bitmap bm = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
			Graphics gr = Graphics.FromImage(bm);
			gr.DrawImage(image, 0, 0, image.Width, image.Height);
			gr.Dispose();
			image.Dispose();
			return bm;
		}

  
		[STAThread]
		public static void Main(string[] args) {		

			Sample demo = new Sample();
			SystemProperties.registerAppArgs(args);
			Thread.Sleep(10000);
			demo.runTests();

		}//end main

	}  
}
