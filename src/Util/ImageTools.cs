using System;

namespace SELTANIA.Vision.Util
{
	/// <summary>
	/// Image steps that the reader runs before vectorizing.
	/// </summary>
	public class ImageTools
	{
		/// <summary>
		/// Converts the image to black and white in place and returns it.
		/// </summary>
		public static RImage toBackWhite(RImage image)
		{
			return applyThreshold(image);
		}

		/// <summary>
		/// Global threshold from the histogram; writes into the input image itself. Pixels at or
		/// below the threshold (dark) become FOREGROUND, the rest BACKGROUND.
		/// </summary>
		private static RImage applyThreshold(RImage image)
		{
			int h = image.getHeight();
			int w = image.getWidth();

			Histogram histogram = new Histogram(image);
			int threshold = histogram.getThreshold();

			for (int row = 0; row < h; row++)
			{
				for (int col = 0; col < w; col++)
				{
					int pixel = image.getGreyPixel(row, col);
					if (pixel <= threshold)
						image.setPixel(row, col, RImage.FOREGROUND);
					else
						image.setPixel(row, col, RImage.BACKGROUND);
				}
			}

			return image;
		}
	}
}
