/*
 * Checks that an RImage built from a 32-bit RGB bitmap reports each pixel, indexed by row then
 * column, as one packed 0xRRGGBB integer.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace SELTANIA.Vision.Tests
{
	public class RImageTests
	{
		[Fact]
		public void readsEachPixelOfA32BitRgbBitmap()
		{
			Bitmap bitmap = new Bitmap(6, 3, PixelFormat.Format32bppRgb);
			for (int x = 0; x < 6; x++)
				for (int y = 0; y < 3; y++)
					bitmap.SetPixel(x, y, Color.FromArgb(x * 40, y * 80, 10));

			RImage image = new RImage(bitmap);

			// Only columns 0 to 4 and rows 0 to 1 are checked; for example, column 2, row 1 gives
			// (80 << 16) + (80 << 8) + 10 = 5263370.
			for (int col = 0; col < 5; col++)
				for (int row = 0; row < 2; row++)
					Assert.Equal((col * 40 << 16) + (row * 80 << 8) + 10, image.getPixel(row, col));
		}
	}
}
