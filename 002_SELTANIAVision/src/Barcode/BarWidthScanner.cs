/*
 * Turns measured bar and space widths into whole module counts by dividing each width by the
 * narrowest width of its own kind.
 */
using System;
namespace SELTANIA.Vision.Barcode
{
    public partial class BarWidthScanner
    {
        private bool debug = false;

        /// <summary>
        /// Even indices are bars and odd indices are spaces, so at least two widths are needed, and
        /// the input array is overwritten with the scaled values. Example: widths 2, 3, 4, 3 give
        /// minima 2 and 3 and return 1, 1, 2, 1.
        /// </summary>
        public int[] convertToModules(double[] bars)
        {
            if (debug)
                createHistogram(bars);
            double min = bars[0];
            for (int x = 0; x < bars.Length; x += 2)
                if (bars[x] < min)
                    min = bars[x];
            double min2 = bars[1];
            for (int x = 1; x < bars.Length; x += 2)
                if (bars[x] < min2)
                    min2 = bars[x];

            int[] retBars = new int[bars.Length];
            for (int x = 0; x < bars.Length; x++)
            {
                if (x % 2 == 0)
                    bars[x] = bars[x] / min;
                else
                    bars[x] = bars[x] / min2;
                retBars[x] = (int)Math.Round(bars[x]);
                // Rounding leaves at most 0.5, so this warns only for a value between 0.4 and 0.5
                // from a whole number, such as 2.45.
                if (Math.Abs(bars[x] - retBars[x]) > 0.4)
                    Console.WriteLine("**** Can't be sure about bar width (" + bars[x] + ") ****");
            }
            return retBars;

        }
    }
}
