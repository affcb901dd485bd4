/*
 * Converts measured widths into whole module counts by dividing each element by the narrowest
 * element of its own parity group (even indexes, odd indexes) and rounding. With debug set, it
 * first writes a histogram of the raw widths to an image through ImageDebugger.
 */
using System;
using SELTANIA.Vision.Recognition;
using SELTANIA.Vision.Util;

namespace SELTANIA.Vision.Barcode
{
	public class BarWidthScanner
	{
		private Boolean debug = false;
		
		/// <summary>
		/// Needs at least two elements, because bars[1] seeds the odd-group minimum. The input
		/// array is overwritten with the scaled widths. For example, even widths 3.0 and 6.2 have a
		/// minimum of 3.0, giving 1.0 and 2.07, which round to 1 and 2.
		/// </summary>
		public Int32[] convertToModules(Double[] bars)
		{
			
			if(debug)
			{
				createHistogram(bars);
			}
			
			Double w = bars[0];
			for(Int32 c=0; c < bars.GetLength(0); c+=2)
			{
				if(bars[c] < w)
					w = bars[c];
			}
			
			Double s = bars[1];
			for(Int32 c=1; c < bars.GetLength(0); c+=2)
			{
				if(bars[c] < s)
					s = bars[c];
			}
			
			Int32[] result = new Int32[bars.GetLength(0)];
			
			for(Int32 i=0; i < bars.GetLength(0); i++)
			{
				if(i % 2 == 0)
					bars[i] = bars[i] / w;
				else
					bars[i] = bars[i] / s;
				
				result[i] = (Int32)Math.Round(bars[i]);
				
				// A scaled width more than 0.4 from its rounded value, such as 1.5, only prints a
				// warning; the rounded count is still returned.
				if(Math.Abs(bars[i] - result[i]) > 0.4)
				{
					Console.WriteLine("**** Can't be sure about bar width (" + bars[i] + ") ****");
				}
			}	
			return result;
		}

		private void createHistogram(Double[] bars)
		{
			Int32[] count = new Int32[700];

			for(Int32 i=0; i < bars.GetLength(0); i++)
			{
				// Buckets are tenths of a unit, so a width of 2.34 counts in bucket 23.
				count[(Int32)(bars[i] * 10)]++;
			}
			
			ImageDebugger d = new ImageDebugger(null);
			Int32 first = 20;
			Int32 last = 620;
			Int32 baseline = 20;
			Int32 top = 220;
			
			Line l1 = new Line(first, baseline, last, baseline);
			Line l2 = new Line(first, baseline, first, top);
			d.exportLine(l1);
			d.exportLine(l2);
			
			Int32 n = 0;
			for(Int32 i=first; i < last; i+= 10)
			{
				d.exportLine(new Line(i, baseline, i, baseline - 5));
				d.exportText(i, baseline - 5, "" + ((i - first) / 5));
				n += 1;
				n += 1;
			}
			
			n = 0;
			for(Int32 j=baseline; j < top; j+= 10)
			{
				d.exportLine(new Line(first, j, first - 5, j));
				d.exportText(first - 20, j, "" + n);
				n += 1;
				n += 1;
			}
			
			for(Int32 i=0; i < count.GetLength(0); i++)
			{
				if(count[i] > 0)
				{
					// Bucket i is drawn at x = first + 5i with height 5 per count, so each axis
					// tick every 10 pixels marks two buckets.
					Line l = new Line((i * 5) + first, baseline, (i * 5) + first, (count[i] * 5) + baseline);
					d.exportLine(l);
				}
			}
			d.export("barwidths.png");
		}
	}
}
