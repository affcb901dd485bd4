using System.Drawing;
using Xunit;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Tests
{
	public class ImageToolsTests
	{
		[Fact]
		public void toBackWhiteMakesDarkPixelsForegroundAndTheRestBackground()
		{
			// Grey levels from black to white across 64 columns.
			Bitmap bitmap = new Bitmap(64, 4);
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 4; y++)
					bitmap.SetPixel(x, y, Color.FromArgb(x * 4, x * 4, x * 4));
			RImage image = new RImage(bitmap);

			RImage result = ImageTools.toBackWhite(image);

			Assert.Same(image, result);
			for (int col = 0; col < 63; col++)
				for (int row = 0; row < 3; row++) {
					int pixel = result.getPixel(row, col);
					Assert.True(pixel == RImage.FOREGROUND || pixel == RImage.BACKGROUND);
					if (col < 8) Assert.Equal(RImage.FOREGROUND, pixel);
					if (col > 56) Assert.Equal(RImage.BACKGROUND, pixel);
				}
		}

		[Fact]
		public void equalizeMapsEachChannelOfAColourImage()
		{
			// Two greys, 60 and 180, in four pixels each; getPixel reports the last column and row,
			// seven pixels, as 0.
			Bitmap bitmap = new Bitmap(5, 3);
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 3; y++)
					bitmap.SetPixel(x, y, x < 2 ? Color.FromArgb(60, 60, 60) : Color.FromArgb(180, 180, 180));
			RImage image = new RImage(bitmap);

			new Histogram(image).equalize();

			// 11 of 15 pixels lie at or below 60: 11 * 255 / 15 = 187.
			Assert.Equal(0xbbbbbb, image.getPixel(0, 0));
			Assert.Equal(0xffffff, image.getPixel(1, 3));
		}
	}
}
