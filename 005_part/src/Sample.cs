/*
 * Runs a batch of one-dimensional barcode scans over sample images and prints the results to the
 * console. runTests walks a table that pairs each file name with a symbology code and calls
 * scanImage for each entry. scanImage loads the image through loadImage, which redraws it into a
 * 24-bit RGB bitmap. It then passes the code to the reader's setSymbologies, scans the image and
 * prints each barcode found or a not-found notice. Main registers the command-line arguments with
 * SystemProperties before running the tests.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using SELTANIA.Vision;
using SELTANIA.Vision.Util;

public class Sample
{
    /// <summary>
    /// Each row pairs a file name under dir with a symbology constant stored as its decimal string,
    /// which runTests turns back into an int with Convert.ToInt32; rows are scanned in table order.
    /// </summary>
    private string[][]  testSet=
    {
        new string[]{"ima_300dpi_90.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_5_4.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_90_2.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_90_1.GIF",""+Barcode1DReader.CODE128},
        new string[]{"ean128_266_3.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_111_3.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_10_2.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_0_2.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_45_4.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_45_3.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_30_3.png",""+Barcode1DReader.CODE128},
        new string[]{"ean128_60_3.png",""+Barcode1DReader.CODE128},
        new string[]{"ean13_0_3.png",""+Barcode1DReader.EAN13},
        new string[]{"ean8.png",""+Barcode1DReader.EAN8},
        new string[]{"upca.png",""+Barcode1DReader.UPCA},
        new string[]{"upce.png",""+Barcode1DReader.UPCE},
        new string[]{"upce_2.png",""+Barcode1DReader.UPCE},
        new string[]{"code39.png",""+Barcode1DReader.CODE39},
        new string[]{"scan_ean1.gif",""+Barcode1DReader.EAN13},
        new string[]{"scan_ean2.png",""+Barcode1DReader.EAN13},
        new string[]{"identcode.PNG",""+Barcode1DReader.IDENTCODE},
        new string[]{"scan_ean4.png",""+Barcode1DReader.EAN13},
        new string[]{"ean13_shoe.png",""+Barcode1DReader.EAN13},
        new string[]{"i25.png",""+Barcode1DReader.INTERLEAVED25},
        new string[]{"barcode_scan7_i125.png",""+Barcode1DReader.INTERLEAVED25},
        new string[]{"barcode_scan3_code128.png",""+Barcode1DReader.CODE128},
        new string[]{"barcode_scan5_ean13.png",""+Barcode1DReader.EAN13},
        new string[]{"barcode_scan_code39.png" ,""+Barcode1DReader.CODE39}
    };

    /// <summary>
    /// Joined directly to each file name, so paths are relative to the working directory and use a
    /// backslash separator.
    /// </summary>
    private String  dir="images\\"   ;
      
    public void runTests()
   {
        for( int a=0; a<testSet.GetLength(0); a++ )
        {
            // An exception from loading, converting or scanning one row is printed here so the
            // remaining rows still run.
            try
            {
                Console.WriteLine("");
                Console.WriteLine("------------------------------");
                Console.WriteLine("Scanning File: "+testSet[a][0]);
                Console.WriteLine("");
                this.scanImage(testSet[a][0],Convert.ToInt32(testSet[a][1]));
                Console.WriteLine("------------------------------");
            }
            catch( Exception ex )
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
   }
   
   
   public void scanImage (string file, int type)
   {
        Bitmap          bmpImage=(Bitmap)this.loadImage(dir+file)               ;
        Barcode1DReader reader  =new Barcode1DReader()                          ;
        // The Start and End timestamps bracket reader setup and the scan, giving a rough timing
        // per file.
        Console.WriteLine("Start "+DateTime.Now)                                ;
        reader.setSymbologies(type)                                             ;
        BarcodeData[]   barcodes=reader.scan(new RImage(bmpImage))              ;
        // The bitmap is disposed once scan has returned, since nothing below reads the pixels
        // again.
        bmpImage.Dispose()                                                      ;
        
        // On an empty result this notice is the only output besides the timestamps, because the
        // loop below runs zero times.
        if( barcodes.GetLength(0)==0 ) Console.WriteLine("*** NO BARCODE FOUND ***")         ;
        
        Console.WriteLine("End "+DateTime.Now)                                  ;
        for( int i=0; i< barcodes.GetLength(0); i++ )
            Console.WriteLine("Barcode  found "+barcodes[i].ToString())         ;
   }


    public System.Drawing.Image loadImage(String f)
    {
        System.Drawing.Image img =System.Drawing.Image.FromFile(f);
        // Every file, whatever its stored pixel format, is copied into a bitmap of one format, 24
        // bits per pixel RGB, at the same size.
        Bitmap               tmp =new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
      
        Graphics graphics = Graphics.FromImage(tmp);
        graphics.DrawImage(img, 0, 0, img.Width, img.Height);
        graphics.Dispose();
        // Disposing the source releases the file handle that Image.FromFile keeps open, leaving
        // only the copy.
        img.Dispose();
      
        return tmp;
    }
      


    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        Sample s=new Sample();
    
        // The arguments are registered before runTests, so they are in place before any reader is
        // created.
        SystemProperties.registerAppArgs(args);

        s.runTests();
    }
}
