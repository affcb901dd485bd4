/*
 * Decodes Interleaved 2 of 5 barcodes on top of BarcodeParser. The constructor sets the base
 * class's start and stop patterns, maximum module width and modules per character. parse runs
 * parse25 forward and, if that fails, once more after reverseBarcode. parse25 checks the start
 * pattern, then reads ten widths per step and splits them into two five-width digit patterns. It
 * adds the digits to the code only after the optional checksum test, and then checks the stop
 * pattern.
 */
using System;
using SELTANIA.Vision.Recognition;

namespace SELTANIA.Vision.Barcode
{
	public class Code25InterleavedParser : BarcodeParser
	{
		private String START = "1111";
		private String STOP = "211";
		
		protected String[][] set25 = new String[][] {
			new String[] {"0", "11221"},
			new String[] {"1", "21112"},
			new String[] {"2", "12112"},
			new String[] {"3", "22111"},
			new String[] {"4", "11212"},
			new String[] {"5", "21211"},
			new String[] {"6", "12211"},
			new String[] {"7", "11122"},
			new String[] {"8", "21121"},
			new String[] {"9", "12121"}
		};
		
		private String[] patterns = null;
		
		
		public Code25InterleavedParser()
		{
			// Collects the width column of set25 as the candidate list passed to getPattern.
			patterns = new String[set25.GetLength(0)];
			
			startPatterns = new String[] {START};
			endPattern = STOP;
			maxModuleSize = 2;
			
			Int32 ptrn = 0;
			for(Int32 i=0; i < set25.GetLength(0); i++)
			{
				patterns[ptrn++] = set25[i][1];
			}
			// Each digit pattern has two wide (2) and three narrow (1) elements, 7 modules, so one
			// interleaved pair of digits spans 14.
			modulesProCharacter = 14;
		}
		
		public override Boolean parse()
		{			
			// Because this is false, the checksum branch in parse25 is skipped on this path.
			checkSumExpected = false;
			code = "";
			resetPointer();
			Boolean result = parse25();
			if(result == false)
			{
				reverseBarcode();
				result = parse25();
			}
			return result;
		}
		
		public virtual Boolean parse25()
		{		
			String cCode = "";
			
			String pattern = getPattern(4, true, new String[] {START});
			if(pattern.Equals(START) == false)
			{
				addDebug("Start pattern code 25 not recognized: " + pattern);
				return false;
			}
			
			Int32 digitIndex = -1;
			// Stops when three or fewer elements remain, leaving room for the three-element stop
			// pattern.
			while(pointer < barcode.GetLength(0) - 3)
			{
				pattern = getPattern(10, true, patterns);
				
				if(pattern.Length != 10)
				{
					addDebug("Barcode I 25 too short");
					return false;
				}
				
				// Even positions give the first digit and odd positions the second. For example,
				// "2112111122" splits into "21112" (digit 1) and "12112" (digit 2).
				String p1 = pattern[0] + "" + pattern[2] + "" + pattern[4] + "" + pattern[6] + "" + pattern[8];
				String p2 = pattern[1] + "" + pattern[3] + "" + pattern[5] + "" + pattern[7] + "" + pattern[9];
				
				digitIndex = getPatternIndex(set25, 1, p1);
				if(digitIndex == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				cCode += set25[digitIndex][0];
				
				digitIndex = getPatternIndex(set25, 1, p2);
				if(digitIndex == -1)
				{
					addDebug("Pattern not recognized: " + pattern);
					return false;
				}
				cCode += set25[digitIndex][0];
			}

			if(checkSumExpected)
			{
				Int32 cs1 = getChecksum(cCode.Substring(0, cCode.Length - 1));
				// digitIndex holds the index of the last decoded digit, which is the check digit
				// compared against the weighted sum of the digits before it.
				Int32 cs2 = digitIndex;
				if(cs2 != cs1)
				{
					addDebug("Checksum does not match: " + cs2 + " <> " + cs1);
					return false;
				}
			}
			addToCode(cCode);
			
			pattern = getPattern(3, true, new String[] {STOP});
			if(pattern.Equals(STOP) == false)
			{
				addDebug("Stop pattern code 25 not recognized: " + pattern);
				return false;
			}

			return true;
		}
		
		protected virtual Int32 getChecksum(String data)
		{
			// Weights digits at even positions (counting from 0) by 3 and the others by 1, then
			// takes the sum mod 10. For example, "12" gives 1*3 + 2 = 5.
			Int32 sum = 0;
			for(Int32 i=0; i < data.Length; i++)
			{
				Int32 c = Convert.ToInt32("" + data[i]);
				if(i % 2 == 0)
					sum += c * 3;
				else
					sum += c;
			}
			
			return sum % 10;
		}
		
		public override Int32 getSymbology()
		{
			return Barcode1DReader.INTERLEAVED25;
		}
	}
}
