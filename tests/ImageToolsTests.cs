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
	}
}
