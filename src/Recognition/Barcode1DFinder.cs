using System;
using SELTANIA.Vision.Progress.core;
using SELTANIA.Vision.Util;
namespace SELTANIA.Vision.Recognition
{
	/// <summary>
	/// Class that analyzes a vectorized image for 1D barcodes
	/// </summary>
	public class Barcode1DFinder
	{
		private RImage rimage;
		/* min number of bars */
		public int minbars = 10;
		/* reject bars shorter than this value */
		public int minBarLength = System.Convert.ToInt32(Util.SystemProperties.getProperty("minBarLength", "15"));
		public int maxBarLength = System.Convert.ToInt32(Util.SystemProperties.getProperty("maxBarLength", "1000"));
		/* reject connected lines with a delta angle higher than this */
		public int angleDif = System.Convert.ToInt32(SELTANIA.Vision.Util.SystemProperties.getProperty("angledif", "5"));
		private bool debug = SELTANIA.Vision.Util.SystemProperties.getDebug();
		/// multiplier used to check the "quiet zone". Increase this when having
		/// additional barcodes (maybe red lines in a wallpaper) in an image
		public int quiteZoneMultiplier = System.Convert.ToInt32(SELTANIA.Vision.Util.SystemProperties.getProperty("quiteZone", "6"));
		public bool supportBrokenBars = true;
		private ProgressMonitor progressMonitor = null;
		/// <summary>
		/// Create the finder
		/// </summary>
		public Barcode1DFinder(ProgressMonitor m)
		{
			progressMonitor = m;
		}
		/// <summary>
		/// analyzes an image
		/// </summary>
		/// <param name="image"> an vectorized image </param>
		/// <param name="im"> the normal image </param>
		/// <returns> all barcodes found </returns>
		public Vector findBarcodes(VectorizedImage image, RImage im, bool pdf417Mode)
		{
			// Repeatedly pulls a set of parallel, aligned objects out of the list;
			// getParallelObjectsSet removes what it returns and any over-long or over-short bars,
			// so the loop ends.
			rimage = im;
			Vector objects = image.getObjects();
			Vector vector = new Vector();
			while (objects.size() > 0)
			{
				Vector vector2 = getParallelObjectsSet(objects, null, pdf417Mode);
				if (vector2.size() > 0)
				{
					Vector vector3 = sortParallelAlignedObjects(vector2);
					calculateDistances(vector3);
					// Candidate sets need more than minbars objects, and each group later needs at
					// least minbars.
					if (vector3.size() > minbars)
					{
						Vector vector4 = getGroupsOfObjects(vector3);
						for (int i = 0; i < vector4.size(); i++)
							vector.addElement(new Barcode1DObject((Vector) vector4.elementAt(i)));
					}
				}
			}
			return vector;
		}
		private Vector sortParallelAlignedObjects(Vector objectOs)
		{
			Line pA = ((ImageObject) objectOs.elementAt(0)).getPA();
			Line line = new Line(0.0,0.0,1.0,0.0);
			Line line2 = new Line(0.0,0.0,0.0,1.0);
			Line perp = pA.getPerp();
			Line line3 = line;
			double angle = perp.getAngle();
			// Near-horizontal perpendiculars would run almost parallel to the x axis reference, so
			// the y axis reference is used instead to get a usable intersection.
			if (System.Math.Abs(angle % 360.0) < 25.0)
				line3 = line2;
			if (System.Math.Abs(angle % 360.0) > 335.0)
				line3 = line2;
			if (System.Math.Abs(angle % 360.0) < 205.0 && System.Math.Abs(angle % 360.0) > 155.0)
				line3 = line2;
			Vector vector = new Vector();
			Vector vector2 = new Vector();
			RPoint intersect = line3.getIntersect(perp);
			
			for (int i = 0; i < objectOs.size(); i++)
			{
				ImageObject imageObject = (ImageObject) objectOs.elementAt(i);
				Line pA2 = imageObject.getPA();
				double distance = pA2.getDistance(intersect);
				int num = vector.size();
				// Insertion sort by distance from the reference point, keeping objects and
				// distances at the same index.
				for (int j = 0; j < vector.size(); j++)
				{
					if (((RDouble) vector.elementAt(j)).doubleValue() > distance)
					{
						num = j;
						break;
					}
				}
				vector.addElement(num, new RDouble(distance));
				vector2.addElement(num, imageObject);
			}
			int num2 = vector.size() - 1;
			// Average bar width (area over length) from the first sorted object; half of it, at
			// least 1.5, is the minimum gap between distinct bars.
			double num3 = ((ImageObject) vector2.elementAt(0)).getArea() / ((ImageObject) vector2.elementAt(0)).getLength();
			double num4 = num3 * 0.5;
			if (num4 < 1.5)
				num4 = 1.5;
			if (supportBrokenBars)
			{
				// Bars closer than that gap are treated as pieces of one broken bar, keeping only
				// the longer piece.
				while (num2 > 0)
				{
					double num5 = ((RDouble) vector.elementAt(num2 - 1)).doubleValue();
					double num6 = ((RDouble) vector.elementAt(num2)).doubleValue();
					if (num6 - num5 < num4)
					{
						ImageObject imageObject2 = (ImageObject) vector2.elementAt(num2 - 1);
						ImageObject imageObject3 = (ImageObject) vector2.elementAt(num2);
						if (imageObject3.getLength() > imageObject2.getLength())
						{
							vector.RemoveAt(num2 - 1);
							vector2.RemoveAt(num2 - 1);
						}
						else
						{
							vector.RemoveAt(num2);
							vector2.RemoveAt(num2);
						}
					}
					num2--;
				}
			}
			return vector2;
		}
		/// <summary>
		/// Angles are compared ignoring direction, so 10 and 192 match within a difference of 5.
		/// </summary>
		private bool compareAngles(double a1, double a2, double diff)
		{
			if (System.Math.Abs(a1 - a2) < diff)
				return true;
			// The same direction on either side of the 0/360 seam, such as 268 and -88.
			if (System.Math.Abs(System.Math.Abs(a1 - a2) - 360.0) < diff)
				return true;
			double num = a1 + 180.0;
			if (num > 360.0)
				num -= 360.0;
			if (System.Math.Abs(num - a2) < diff)
				return true;
			double num2 = a2 + 180.0;
			if (num2 > 360.0)
				num2 -= 360.0;
			if (System.Math.Abs(a1 - num2) < diff)
				return true;
			return false;
		}
		private Vector getParallelObjectsSet(Vector objectOs, ImageObject startObject, bool pdf417Mode)
		{
			Vector vector = new Vector();
			Vector vector2 = new Vector();
			ImageObject imageObject = (ImageObject) objectOs.elementAt(0);
			// Drops leading objects outside the length limits; returns empty if none remain.
			while (imageObject.getLength() < minBarLength || imageObject.getLength() > maxBarLength)
			{
				objectOs.RemoveAt(0);
				if (objectOs.size() == 0)
				{
					return vector;
				}
				imageObject = (ImageObject) objectOs.elementAt(0);
			}
			if (startObject != null)
				imageObject = startObject;
			ImageObject imageObject2 = imageObject;
			vector.addElement(imageObject);
			vector2.addElement(new RInteger(0));
			int num = (int) imageObject.getLength();
			bool flag = true;
			bool flag2 = true;
			// Grows the set until a pass adds nothing; the first pass skips index 0, which is the
			// seed itself.
			while (flag)
			{
				flag = false;
				int num2 = 1;
				if (!(flag2))
					num2 = 0;
				for (int i = num2; i < objectOs.size(); i++)
				{
					ImageObject imageObject3 = (ImageObject) objectOs.elementAt(i);
					Line pA = imageObject3.getPA();
					bool flag3 = false;
					if (pdf417Mode)
						flag3 = true;
					else
					{
						for (int j = 0; j < vector.size(); j++)
						{
							ImageObject imageObject4 = (ImageObject) vector.elementAt(j);
							// Outside pdf417 mode a candidate must lie within one seed length of
							// some member's start point.
							if (pA.getDistance(new RPoint(imageObject4.getPA().x1, imageObject4.getPA().y1)) < num)
							{
								flag3 = true;
								break;
							}
						}
					}
					if (flag3 && compareAngles(pA.getAngle(), imageObject.getPA().getAngle(), (double) angleDif))
					{
						// Length ratio taken as at least 1, so bars more than five times longer or
						// shorter are rejected.
						double num3 = imageObject.getLength() / imageObject3.getLength();
						if (num3 < 1.0)
							num3 = imageObject3.getLength() / imageObject.getLength();
						if (num3 < 5.0 && imageObject3.getLength() > minBarLength && imageObject3.getLength() < maxBarLength && (imageObject2.isAligned(imageObject3) || imageObject.isAligned(imageObject3)))
						{
							vector.addElement(imageObject3);
							vector2.addElement(new RInteger(i));
							imageObject2 = imageObject3;
							flag = true;
						}
					}
				}
				// Removes matched indices from the highest down so earlier indices stay valid.
				for (int i = vector2.size() - 1; i >= 0; i--)
				{
					objectOs.RemoveAt(((RInteger) vector2.elementAt(i)).intValue());
				}
				vector2 = new Vector();
				flag2 = false;
			}
			return vector;
		}
		private void addDebug(string s)
		{
			if (debug)
				Console.WriteLine(s);
		}
		private void calculateDistances(Vector result)
		{
			for (int i = 0; i < result.size() - 1; i++)
			{
				Line pA = ((ImageObject) result.elementAt(i)).getPA();
				Line pA2 = ((ImageObject) result.elementAt(i + 1)).getPA();
				// The last line keeps distance 0, which getMinDistanceLine skips, so it never
				// seeds a group.
				pA2.distanceToNextLine = 0.0;
				pA.distanceToNextLine = pA.getDistance(new RPoint(pA2.x1, pA2.y1));
			}
		}
		private Vector getGroupsOfObjects(Vector parallelObjects)
		{
			// Each group is seeded from the closest unmarked pair of bars and extends both ways
			// until a gap wider than quiteZoneMultiplier times that spacing, treated as a quiet
			// zone.
			int minDistanceLine = getMinDistanceLine(parallelObjects);
			Vector vector = new Vector();
			while (minDistanceLine != -1)
			{
				Vector vector2 = new Vector();
				double distanceToNextLine = ((ImageObject) parallelObjects.elementAt(minDistanceLine)).getPA().distanceToNextLine;
				
				for (int num2 = minDistanceLine - 1; num2 >= 0; num2--)
				{
					ImageObject item = (ImageObject) parallelObjects.elementAt(num2);
					Line pA = ((ImageObject) parallelObjects.elementAt(num2)).getPA();
					if (pA.marked)
						break;
					if (pA.distanceToNextLine > distanceToNextLine * (double) quiteZoneMultiplier)
						break;
					// Lines are marked once used so no bar joins two groups and the loop
					// terminates.
					pA.marked = true;
					vector2.addElement(0, item);
				}
				for (int num3 = minDistanceLine; num3 < parallelObjects.size(); num3++)
				{
					ImageObject item = (ImageObject) parallelObjects.elementAt(num3);
					Line pA = ((ImageObject) parallelObjects.elementAt(num3)).getPA();
					if (pA.marked)
						break;
					pA.marked = true;
					vector2.addElement(item);
					// The forward walk includes the line before the wide gap, since that gap is
					// measured from it.
					if (pA.distanceToNextLine > distanceToNextLine * (double) quiteZoneMultiplier)
						break;
				}
				if (vector2.size() >= minbars)
					vector.addElement(vector2);
				minDistanceLine = getMinDistanceLine(parallelObjects);
			}
			return vector;
		}
		private int getMinDistanceLine(Vector objectOs)
		{
			// Returns -1 when no unmarked line has a positive gap, which ends grouping.
			double num = 999999.0;
			int result = -1;
			for (int i = 0; i < objectOs.size(); i++)
			{
				Line pA = ((ImageObject) objectOs.elementAt(i)).getPA();
				if (!(pA.marked) && num > pA.distanceToNextLine && pA.distanceToNextLine > 0.0)
				{
					result = i;
					num = pA.distanceToNextLine;
				}
			}
			return result;
		}
	}
}
