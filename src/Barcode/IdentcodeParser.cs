/*
 * Reads Identcode as interleaved 2 of 5 with the base class's checksum requirement cleared, and
 * supplies its own weighted check.
 */
using System;
namespace SELTANIA.Vision.Barcode
{
	public class IdentcodeParser : Code25InterleavedParser
	{
		public override bool parse25()
		{
			checkSumExpected = false;
			return base.parse25();
		}
		/// <summary>
		/// Weights 4 and 9 alternate from the first digit, so "12" gives 4 + 18 = 22 and the check
		/// is 2.
		/// </summary>
		protected override int getChecksum(string data)
		{
			int sum = 0;
			for (int i = 0; i < data.Length; i++)
			{
				int digit = System.Convert.ToInt32("" + data[i]);
				if (i % 2 == 0)
				{
					sum += digit * 4;
				}
				else
				{
					sum += digit * 9;
				}
			}
			return sum % 10;
		}
		public override int getSymbology()
		{
			return Barcode1DReader.IDENTCODE;
		}
	}
}
