/*
 * Finds 1D barcodes among the line-like objects of a vectorized image. findBarcodes repeatedly
 * takes a set of near, parallel, similar-length bars out of the object list. It orders them across
 * the bars, merges pieces of broken bars and stores in each bar's axis line the gap to the next
 * bar. It then cuts the row into groups at gaps that are too wide, and each group of at least
 * minbars bars becomes a Barcode1DObject. The axis lines' distanceToNextLine and marked fields
 * carry state between steps, so calculateDistances must run before getGroupsOfObjects.
 */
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
		/// <summary>
		/// When true, sortParallelAlignedObjects keeps only the longer of two bars that lie closer
		/// together than half a bar width.
		/// </summary>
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
			rimage = im;
			Vector objects = image.getObjects();
			Vector barcodes = new Vector();
			// Each call to getParallelObjectsSet removes at least one object from the list, so
			// this loop ends once all objects are consumed.
			while (objects.size() > 0)
			{
				Vector parallelObjects = getParallelObjectsSet(objects, null, pdf417Mode);
				if (parallelObjects.size() > 0)
				{
					Vector alignedObjects = sortParallelAlignedObjects(parallelObjects);
					calculateDistances(alignedObjects);
					if (alignedObjects.size() > minbars)
					{
						Vector groupsOfObjects = getGroupsOfObjects(alignedObjects);
						for (int i = 0; i < groupsOfObjects.size(); i++)
							barcodes.addElement(new Barcode1DObject((Vector) groupsOfObjects.elementAt(i)));
					}
				}
			}
			return barcodes;
		}
		private Vector sortParallelAlignedObjects(Vector objectOs)
		{
			Line pA = ((ImageObject) objectOs.elementAt(0)).getPA();
			Line xAxis = new Line(0.0,0.0,1.0,0.0);
			Line yAxis = new Line(0.0,0.0,0.0,1.0);
			Line perp = pA.getPerp();
			// Bars are ordered by distance from the point where their common perpendicular crosses
			// a reference axis; the y axis is used when the perpendicular lies within 25 degrees
			// of horizontal, so the two lines are not near parallel.
			Line referenceAxis = xAxis;
			double angle = perp.getAngle();
			if (System.Math.Abs(angle % 360.0) < 25.0)
				referenceAxis = yAxis;
			if (System.Math.Abs(angle % 360.0) > 335.0)
				referenceAxis = yAxis;
			if (System.Math.Abs(angle % 360.0) < 205.0 && System.Math.Abs(angle % 360.0) > 155.0)
				referenceAxis = yAxis;
			Vector distances = new Vector();
			Vector sortedObjects = new Vector();
			RPoint intersect = referenceAxis.getIntersect(perp);
			
			for (int i = 0; i < objectOs.size(); i++)
			{
				ImageObject imageObject = (ImageObject) objectOs.elementAt(i);
				Line pA2 = imageObject.getPA();
				double distance = pA2.getDistance(intersect);
				int insertAt = distances.size();
				for (int j = 0; j < distances.size(); j++)
				{
					if (((RDouble) distances.elementAt(j)).doubleValue() > distance)
					{
						insertAt = j;
						break;
					}
				}
				distances.addElement(insertAt, new RDouble(distance));
				sortedObjects.addElement(insertAt, imageObject);
			}
			int index = distances.size() - 1;
			// The first bar's area over its length estimates a bar width, and bars closer than
			// half of that width (at least 1.5) count as pieces of one bar. For example, a width
			// of 4 gives 2, so distances of 10.0 and 11.2 merge and only the longer bar stays, or
			// the earlier one on a tie.
			double meanWidth = ((ImageObject) sortedObjects.elementAt(0)).getArea() / ((ImageObject) sortedObjects.elementAt(0)).getLength();
			double minDistance = meanWidth * 0.5;
			if (minDistance < 1.5)
				minDistance = 1.5;
			if (supportBrokenBars)
			{
				while (index > 0)
				{
					double previousDistance = ((RDouble) distances.elementAt(index - 1)).doubleValue();
					double currentDistance = ((RDouble) distances.elementAt(index)).doubleValue();
					if (currentDistance - previousDistance < minDistance)
					{
						ImageObject previousObject = (ImageObject) sortedObjects.elementAt(index - 1);
						ImageObject currentObject = (ImageObject) sortedObjects.elementAt(index);
						if (currentObject.getLength() > previousObject.getLength())
						{
							distances.RemoveAt(index - 1);
							sortedObjects.RemoveAt(index - 1);
						}
						else
						{
							distances.RemoveAt(index);
							sortedObjects.RemoveAt(index);
						}
					}
					index--;
				}
			}
			return sortedObjects;
		}
		private bool compareAngles(double a1, double a2, double diff)
		{
			if (System.Math.Abs(a1 - a2) < diff)
				return true;
			// The same direction on either side of the 0/360 seam, such as 268 and -88.
			if (System.Math.Abs(System.Math.Abs(a1 - a2) - 360.0) < diff)
				return true;
			// Bars pointing opposite ways still count as parallel: with diff 5, angles 10 and 192
			// match because 10 + 180 = 190 is within 2 of 192.
			double a1Opposite = a1 + 180.0;
			if (a1Opposite > 360.0)
				a1Opposite -= 360.0;
			if (System.Math.Abs(a1Opposite - a2) < diff)
				return true;
			double a2Opposite = a2 + 180.0;
			if (a2Opposite > 360.0)
				a2Opposite -= 360.0;
			if (System.Math.Abs(a1 - a2Opposite) < diff)
				return true;
			return false;
		}
		private Vector getParallelObjectsSet(Vector objectOs, ImageObject startObject, bool pdf417Mode)
		{
			Vector parallelObjects = new Vector();
			Vector matchedIndices = new Vector();
			ImageObject baseObject = (ImageObject) objectOs.elementAt(0);
			// Bars outside the length range at the front of the list are dropped for good, and an
			// emptied list gives an empty set.
			while (baseObject.getLength() < minBarLength || baseObject.getLength() > maxBarLength)
			{
				objectOs.RemoveAt(0);
				if (objectOs.size() == 0)
				{
					return parallelObjects;
				}
				baseObject = (ImageObject) objectOs.elementAt(0);
			}
			if (startObject != null)
				baseObject = startObject;
			ImageObject lastObject = baseObject;
			parallelObjects.addElement(baseObject);
			matchedIndices.addElement(new RInteger(0));
			int baseLength = (int) baseObject.getLength();
			bool grown = true;
			bool firstPass = true;
			while (grown)
			{
				grown = false;
				// The first pass skips index 0, the base bar itself; later passes rescan the whole
				// shrunken list, since the base has been removed by then.
				int firstIndex = 1;
				if (!firstPass)
					firstIndex = 0;
				for (int i = firstIndex; i < objectOs.size(); i++)
				{
					ImageObject testingObject = (ImageObject) objectOs.elementAt(i);
					Line pA = testingObject.getPA();
					bool isNear = false;
					// In pdf417 mode nearness is not required; otherwise a candidate must lie
					// within one base bar length of the start point of some bar already taken.
					if (pdf417Mode)
						isNear = true;
					else
					{
						for (int j = 0; j < parallelObjects.size(); j++)
						{
							ImageObject member = (ImageObject) parallelObjects.elementAt(j);
							if (pA.getDistance(new RPoint(member.getPA().x1, member.getPA().y1)) < baseLength)
							{
								isNear = true;
								break;
							}
						}
					}
					if (isNear && compareAngles(pA.getAngle(), baseObject.getPA().getAngle(), angleDif))
					{
						double lengthRatio = baseObject.getLength() / testingObject.getLength();
						if (lengthRatio < 1.0)
							lengthRatio = testingObject.getLength() / baseObject.getLength();
						// Lengths must differ by less than a factor of 5 and lie strictly inside
						// the length limits, and the bar must be aligned with the base or with the
						// bar taken last.
						if (lengthRatio < 5.0 && testingObject.getLength() > minBarLength && testingObject.getLength() < maxBarLength && (lastObject.isAligned(testingObject) || baseObject.isAligned(testingObject)))
						{
							parallelObjects.addElement(testingObject);
							matchedIndices.addElement(new RInteger(i));
							lastObject = testingObject;
							grown = true;
						}
					}
				}
				// Matched indices are removed from the highest down, so each removal leaves the
				// lower indices still valid.
				for (int i = matchedIndices.size() - 1; i >= 0; i--)
				{
					objectOs.RemoveAt(((RInteger) matchedIndices.elementAt(i)).intValue());
				}
				matchedIndices = new Vector();
				firstPass = false;
			}
			return parallelObjects;
		}
		private void addDebug(string s)
		{
			if (debug)
				Console.WriteLine(s);
		}
		/// <summary>
		/// Each bar gets the distance from its axis to the start point of the next bar's axis. The
		/// last bar is left at 0, which getMinDistanceLine treats as having no next bar.
		/// </summary>
		private void calculateDistances(Vector result)
		{
			for (int i = 0; i < result.size() - 1; i++)
			{
				Line pA = ((ImageObject) result.elementAt(i)).getPA();
				Line pA2 = ((ImageObject) result.elementAt(i + 1)).getPA();
				pA2.distanceToNextLine = 0.0;
				pA.distanceToNextLine = pA.getDistance(new RPoint(pA2.x1, pA2.y1));
			}
		}
		private Vector getGroupsOfObjects(Vector parallelObjects)
		{
			// Each group grows around the unmarked bar with the smallest positive gap, using that
			// gap as the unit for the quiet-zone test; the loop ends when no such bar remains.
			int minDistanceLine = getMinDistanceLine(parallelObjects);
			Vector groups = new Vector();
			while (minDistanceLine != -1)
			{
				Vector group = new Vector();
				double distanceToNextLine = ((ImageObject) parallelObjects.elementAt(minDistanceLine)).getPA().distanceToNextLine;
				
				// Walking back, a bar whose own gap exceeds the unit times quiteZoneMultiplier
				// sits before a quiet zone and is left out; with a unit of 3 and a multiplier of
				// 6, a gap above 18 stops the walk.
				for (int i = minDistanceLine - 1; i >= 0; i--)
				{
					ImageObject item = (ImageObject) parallelObjects.elementAt(i);
					Line pA = ((ImageObject) parallelObjects.elementAt(i)).getPA();
					if (pA.marked)
						break;
					if (pA.distanceToNextLine > distanceToNextLine * quiteZoneMultiplier)
						break;
					pA.marked = true;
					group.addElement(0, item);
				}
				// Walking forward, the bar whose gap is too wide is still taken, because it is the
				// last bar before the quiet zone.
				for (int i = minDistanceLine; i < parallelObjects.size(); i++)
				{
					ImageObject item = (ImageObject) parallelObjects.elementAt(i);
					Line pA = ((ImageObject) parallelObjects.elementAt(i)).getPA();
					if (pA.marked)
						break;
					pA.marked = true;
					group.addElement(item);
					if (pA.distanceToNextLine > distanceToNextLine * quiteZoneMultiplier)
						break;
				}
				if (group.size() >= minbars)
					groups.addElement(group);
				minDistanceLine = getMinDistanceLine(parallelObjects);
			}
			return groups;
		}
		private int getMinDistanceLine(Vector objectOs)
		{
			double minDistance = 999999.0;
			int result = -1;
			for (int i = 0; i < objectOs.size(); i++)
			{
				Line pA = ((ImageObject) objectOs.elementAt(i)).getPA();
				if (!pA.marked && minDistance > pA.distanceToNextLine && pA.distanceToNextLine > 0.0)
				{
					result = i;
					minDistance = pA.distanceToNextLine;
				}
			}
			return result;
		}
	}
}
