/*
 * Reads Identcode as interleaved 2 of 5, turning checkSumExpected off before the base parse runs
 * and supplying its own check digit rule.
 */
using System;
using System.Runtime.CompilerServices;

namespace SELTANIA.Vision.Barcode
{
    public class IdentcodeParser : Code25InterleavedParser
    {
        public override bool parse25()
        {
            this.checkSumExpected = false;
            return base.parse25();
        }

        /// <summary>
        /// Weights digits by 4 at even indexes and 9 at odd ones and returns the sum modulo 10; for
        /// "12", 1*4 + 2*9 = 22 gives 2.
        /// </summary>
        protected override int getChecksum(string data)
        {
            int sum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                int x = Convert.ToInt32("" + data[i]);

                if ((i % 2) == 0)
                    sum = sum + x * 4;
                else
                    sum = sum + x * 9;
            }

            return sum % 10;
        }

        public override int getSymbology()
        {
            return Barcode1DReader.IDENTCODE;
        }
    }
}
