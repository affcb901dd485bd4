/*
 * Scans a fixed list of image files for 1D barcodes and prints what each scan finds. runTests
 * walks the table of file names and expected symbologies and passes each pair to scanImage.
 * scanImage loads the file as a 24-bit RGB bitmap, limits the reader to the one expected
 * symbology, scans, and prints timestamps and results. Main registers the command-line arguments
 * before any scan runs.
 */
using System;
using System.Drawing;

using SELTANIA.Vision;
using SELTANIA.Vision.Util;

public class Sample
{
    /// <summary>
    /// Each row pairs a file name under dir with a symbology constant stored as a decimal string.
    /// runTests turns it back into a number with Convert.ToInt32, so the second entry must stay a
    /// whole-number string.
    /// </summary>
    private String[][]testSet = new String[][] {

        new String[] { "ima_300dpi_90.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_5_4.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_90_2.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_90_1.GIF", ""+Barcode1DReader.CODE128},

        new String[] { "ean128_266_3.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_111_3.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_10_2.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_0_2.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_45_4.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_45_3.png", ""+Barcode1DReader.CODE128},

        new String[] { "ean128_30_3.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean128_60_3.png", ""+Barcode1DReader.CODE128},
        new String[] { "ean13_0_3.png", ""+Barcode1DReader.EAN13},
        new String[] { "ean8.png", ""+Barcode1DReader.EAN8},
        new String[] { "upca.png", ""+Barcode1DReader.UPCA},
        new String[] { "upce.png", ""+Barcode1DReader.UPCE},
        new String[] { "upce_2.png", ""+Barcode1DReader.UPCE},

        new String[] { "code39.png", ""+Barcode1DReader.CODE39},

        new String[] { "scan_ean1.gif", ""+Barcode1DReader.EAN13},
        new String[] { "scan_ean2.png", ""+Barcode1DReader.EAN13},
        new String[] { "identcode.PNG", ""+Barcode1DReader.IDENTCODE},
        new String[] { "scan_ean4.png", ""+Barcode1DReader.EAN13},
        new String[] { "ean13_shoe.png", ""+Barcode1DReader.EAN13 },

        new String[] { "i25.png", ""+Barcode1DReader.INTERLEAVED25},
        new String[] { "barcode_scan7_i125.png", ""+Barcode1DReader.INTERLEAVED25},
        new String[] { "barcode_scan3_code128.png", ""+Barcode1DReader.CODE128},
        new String[] { "barcode_scan5_ean13.png", ""+Barcode1DReader.EAN13},
        new String[] { "barcode_scan_code39.png", ""+Barcode1DReader.CODE39}
    };

    /// <summary>
    /// The prefix is joined directly to each file name, so it needs its trailing separator and
    /// resolves against the working directory.
    /// </summary>
    private String dir ="images\\";

    public void runTests()
    {
        // The try is the whole loop body. A failing file prints its message and stack trace, skips
        // its closing separator line, and the loop goes on to the next row.
        for (int j = 0; j < testSet.GetLength(0); j++) 
		    try {
			    Console.WriteLine("");
                Console.WriteLine("------------------------------");
                Console.WriteLine("Scanning File: "+testSet[j][0]);
			    Console.WriteLine("");
			    scanImage( testSet[j][0], Convert.ToInt32(testSet[j][1]) );
                Console.WriteLine("------------------------------");
		    }
		    catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
            }
    }  

    public void scanImage(String file, int type) {

        // loadImage hands back a Format24bppRgb copy, so the reader gets the same pixel format
        // whether the source is PNG or GIF.
        Bitmap image = (Bitmap)loadImage(dir+file);
        Barcode1DReader bcr_reader = new Barcode1DReader();

		System.Console.WriteLine("Start "+System.DateTime.Now);

        // enables the specific reader for the barcode format which is being used to improve performance
        bcr_reader.setSymbologies(type);

        BarcodeData[] results = bcr_reader.scan( new RImage( image ) );
        image.Dispose();

        // An empty results array prints the not-found line, and the loop below then prints
        // nothing.
        if (results.GetLength(0)==0)
			System.Console.WriteLine("*** NO BARCODE FOUND ***");
			
        // The Start and End stamps bracket setSymbologies, the scan and the disposal, but not the
        // image loading.
        System.Console.WriteLine("End "+System.DateTime.Now);

        for(int i = 0; i < results.GetLength(0) ; i++)
        {
            System.Console.WriteLine("Barcode  found " + results[i].ToString());
        }
    }

    /**
     * Load image
     */
    public System.Drawing.Image loadImage(String f) {

        // load
        System.Drawing.Image img = System.Drawing.Image.FromFile(f);

        // copy into a C24 image
        Bitmap new_img  = new System.Drawing.Bitmap(img.Width, img.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

        // Drawing the source onto the new bitmap converts its pixels. Disposing the source
        // afterwards releases the file that Image.FromFile keeps open.
        System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(new_img);
        graph.DrawImage( img, 0, 0, img.Width, img.Height);
        graph.Dispose();
        img.Dispose();

        return new_img;
    }

    [STAThread]
	public static void Main(String[] args) {
        Sample t = new Sample();
		SystemProperties.registerAppArgs(args);

		// everything is driven from here
		t.runTests();
	}
}
