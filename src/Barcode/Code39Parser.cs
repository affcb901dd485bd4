/*
 * Decodes Code 39 barcodes, optionally in full-ASCII mode, using BarcodeParser's pointer and
 * pattern helpers. parse tries parse39 forward and then once on the reversed barcode. parse39
 * reads the start pattern and a separator. It then decodes nine-width characters, each followed by
 * a one-width separator, adding each to the code as it is read, until only the last character and
 * the stop pattern remain. That last character is either compared as a mod-43 checksum or added as
 * data.
 */
using System;
using SELTANIA.Vision.Recognition;

namespace SELTANIA.Vision.Barcode
{
	public class Code39Parser : BarcodeParser
	{
		/// <summary>
		/// START and STOP both equal the "*" row of set39.
		/// </summary>
		private String START = "121121211";
		private String STOP = "121121211";
		/// <summary>
		/// One narrow gap read after every character.
		/// </summary>
		private String SEPARATOR = "1";

		/// <summary>
		/// A row's index is the character's value in the mod-43 sum; for example, "A" has value 10.
		/// </summary>
		protected String[][] set39 = new String[][] {
			new String[] {"0", "111221211"},
			new String[] {"1", "211211112"},
			new String[] {"2", "112211112"},
			new String[] {"3", "212211111"},
			new String[] {"4", "111221112"},
			new String[] {"5", "211221111"},
			new String[] {"6", "112221111"},
			new String[] {"7", "111211212"},
			new String[] {"8", "211211211"},
			new String[] {"9", "112211211"},
			new String[] {"A", "211112112"},
			new String[] {"B", "112112112"},
			new String[] {"C", "212112111"},
			new String[] {"D", "111122112"},
			new String[] {"E", "211122111"},
			new String[] {"F", "112122111"},
			new String[] {"G", "111112212"},
			new String[] {"H", "211112211"},
			new String[] {"I", "112112211"},
			new String[] {"J", "111122211"},
			new String[] {"K", "211111122"},
			new String[] {"L", "112111122"},
			new String[] {"M", "212111121"},
			new String[] {"N", "111121122"},
			new String[] {"O", "211121121"},
			new String[] {"P", "112121121"},
			new String[] {"Q", "111111222"},
			new String[] {"R", "211111221"},
			new String[] {"S", "112111221"},
			new String[] {"T", "111121221"},
			new String[] {"U", "221111112"},
			new String[] {"V", "122111112"},
			new String[] {"W", "222111111"},
			new String[] {"X", "121121112"},
			new String[] {"Y", "221121111"},
			new String[] {"Z", "122121111"},
			new String[] {"-", "121111212"},
			new String[] {".", "221111211"},
			new String[] {" ", "122111211"},
			new String[] {"$", "121212111"},
			new String[] {"/", "121211121"},
			new String[] {"+", "121112121"},
			new String[] {"%", "111212121"},
			new String[] {"*", "121121211"}
		};

		// 128 RCHAR ASCII codes as used in full ASCII mode
		protected String[] set39Ext = new String[] {
			"%U",
			"$A",
			"$B",
			"$C",
			"$D",
			"$E",
			"$F",
			"$G",
			"$H",
			"$I",
			"$J",
			"$K",
			"$L",
			"$M",
			"$N",
			"$O",
			"$P",
			"$Q",
			"$R",
			"$S",
			"$T",
			"$U",
			"$V",
			"$W",
			"$X",
			"$Y",
			"$Z",
			"%A",
			"%B",
			"%C",
			"%D",
			"%E",
			" ",
			"/A",
			"/B",
			"/C",
			"/D",
			"/E",
			"/F",
			"/G",
			"/H",
			"/I",
			"/J",
			"/K",
			"/L",
			"-",
			".",
			"/O",
			"0",
			"1",
			"2",
			"3",
			"4",
			"5",
			"6",
			"7",
			"8",
			"9",
			"/Z",
			"%F",
			"%G",
			"%H",
			"%I",
			"%J",
			"%V",
			"A",
			"B",
			"C",
			"D",
			"E",
			"F",
			"G",
			"H",
			"I",
			"J",
			"K",
			"L",
			"M",
			"N",
			"O",
			"P",
			"Q",
			"R",
			"S",
			"T",
			"U",
			"V",
			"W",
			"X",
			"Y",
			"Z",
			"%K",
			"%L",
			"%M",
			"%N",
			"%O",
			"%W",
			"+A",
			"+B",
			"+C",
			"+D",
			"+E",
			"+F",
			"+G",
			"+H",
			"+I",
			"+J",
			"+K",
			"+L",
			"+M",
			"+N",
			"+O",
			"+P",
			"+Q",
			"+R",
			"+S",
			"+T",
			"+U",
			"+V",
			"+W",
			"+X",
			"+Y",
			"+Z",
			"%P",
			"%Q",
			"%R",
			"%S",
			"%T"
		};
		
		private String[] patterns = null;
		/// <summary>
		/// When true, a $, %, / or + character is combined with the next character into one
		/// full-ASCII character.
		/// </summary>
		public Boolean extended = false;
		
		
		
		public Code39Parser()
		{
			patterns = new String[set39.GetLength(0)];
			
			startPatterns = new String[] {START};
			endPattern = STOP;
			maxModuleSize = 2;
			
			Int32 ptrn = 0;
			for(Int32 i=0; i < set39.GetLength(0); i++)
			{
				patterns[ptrn++] = set39[i][1];
			}
			// Nine elements with three wide (2) and six narrow (1) add up to 12 modules; the
			// separator is not counted.
			modulesProCharacter = 12;
		}

		
		public override Boolean parse()
		{			
			// Forced off here, so the final character is always treated as data on this path.
			checkSumExpected = false;
			code = "";
			resetPointer();
			Boolean result = parse39();
			if(result == false)
			{
				reverseBarcode();
				result = parse39();
			}
			return result;
		}
		

		public Boolean parse39()
		{
			Int32 sum = 0;
		
			String pattern = getPattern(9, true, new String[] {START});
			String spacer = getPattern(1, true, new String[] {SEPARATOR});
			if(pattern.Equals(START) == false)
			{
				addDebug("Start pattern code 39 not recognized: " + pattern);
				return false;
			}
		
			// Holds back 21 elements, which covers the final character with its separator (10) and
			// the stop pattern (9).
			while(pointer < barcode.GetLength(0) - (19 + 2))
			{
				pattern = getPattern(9, true, patterns);
				spacer = getPattern(1, true, new String[] {SEPARATOR});
		
				Int32 index = getPatternIndex(set39, 1, pattern);
				if(index == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				// Both halves of an extended pair are added to the sum, matching their separate
				// place in the symbol.
				sum += index;
		
				String char1 = set39[index][0];
				if(extended && (char1.Equals("$") || char1.Equals("%") || char1.Equals("/") || char1.Equals("+")))
				{
					String start = char1;
		
					pattern = getPattern(9, true, patterns);
					spacer = getPattern(1, true, new String[] {SEPARATOR});
					index = getPatternIndex(set39, 1, pattern);
		
					if(index == -1)
					{
						addDebug("Pattern not recognized: " + pattern);
						return false;
					}
		
					char1 = set39[index][0];
					sum += index;
					pattern = start + char1;
		
					// A match's position in set39Ext is its ASCII code; for example, "+A" sits at
					// 97, which is 'a'.
					index = getPatternIndex(set39Ext, pattern);
					if(index == -1)
					{
						addDebug("Pattern not recognized: " + pattern);
						return false;
					}
					
					// Codes below 32 go to the integer overload of addToCode; all others are added
					// as the character itself.
					if(index >= 32)
						addToCode("" + (char)index);
					else
						addToCode(index);
				}
				else
				{
					addToCode(char1);
				}
			}
		
			// The final character is read after the loop, so it never passes through the
			// extended-pair handling.
			pattern = getPattern(9, true, patterns);
			spacer = getPattern(1, true, new String[] {SEPARATOR});
			Int32 lastIndex = getPatternIndex(set39, 1, pattern);
			if(checkSumExpected)
			{
				// For example, data "A" and "B" have values 10 and 11, so the sum is 21 and the
				// last character must be "L" (21). When the check passes, that character is not
				// added to the code.
				Int32 expectedIndex = sum % 43;
				if(lastIndex != expectedIndex)
				{
					addDebug("Checksum does not match: " + lastIndex + " <> " + expectedIndex);
					return false;
				}
			}
			else
			{
				if(lastIndex == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				addToCode(set39[lastIndex][0]);
			}
			
			// No separator is read after the stop pattern.
			pattern = getPattern(9, true, new String[] {STOP});
			if(pattern.Equals(STOP) == false)
			{
				addDebug("Stop pattern code 39 not recognized: " + pattern);
				return false;
			}
			
			return true;
		}

		public override Int32 getSymbology()
		{
			return Barcode1DReader.CODE39;
		}
	}
}
