/*
 * Tests the 1D barcode reader on sample images stored under images/ next to the test binaries.
 * They check the value read for each symbology (ignoring its first two characters), reading labels
 * turned by 180 degrees, and limiting the search to the symbologies set. They also cover progress
 * reporting, the maxArea environment property, and whether debug files are written. Tests that
 * change process-wide state restore it in finally blocks: console output, environment variables,
 * the current directory and the debug flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using SELTANIA.Vision;
using SELTANIA.Vision.Progress;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Tests
{
	public class Barcode1DReaderTests
	{
		// Loads a file of images/ as Sample does.
		internal static RImage load(string file)
		{
			// The path is resolved from the AppDomain base directory, not the current directory,
			// so tests that change directory can still load images.
			return new RImage((Bitmap)new Sample().loadImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", file)));
		}

		private static BarcodeData[] scan(string file, int symbologies)
		{
			Barcode1DReader reader = new Barcode1DReader();
			reader.setSymbologies(symbologies);
			return reader.scan(load(file));
		}

		// The trial limitation may replace the first two characters of the value.
		private static void assertRead(BarcodeData[] found, int symbology, string value)
		{
			// Exactly one result is expected. Only the value from its third character on is
			// compared: for "96385074" the result must end with "385074".
			Assert.Single(found);
			Assert.Equal(symbology, found[0].getSymbology());
			Assert.EndsWith(value.Substring(2), found[0].getValue());
		}

		/// <summary>
		/// Each symbology argument is a single power-of-two flag, and the same number is expected
		/// back from getSymbology.
		/// </summary>
		[Theory]
		[InlineData("ean128_0_2.png", 1, "~d2020109501101530003")]
		[InlineData("ean8.png", 2, "96385074")]
		[InlineData("ean13_0_3.png", 4, "5901234123457")]
		[InlineData("upca.png", 8, "725272730706")]
		[InlineData("upce.png", 16, "12345000065")]
		[InlineData("code39.png", 32, "CODE-39 TEST")]
		[InlineData("i25.png", 64, "1234567890")]
		[InlineData("identcode.PNG", 128, "563102430313")]
		public void scanReadsEachSymbology(string file, int symbology, string value)
		{
			assertRead(scan(file, symbology), symbology, value);
		}

		[Fact]
		public void scanReadsCode128UpsideDown()
		{
			assertRead(scan("code128_180.png", Barcode1DReader.CODE128), Barcode1DReader.CODE128, "ABC-1234");
		}

		[Fact]
		public void scanReadsUpcEUpsideDown()
		{
			// Each pixel (x, y) is copied to (W-1-x, H-1-y), which turns the label by 180 degrees.
			Bitmap label = load("upce.png").getImage();
			Bitmap turned = new Bitmap(label.Width, label.Height, PixelFormat.Format24bppRgb);
			for (int x = 0; x < label.Width; x++)
				for (int y = 0; y < label.Height; y++)
					turned.SetPixel(label.Width - 1 - x, label.Height - 1 - y, label.GetPixel(x, y));
			Barcode1DReader reader = new Barcode1DReader();
			reader.setSymbologies(Barcode1DReader.UPCE);
			assertRead(reader.scan(new RImage(turned)), Barcode1DReader.UPCE, "12345000065");
		}

		[Fact]
		public void scanTriesOnlyTheSymbologiesSet()
		{
			// A mask combining two symbologies still finds the EAN-13 label; CODE39 alone finds
			// nothing in the same image.
			assertRead(scan("ean13_0_3.png", Barcode1DReader.EAN13 | Barcode1DReader.CODE39), Barcode1DReader.EAN13, "5901234123457");
			Assert.Empty(scan("ean13_0_3.png", Barcode1DReader.CODE39));
		}

		/// <summary>
		/// The subclass exists only to expose applyContrast for the assertion below.
		/// </summary>
		private class ContrastReader : Barcode1DReader
		{
			public bool contrast() { return applyContrast; }
		}

		[Fact]
		public void secondPassOnABlankImageFindsNothing()
		{
			// A plain 300×200 white image contains no bars.
			Bitmap blank = new Bitmap(300, 200);
			using (Graphics g = Graphics.FromImage(blank))
				g.Clear(Color.White);
			ContrastReader reader = new ContrastReader();

			Assert.Empty(reader.scan(new RImage(blank)));
			// The second pass ran with the other contrast setting.
			Assert.True(reader.contrast());
		}

		/// <summary>
		/// Keeps every percentage in the order it was reported.
		/// </summary>
		private class Recorder : IProgressListener
		{
			public List<double> percentages = new List<double>();
			public void onProgress(double percentage, String info) { percentages.Add(percentage); }
		}

		[Fact]
		public void progressGoesToTheListenerAndByDefaultToTheConsole()
		{
			// Without a listener, progress goes to Console, so the test captures it by redirecting
			// Console.Out and restores it even if scan throws.
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			try {
				Console.SetOut(output);
				scan("ean8.png", Barcode1DReader.EAN8);
			} finally {
				Console.SetOut(console);
			}
			Assert.Contains("Progress 100%", output.ToString());

			Recorder recorder = new Recorder();
			Barcode1DReader reader = new Barcode1DReader();
			reader.setSymbologies(Barcode1DReader.EAN8);
			reader.setProgressListener(recorder);
			reader.scan(load("ean8.png"));

			// Reports start at 0, never decrease, and end at 100.
			Assert.Equal(0.0, recorder.percentages[0]);
			for (int i = 1; i < recorder.percentages.Count; i++)
				Assert.True(recorder.percentages[i] >= recorder.percentages[i - 1]);
			Assert.Equal(100.0, recorder.percentages[recorder.percentages.Count - 1]);
		}

		[Fact]
		public void maxAreaPropertyRejectsBarsAboveIt()
		{
			// The previous value is saved and restored afterwards. If it was unset, it comes back
			// as null, and setting null removes the variable again.
			string maxArea = SystemProperties.getProperty("maxArea", null);
			try {
				// With maxArea at 10 the EAN-8 label yields no result.
				SystemProperties.setProperty("maxArea", "10");
				Assert.Empty(scan("ean8.png", Barcode1DReader.EAN8));
			} finally {
				SystemProperties.setProperty("maxArea", maxArea);
			}
		}

		[Fact]
		public void scanLineWidthsWriteNoFileOutsideDebugMode()
		{
			// Runs the pipeline by hand (threshold, vectorize, find candidates) and takes the
			// first candidate. The widths are then read with a fresh temporary folder as the
			// current directory, so any file written there would be detected.
			RImage image = ImageTools.toBackWhite(load("ean8.png"));
			VectorizedImage vectorized = new PAVectorizer().vectorize(image);
			ProgressMonitor monitor = new ProgressMonitor(null, 1);
			Barcode1DObject candidate = (Barcode1DObject)new Barcode1DFinder(monitor).findBarcodes(vectorized, image, false).elementAt(0);
			string workingDirectory = Directory.GetCurrentDirectory();
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			try {
				Directory.SetCurrentDirectory(folder);
				Assert.NotEmpty(new BarsReader(monitor).convertBarsToWidths(BarsReader.ALG_LINE, image, candidate));
				Assert.Empty(Directory.GetFiles(folder));
			} finally {
				Directory.SetCurrentDirectory(workingDirectory);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void debugModeWritesTheVectorizedImageAndCandidates()
		{
			string workingDirectory = Directory.GetCurrentDirectory();
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			try {
				Directory.SetCurrentDirectory(folder);
				// "-debug" switches the global debug flag on; the finally block switches it off
				// for the other tests.
				SystemProperties.registerAppArgs(new[] { "-debug" });
				scan("ean8.png", Barcode1DReader.EAN8);

				// Debug output is written under relative names into the current directory.
				Assert.True(File.Exists("vectorized.png"));
				Assert.True(File.Exists("candidate0.png"));
			} finally {
				SystemProperties.setDebug(false);
				Directory.SetCurrentDirectory(workingDirectory);
				Directory.Delete(folder, true);
			}
		}
	}
}
