using System;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Recognition
{	
	/// <summary>
	/// Class to detect physical objects, that means group of connected and same color pixels,
	/// perimeter, center of mass, area, MaxDistance of a point of the object to center of mass... 
	/// </summary>
public class ImageObject {
	private RPoint startPoint = null;
	private RPoint centerOfMass = null;
	private int area = 0;
	private Line longPA = null;
	private Line realPA = null;
	private RPoint[] perimeterPixels = null;
	private double maxLength= 0;
	internal RPoint nearestCorner= new RPoint(999999, 999999);
	internal double nearestCornerDistance= 999999;
	internal RPoint farestCorner= new RPoint(0, 0);
	internal double farestCornerDistance= 0;
	
	/// <summary>
	/// The start point is kept so getStarPoint can report where the walk that found this object
	/// began.
	/// </summary>
	public ImageObject(RImage image, RPoint p) {
		this.startPoint = p;
		this.initialize(image, p);
	}	
	/// <summary>
	/// Walks every pixel of the object once, accumulating area, coordinate sums, the pixels nearest
	/// and farthest from the origin, and the 4-connected perimeter pixels.
	/// </summary>
	private void initialize(RImage image, RPoint start) {
		AreaWalker aw = new AreaWalker(image, start, false);
		
		double pixelsSumY = 0;
		double pixelsSumX = 0;
		area = 0;
		Vector p = new Vector();
		RPoint pointer = aw.getNextPoint();
		while (pointer != null) {
			
			// Distance from the image origin (0,0); for example, pixel (3,4) gives 5.
			double dstC= Math.Sqrt( pointer.x*pointer.x+pointer.y*pointer.y);
			if (dstC< nearestCornerDistance) {
				nearestCornerDistance= dstC;
				nearestCorner= pointer;
			}
			if (dstC> farestCornerDistance) {
				farestCornerDistance= dstC;
				farestCorner= pointer;
			}
			
			area++;
			// The casts to int drop any fraction, so the centre of mass is the mean of whole-pixel
			// coordinates.
			pixelsSumY += (int) pointer.y;
			pixelsSumX += (int) pointer.x;
			if (image.isInPerimeter4(pointer)) p.addElement(pointer);
			pointer = aw.getNextPoint();
		}
		perimeterPixels = new RPoint[p.size()];
			for (int i = 0; i < perimeterPixels.Length; i++) {
				perimeterPixels[i] = (RPoint) p.elementAt(i);
			}
		// Pixels (2,2), (3,2) and (4,5) give area 3 and centre (3,3). An object with area 0 would
		// divide by zero here.
		centerOfMass = new RPoint((pixelsSumX) / area, (pixelsSumY) / area);
	}
	/**
	 * start point of an object. Start of walking to find an object
	 * @return RPoint the start of walking
	 */
	public RPoint getStarPoint() {
		return this.startPoint;
	}
	/**
	 * Center of mass of an object
	 * @return the RPoint with the center of mass of an object
	 */
	public RPoint getCenterOfMass() {
		return this.centerOfMass;
	}
	/**
	 * Get the area of an object
	 * @return int area in pixels of an object
	 */
	public int getArea() {
		return this.area;
	}
	/**
	 * Get the PA of an object
	 * @return Line that represents de principal axe from de point with greater distance to the center of mass,
	 * to point with greater distance to line calculated in first step
	 */
	public Line getPA() {
		return realPA;
	}
	/// <summary>
	/// Runs only once: later calls return straight away once longPA is set. It also sets
	/// perimeterPixels to null, so calculateDistances must not be called after this.
	/// </summary>
	public void calculatePA(RImage image) {
		if (longPA != null) return;
		
		double maxDistance = - 1;
		RPoint finalPointA = null;
		for (int i = 0; i < perimeterPixels.Length; i++) {
			RPoint p = perimeterPixels[i];
			// Only perimeter pixels on or above the centre row, within half a pixel, are
			// candidates for the first end of the axis.
			if (p.y <= centerOfMass.y + 0.5) {
				Line nextLine = new Line(centerOfMass.x, centerOfMass.y, p.x, p.y);
				double dist = calculateDistances(image, nextLine);
				// A maxDistance of -1 means no candidate yet, so the first one is always taken;
				// after that the line with the smallest summed distance wins.
				if (dist < maxDistance || maxDistance ==  - 1) {
					maxDistance = dist;
					finalPointA = p;
				}
			}
		}
		Line pa=new Line(centerOfMass.x, centerOfMass.y, finalPointA.x, finalPointA.y);
		
		// Any second end must lie farther from the first end than the first end lies from the
		// centre.
		double calculateMaxDistance = finalPointA.distanceTo(centerOfMass);
		maxDistance = - 1;
		RPoint finalPointB = centerOfMass;
		double far= 0;
		for (int i = 0; i < perimeterPixels.Length; i++) {
			RPoint p = perimeterPixels[i];
			if (p.y >= centerOfMass.y - 0.5) {
				double dd= finalPointA.distanceTo(p);
				if (dd > calculateMaxDistance) {
				Line nextLine = new Line(finalPointA.x, finalPointA.y, p.x, p.y);
				double dist = calculateDistances(image, nextLine);
				if (dist < maxDistance || maxDistance ==  - 1) {
					maxDistance = dist;
					finalPointB = p;
				}
			}
			}
		}
		far= 0;
		realPA = new Line(finalPointA.x, finalPointA.y, finalPointB.x, finalPointB.y);
		pa = realPA;
		
		// PA END
		
		for (int i = 0; i < perimeterPixels.Length; i++) {
			RPoint p = perimeterPixels[i];
			
			if (p.y >= centerOfMass.y - 0.5) {
				double distance = finalPointA.distanceTo(p);
				if (distance > calculateMaxDistance) {
					double dist= pa.getDistance(p);
					if (dist<=1 && distance>far) {
							finalPointB = p; far= distance;
					}
				}
			}
		}
		far=0;
		// Does the same on the upper half, measuring from the new B, so that the ends run out to
		// the object's full extent along the axis.
		for (int i = 0; i < perimeterPixels.Length; i++) {
			RPoint p = perimeterPixels[i];
			
			if (p.y <= centerOfMass.y + 0.5) {
				double distance = finalPointB.distanceTo(p);
				if (distance > calculateMaxDistance) {
					double dist= pa.getDistance(p);
					if (dist<=1 && distance>far) {
							finalPointA = p;far= distance;
					}
				}
			}
		}
		
		
		
		// longPA spans the extended ends, while realPA, returned by getPA, stays the fitted axis.
		longPA = new Line(finalPointA.x, finalPointA.y, finalPointB.x, finalPointB.y);
		this.maxLength = longPA.getLength();
		this.perimeterPixels = null;
	}
	
	
	
	private double calculateMaxDistance(RImage image, RPoint p) {
		
		double maxDistance = 0;
		for (int a = 0; a < perimeterPixels.Length; a++) {
			RPoint p2 = perimeterPixels[a];
			double distance = p.distanceTo(p2);
			if (distance > maxDistance) maxDistance = distance;
		}
		return maxDistance;
	}
	
	/// <summary>
	/// Sum of the perpendicular distances from every perimeter pixel to the line; a smaller sum
	/// means a better fit.
	/// </summary>
	private double calculateDistances(RImage image, Line line) {
		double summary = 0;
		double maxDistance = 0;
		for (int i = 0; i < perimeterPixels.Length; i++) {
			RPoint p = perimeterPixels[i];
			summary += line.getDistance(p);
		}
		return summary;
	}
	/// <summary>
	/// The other object counts as aligned when its centre is less than 0.3 of this object's length
	/// from the perpendicular through the middle of this axis. calculatePA must have run first.
	/// </summary>
	public bool isAligned(ImageObject objectO) {
		Line perp = getPA().getPerp();
        double distance = perp.getDistance(objectO.getCenterOfMass());
		
        double minDistanceForbeAlign = 0.3 * Math.Abs(maxLength);
        return distance < minDistanceForbeAlign;
	}
	public double getLength() {
		return this.maxLength;
	}
} // ImageObject
} // namespace
