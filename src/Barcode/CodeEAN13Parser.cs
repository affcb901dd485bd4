/*
 * Decodes an EAN-13 symbol from bar widths: a start guard, six left digits whose A/B width parity
 * carries the leading digit, a center guard, six right digits ending in the check digit, and an
 * end guard. parse tries forward and then on the reversed barcode, clearing code before each pass
 * because parse13 only appends. UPCEANCheck recomputes the check digit from the digits already
 * read.
 */
using System;

namespace SELTANIA.Vision.Barcode {
/**
* <p>Decodes EAN 13 barcodes.</p>
*/
public class CodeEAN13Parser : BarcodeParser {

	/// <summary>
	/// Guards are all single-module widths: three for the start and end, five for the center.
	/// </summary>
	protected string STOP = "111";
	protected string START = "111";
	protected string CENTER = "11111";

	protected string[][] setEANLeftA = {
		new string[] 
		{ "0"	,	
		"3211"	},
		new string[] 
		{ "1"	,	
		"2221"	},
		new string[] 
		{ "2"	,	
		"2122"	},
		new string[] 
		{ "3"	,	
		"1411"	},
		new string[] 
		{ "4"	,	
		"1132"	},
		new string[] 
		{ "5"	,	
		"1231"	},
		new string[] 
		{ "6"	,	
		"1114"	},
		new string[] 
		{ "7"	,	
		"1312"	},
		new string[] 
		{ "8"	,	
		"1213"	},
		new string[] 
		{ "9"	,	
		"3112"	},
	};
	/// <summary>
	/// Each B entry is the A entry reversed, for example digit 0 is "3211" in A and "1123" in B.
	/// The right-hand table uses the same widths as A.
	/// </summary>
	protected string[][] setEANLeftB = {
		new string[] 
		{ "0"	,	
		"1123"	},
		new string[] 
		{ "1"	,	
		"1222"	},
		new string[] 
		{ "2"	,	
		"2212"	},
		new string[] 
		{ "3"	,	
		"1141"	},
		new string[] 
		{ "4"	,	
		"2311"	},
		new string[] 
		{ "5"	,	
		"1321"	},
		new string[] 
		{ "6"	,	
		"4111"	},
		new string[] 
		{ "7"	,	
		"2131"	},
		new string[] 
		{ "8"	,	
		"3121"	},
		new string[] 
		{ "9"	,	
		"2113"	},
	};
	protected string[][] setEANRight = {
		new string[] 
		{ "0"	,	
		"3211"	},
		new string[] 
		{ "1"	,	
		"2221"	},
		new string[] 
		{ "2"	,	
		"2122"	},
		new string[] 
		{ "3"	,	
		"1411"	},
		new string[] 
		{ "4"	,	
		"1132"	},
		new string[] 
		{ "5"	,	
		"1231"	},
		new string[] 
		{ "6"	,	
		"1114"	},
		new string[] 
		{ "7"	,	
		"1312"	},
		new string[] 
		{ "8"	,	
		"1213"	},
		new string[] 
		{ "9"	,	
		"3112"	},
	};

	/// <summary>
	/// The index is the leading digit. Each string gives the parity of left digits two to six,
	/// since the first is always A, so "ABABB" means 1.
	/// </summary>
	protected string[] setEANCode = new string[] 
	{ "AAAAA", "ABABB", "ABBAB", "ABBBA", "BAABB", "BBAAB", "BBBAA", "BABAB", "BABBA", "BBABA" };

	protected string[] eanPatternLeft = null;
	protected string[] eanPatternRight = null;

	public CodeEAN13Parser () {
		startPatterns = new string[] { START };
		endPattern = STOP;
		maxModuleSize = 4;
		// Twenty candidates for getPattern: the ten A patterns, then the ten B patterns.
		eanPatternLeft = new string[setEANLeftA.GetLength(0) + setEANLeftB.GetLength(0)];
		eanPatternRight = new string[setEANRight.GetLength(0)];
		int j = 0;
		for (int i = 0; i < setEANLeftA.GetLength(0); i++) {
			eanPatternLeft[j++] = setEANLeftA[i][1];
		}
		for (int i = 0; i < setEANLeftB.GetLength(0); i++) {
			eanPatternLeft[j++] = setEANLeftB[i][1];
		}
		j = 0;
		for (int i = 0; i < setEANRight.GetLength(0); i++) {
			eanPatternRight[j++] = setEANRight[i][1];
		}
		// Each four-width digit pattern adds up to 7 modules, for example "3211".
		modulesProCharacter = 7;
	}

	public override bool parse() {
		
		code = "";
		resetPointer();

		bool result = parse13();
		if (!result) {
			reverseBarcode();
			code = "";
			result = parse13();
		}

		return result;
	}

	public bool parse13() {
		string set = "";

		string pattern = getPattern(3,true, new string[] { START });
		
		if (!pattern.Equals(START)) {
			addDebug( "Start pattern code EAN 13 not recognized: "+pattern);
			return false;
		}

		for (int i = 0; i < 6; i++) {
			pattern = getPattern(4,true,eanPatternLeft);
			int index = -1;

			// Only from the second digit on is B tried, so a first left digit in B parity fails
			// the parse.
			index = getPatternIndex(setEANLeftA,1,pattern);

			if (index == -1) {
				if (i > 0) index = getPatternIndex(setEANLeftB,1,pattern);
				if (index == -1) {
					addDebug( "Pattern not recognized: "+pattern);
					return false;
				}
				if (i > 0) set += "B";
			} else {
				if (i > 0) set += "A";
			}

			// The A table supplies the digit even for a B match, which works because both tables
			// list 0 to 9 in the same order.
			addToCode(setEANLeftA[index][0]);
		}

		int leadingDigit = getPatternIndex(setEANCode,set);

		if (leadingDigit == -1) {
			addDebug( "Parity not recognized: "+set);
			return false;
		}
		// Prepended, so code holds seven digits after the left half.
		code = leadingDigit + code;

		pattern = getPattern(5,true, new string[] { CENTER });
				
		if (!pattern.Equals(CENTER)) {
			addDebug( "Center guard pattern of code EAN 13 not recognized: "+pattern);
			return false;
		}

		for (int i = 0; i < 6; i++) {
			pattern = getPattern(4,true,eanPatternRight);
			int index = -1;

			index = getPatternIndex(setEANRight,1,pattern);

			if (index == -1) {
				addDebug( "Pattern not recognized: "+pattern);
				return false;
			}
			string c = setEANRight[index][0];
			// The check digit is compared with the computed one; a mismatch fails the parse.
			if (i == 5) {
				// code holds 12 digits here. For example, 400638133393 gives check digit 1, as
				// traced in UPCEANCheck.
				string s1 = UPCEANCheck(code);
				if (!c.Equals(s1)) {
					addDebug( "Checksum does not match: "+c+" <> "+ s1);
					return false;
				}
			}
			addToCode(c);
		}

		pattern = getPattern(3,true, new string[] { STOP });
		if (!pattern.Equals(STOP)) {
			addDebug( "End pattern code EAN 13 not recognized: "+pattern);
			return false;
		}
		
		return true;
	}

	protected string UPCEANCheck(string s) {
		// Walks from the rightmost digit, weighting alternate digits by 3 and 1, and returns the
		// digit that brings the total to a multiple of 10. s must hold only digits, or
		// Convert.ToInt32 throws FormatException.
		bool odd = true;
		int sum = 0;
		int tsum = 0;

		for (int i = s.Length-1; i >= 0 ; i--) {
			if (odd)
				sum += Convert.ToInt32(""+s[i]);
			else
				tsum += Convert.ToInt32(""+s[i]);

			odd = !odd;
		}

		// Example, 400638133393: the weight-3 digits 3,3,3,8,6,0 sum to 23 and the others
		// 9,3,1,3,0,4 sum to 20. 23*3 + 20 = 89, 89 % 10 = 9, and 10 - 9 = 1.
		tsum = sum * 3 + tsum;

		int ttsum = tsum % 10;
		if (ttsum != 0) ttsum = 10 - ttsum;
		return ""+ttsum;
	}

	public override int getSymbology() {
		return Barcode1DReader.EAN13;
	}

}
}
