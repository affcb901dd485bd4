/*
 * Decodes a UPC-A symbol by reading, in order, the start guard, six digits, the center guard, six
 * more digits and the stop guard, appending each digit to the inherited code string. The
 * constructor fills the inherited candidate lists from this class's digit tables, so getPattern is
 * offered UPC-A digit shapes. parse runs the decode forward and, on any failure, reverses the bars
 * and tries once more from an empty code. The twelfth digit must equal UPCEANCheck of the eleven
 * digits read before it.
 */
using System;
using SELTANIA.Vision.Barcode;
namespace SELTANIA.Vision.Barcode
{
	public class CodeUPCAParser : CodeEAN13Parser
	{
		/// <summary>
		/// Each row pairs a digit with its four-element width pattern; getPatternIndex looks up
		/// column 1 and the digit text comes from column 0, so "1411" yields "3".
		/// </summary>
		protected string[][] setUPCALeft = new string[][]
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
		protected string[][] setUPCARight = new string[][]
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
		public CodeUPCAParser()
		{
			eanPatternLeft = new string[setUPCALeft.GetLength(0)];
			eanPatternRight = new string[setEANRight.GetLength(0)];
			int i = 0;
			for (int s = 0; s < setEANLeftA.GetLength(0); s++)
			{
				eanPatternLeft[i++] = setUPCALeft[s][1];
			}
			i = 0;
			for (int t = 0; t < setUPCARight.GetLength(0); t++)
			{
				eanPatternRight[i++] = setUPCARight[t][1];
			}
		}
		public override bool parse()
		{
			code = "";
			resetPointer();
			bool result = parseUPCA();
			if (!result)
			{ // try to search backwards

				reverseBarcode();
				code = "";
				result = parseUPCA();
			}
			return result;
		}
		public bool parseUPCA()
		{
			string pattern = getPattern(3, true, new string[]
				{
					START
				});
			if (!pattern.Equals(START))
			{
				addDebug("Start pattern code UPCA not recognized: " + pattern);
				return false;
			}
			for (int i = 0; i < 6; i++)
			{
				pattern = getPattern(4, true, eanPatternLeft);
				int index = getPatternIndex(setUPCALeft, 1, pattern);
				if (index == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				addToCode(setUPCALeft[index][0]);
			}
			pattern = getPattern(5, true, new string[]
				{
					CENTER
				});
			if (!pattern.Equals(CENTER))
			{
				addDebug("Center guard pattern of code UPCA not recognized: " + pattern);
				return false;
			}
			for (int i = 0; i < 6; i++)
			{
				pattern = getPattern(4, true, eanPatternRight);
				int index = getPatternIndex(setUPCARight, 1, pattern);
				if (index == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				string digit = setUPCARight[index][0];
				// On the sixth right-hand digit the code already holds eleven digits, so the digit
				// just read is compared with the check computed over them before it is added.
				if (i == 5)
				{
					string expectedCheck = UPCEANCheck(code);
					if (!digit.Equals(expectedCheck))
					{
						addDebug("Checksum does not match: " + digit + " <> " + expectedCheck);
						return false;
					}
				}
				addToCode(digit);
			}
			pattern = getPattern(3, true, new string[]
				{
					STOP
				});
			if (!pattern.Equals(STOP))
			{
				addDebug("End pattern code UPCA not recognized: " + pattern);
				return false;
			}
			return true;
		}
		public override int getSymbology()
		{
			return Barcode1DReader.UPCA;
		}
	}
}
