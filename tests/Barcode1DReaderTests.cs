using System;
using System.Drawing;
using System.IO;
using Xunit;
using SELTANIA.Vision;

namespace SELTANIA.Vision.Tests
{
	public class Barcode1DReaderTests
	{
		// Loads a file of images/ as Sample does.
		internal static RImage load(string file)
		{
			return new RImage((Bitmap)new Sample().loadImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", file)));
		}

		[Fact]
		public void scanReadsCode128UpsideDown()
		{
			Barcode1DReader reader = new Barcode1DReader();
			reader.setSymbologies(Barcode1DReader.CODE128);

			BarcodeData[] found = reader.scan(load("code128_180.png"));

			Assert.Single(found);
			Assert.Equal(Barcode1DReader.CODE128, found[0].getSymbology());
			Assert.EndsWith("ABC-1234".Substring(2), found[0].getValue());
		}
	}
}
