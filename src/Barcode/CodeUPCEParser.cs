/*
 * Decodes a UPC-E symbol and returns it in expanded form. Six digits are read between the start
 * and center guards, and whether each matched the odd or the even table builds a six-letter parity
 * string. That string's position in UPCESystem0 or UPCESystem1 supplies both the check digit and
 * the number system prefix. The six digits are then widened to ten by a rule chosen from the sixth
 * digit. The check is recomputed with UPCEANCheck over the prefix and those ten digits, and code
 * is set only on a match. As in UPC-A, a failed forward read is retried once on the reversed bars.
 */
using System;
using SELTANIA.Vision.Barcode;
namespace SELTANIA.Vision.Barcode
{
	public class CodeUPCEParser : CodeEAN13Parser
	{
		/// <summary>
		/// Parity strings indexed by check digit: position k holds the odd/even sequence for check
		/// digit k, so "EEOEOO" here means check digit 1 with no prefix, while a match in the
		/// system 1 table adds the prefix 1.
		/// </summary>
		protected string[] UPCESystem0 = new string[]{ "EEEOOO", "EEOEOO", "EEOOEO", "EEOOOE", "EOEEOO", "EOOEEO", "EOOOEE", "EOEOEO", "EOEOOE", "EOOEOE" };
		protected string[] UPCESystem1 = new string[]{ "OOOEEE", "OOEOEE", "OOEEOE", "OOEEEO", "OEOOEE", "OEEOOE", "OEEEOO", "OEOEOE", "OEOEEO", "OEEOEO" };
		protected string[][] setUPCEOdd = new string[][]
			{
				new string[]{ "0", "3211" },
				new string[]{ "1", "2221" },
				new string[]{ "2", "2122" },
				new string[]{ "3", "1411" },
				new string[]{ "4", "1132" },
				new string[]{ "5", "1231" },
				new string[]{ "6", "1114" },
				new string[]{ "7", "1312" },
				new string[]{ "8", "1213" },
				new string[]{ "9", "3112" }
			};
		protected string[][] setUPCEEven = new string[][]
			{
				new string[]{ "0", "1123" },
				new string[]{ "1", "1222" },
				new string[]{ "2", "2212" },
				new string[]{ "3", "1141" },
				new string[]{ "4", "2311" },
				new string[]{ "5", "1321" },
				new string[]{ "6", "4111" },
				new string[]{ "7", "2131" },
				new string[]{ "8", "3121" },
				new string[]{ "9", "2113" }
			};
		/// <summary>
		/// Twenty candidates, the ten odd patterns followed by the ten even ones, so one getPattern
		/// call can match either parity.
		/// </summary>
		protected string[] patterns = new string[20];
		public CodeUPCEParser()
		{
			int i = 0;
			for (int s = 0; s < setUPCEOdd.GetLength(0); s++)
			{
				patterns[i++] = setUPCEOdd[s][1];
			}
			for (int t = 0; t < setUPCEEven.GetLength(0); t++)
			{
				patterns[i++] = setUPCEEven[t][1];
			}
		}
		public override bool parse()
		{
			code = "";
			resetPointer();
			bool result = parseUPCE();
			if (!result)
			{ // try to search backwards

				reverseBarcode();
				code = "";
				result = parseUPCE();
			}
			return result;
		}
		public bool parseUPCE()
		{
			string pattern = getPattern(3, true, new string[]
				{
					START
				});
			string parity = "";
			if (!pattern.Equals(START))
			{
				addDebug("Start pattern code UPCE not recognized: " + pattern);
				return false;
			}
			for (int i = 0; i < 6; i++)
			{
				pattern = getPattern(4, true, patterns);
				int index = getPatternIndex(setUPCEOdd, 1, pattern);
				if (index == -1)
				{
					index = getPatternIndex(setUPCEEven, 1, pattern);
					if (index == -1)
					{
						addDebug("Pattern not recognized: " + pattern);
						return false;
					}
					parity += "E";
				}
				else
				{
					parity += "O";
				}
				// The digit text comes from row index of setEANLeftA, so that table's rows must be
				// in digit order 0 to 9.
				addToCode(setEANLeftA[index][0]);
			}
			// The parity string's index in either table is taken as the check digit; a match in the
			// system 1 table puts the number system digit 1 in front.
			int patternIndex = getPatternIndex(UPCESystem0, parity);
			string system = patternIndex == -1 ? "1" : "";
			if (patternIndex == -1)
				patternIndex = getPatternIndex(UPCESystem1, parity);
			if (patternIndex == -1)
			{
				addDebug("Parity not recognized: " + parity);
				return false;
			}
			pattern = getPattern(5, true, new string[]
				{
					CENTER
				});
			if (!pattern.Equals(CENTER))
			{
				addDebug("Stop guard pattern of code UPCE not recognized: " + pattern);
				return false;
			}
			// Expansion keyed on the sixth digit: 123450 becomes 1200000345, 123453 becomes
			// 1230000045, 123454 becomes 1234000004, and 654327 (the default rule) becomes
			// 6543200007; every rule gives ten digits.
			string expanded = code;
			if (expanded[5] == '0' || expanded[5] == '1' || expanded[5] == '2')
			{
				expanded = string.Concat(expanded[0], expanded[1], expanded[5], "0000", expanded[2], expanded[3], expanded[4]);
			}
			else if (expanded[5] == '3')
			{
				expanded = string.Concat(expanded[0], expanded[1], expanded[2], "00000", expanded[3], expanded[4]);
			}
			else if (expanded[5] == '4')
			{
				expanded = string.Concat(expanded[0], expanded[1], expanded[2], expanded[3], "00000", expanded[4]);
			}
			else
			{
				expanded = string.Concat(expanded[0], expanded[1], expanded[2], expanded[3], expanded[4], "0000", expanded[5]);
			}
			string checkDigit = "" + patternIndex;
			string expectedCheck = UPCEANCheck(system + expanded);
			if (!expectedCheck.Equals(checkDigit))
			{
				addDebug("Checksum does not match: " + expectedCheck + " <> " + checkDigit);
				return false;
			}
			code = system + expanded + checkDigit;
			return true;
		}
		public override int getSymbology()
		{
			return Barcode1DReader.UPCE;
		}
	}
}
