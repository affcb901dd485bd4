/*
 * Vectorizes the thresholded ean8.png test image, exports its lines over the image to a JPEG file,
 * and checks the file's format, its 2000 by 2000 size and that dark bars show across its middle
 * row.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Tests
{
	public class VectorizedImageTests
	{
		[Fact]
		public void exportToJPGDrawsTheLinesOverTheBackImageIntoAJpegFile()
		{
			RImage image = Barcode1DReaderTests.load("ean8.png");
			VectorizedImage vectorized = new PAVectorizer().vectorize(ImageTools.toBackWhite(image));
			// A fresh name keeps runs apart; the finally block deletes the file even when an
			// assertion fails.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");
			try {
				vectorized.exportToJPG(file, null, image.getImage(), 0, 0);

				using (Bitmap written = (Bitmap)Image.FromFile(file)) {
					Assert.Equal(ImageFormat.Jpeg.Guid, written.RawFormat.Guid);
					Assert.Equal(2000, written.Width);
					Assert.Equal(2000, written.Height);
					// The bars of the back image stand on the white canvas.
					int dark = 0;
					// A pixel counts as dark below brightness 0.3; more than 20 of them across the
					// image's width show that bars were drawn.
					for (int x = 0; x < image.getWidth(); x++)
						if (written.GetPixel(x, image.getHeight() / 2).GetBrightness() < 0.3) dark++;
					Assert.True(dark > 20);
				}
			} finally {
				File.Delete(file);
			}
		}
	}
}
