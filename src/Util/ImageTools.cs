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
			RImage img = image;

			Histogram histogram = new Histogram(image);
			int threshold = histogram.getThreshold();

			for (int x = 0; x < h; x++)
			{
				for (int y = 0; y < w; y++)
				{
					int pixel = image.getGreyPixel(x, y);
					if (pixel <= threshold)
						img.setPixel(x, y, RImage.FOREGROUND);
					else
						img.setPixel(x, y, RImage.BACKGROUND);
				}
			}

			return img;
		}
	}
}
