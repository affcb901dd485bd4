using System;

namespace SELTANIA.Vision.Recognition
{	
	/// <summary>
	/// class RPoint
	/// represents a point with x, y and some methods
	/// </summary>
	public class RPoint
	{
		public double x = 0, y = 0;
		
		public RPoint(double x, double y) {
			this.x = x; 
			this.y = y;
		}
		
		/// <summary>
		/// Euclidean distance; from (0,0) to (3,4) it is 5.
		/// </summary>
		public double distanceTo(RPoint p) {
			return Math.Sqrt((p.x - this.x) * (p.x - this.x) + (p.y - this.y) * (p.y - this.y));
		}
		
		public String tostring() {
			return "(" + this.x + "," + this.y + ")";
		}
	}
}
