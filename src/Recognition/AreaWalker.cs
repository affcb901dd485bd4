using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;
namespace SELTANIA.Vision.Recognition
{
	/// <summary>
	/// The AreaWalker is used to determine and iterate the connected paths
	/// </summary>
	public class AreaWalker
	{
		private RPoint startPoint = null;
		private RImage image = null;
		private Vector pendingPoints = new Vector();
		/// <summary>
		/// Walk an area starting at a pixel
		/// </summary>
		/// <param name="im"> the image to be processed</param>
		/// <param name="p"> starting point </param>
		/// <param name="initVisited"> If VisitedMetric are available, then reset the metric. User usually sets this to true </param>
		public AreaWalker(RImage im, RPoint p, bool initVisited)
		{
			// Breadth-first flood fill over 8-connected foreground pixels.
			startPoint = p;
			image = im;
			if (initVisited)
				image.initializeVisited();
			image.setVisited(p);
			pendingPoints.addElement(p);
		}
		/// <summary>
		/// Get the next point of the connected path.
		/// </summary>
		/// <returns> the point </returns>
		public RPoint getNextPoint()
		{
			if (pendingPoints.size() == 0)
				return null;
			RPoint current = (RPoint) pendingPoints.elementAt(0);
			pendingPoints.RemoveAt(0);
			for (int i = 1; i <= 8; i++)
			{
				RPoint neighbour = image.getNeightbour(current, i);
				if (neighbour != null)
				{
					if (!image.getVisited(neighbour))
					{
						// Pixels are marked visited before the foreground test, so each neighbour
						// is examined at most once and none is queued twice.
						image.setVisited(neighbour);
						if (image.getPixel(neighbour) == RImage.FOREGROUND)
							pendingPoints.addElement(neighbour);
					}
				}
			}
			return current;
		}
	}
}
