/*
 * Decodes a Code 128 symbol from a sequence of bar and space widths. It reads six-width patterns,
 * turns each into a value from 0 to 102 through set128, and turns that value into text through the
 * table of the active character set (A, B or C). parse makes a forward pass and, if that fails,
 * reverses the barcode and tries again. parse128 wraps parse128Int: when a pass fails only on the
 * checksum, it marks suspect bars in barToFix1 and barToFix2 and decodes again, first one bar at a
 * time, then pairs. parse128Int clears code and the pointer on every call, so each retry decodes
 * from the start.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
/**
* <p>Decodes Code 128 barcodes.</p>
*/
public  class Code128Parser : BarcodeParser {

	/// <summary>
	/// Set labels that parse128Int stores in set, lastSet and nextSet and compares with Equals to
	/// pick set128A, set128B or set128C for each decoded value.
	/// </summary>
	private string SETA = "A";
	private string SETB = "B";
	private string SETC = "C";
	/// <summary>
	/// The stop pattern has seven widths (2+3+3+1+1+1+2 = 13 modules), so it is read with
	/// getPattern(7, ...). The start patterns have six widths that add up to 11 modules, like data
	/// symbols.
	/// </summary>
	private string STOP = "2331112";	
	private string STARTA = "211412";
	private string STARTB = "211214";
	private string STARTC = "211232";

	/// <summary>
	/// Set only when the check symbol disagrees with the computed sum, so parse128 can tell
	/// checksum failures, which are worth bar fixing, from unreadable patterns.
	/// </summary>
	private bool isChecksumError = false;


	/// <summary>
	/// The array index is the symbol value. Each entry lists six bar and space widths in modules
	/// that add up to 11, for example "212222" is 2+1+2+2+2+2. The start codes carry values 103 to
	/// 105 (CODEA to CODEC in parse128Int) and are matched only against STARTA, STARTB and STARTC,
	/// never against this table.
	/// </summary>
	protected string[] set128 = {
    "212222",	// 0
    "222122",	// 1
    "222221",	// 2
    "121223",	// 3
    "121322",	// 4
    "131222",	// 5
    "122213",	// 6
    "122312",	// 7
    "132212",	// 8
    "221213",	// 9
    "221312",	// 10
    "231212",	// 11
    "112232",	// 12
    "122132",	// 13
    "122231",	// 14
    "113222",	// 15
    "123122",	// 16
    "123221",	// 17
    "223211",	// 18
    "221132",	// 19
    "221231",	// 20
    "213212",	// 21
    "223112",	// 22
    "312131",	// 23
    "311222",	// 24
    "321122",	// 25
    "321221",	// 26
    "312212",	// 27
    "322112",	// 28
    "322211",	// 29
    "212123",	// 30
    "212321",	// 31
    "232121",	// 32
    "111323",	// 33
    "131123",	// 34
    "131321",	// 35
    "112313",	// 36
    "132113",	// 37
    "132311",	// 38
    "211313",	// 39
    "231113",	// 40
    "231311",	// 41
    "112133",	// 42
    "112331",	// 43
    "132131",	// 44
    "113123",	// 45
    "113321",	// 46
    "133121",	// 47
    "313121",	// 48
    "211331",	// 49
    "231131",	// 50
    "213113",	// 51
    "213311",	// 52
    "213131",	// 53
    "311123",	// 54
    "311321",	// 55
    "331121",	// 56
    "312113",	// 57
    "312311",	// 58
    "332111",	// 59
    "314111",	// 60
    "221411",	// 61
    "431111",	// 62
    "111224",	// 63
    "111422",	// 64
    "121124",	// 65
    "121421",	// 66
    "141122",	// 67
    "141221",	// 68
    "112214",	// 69
    "112412",	// 70
    "122114",	// 71
    "122411",	// 72
    "142112",	// 73
    "142211",	// 74
    "241211",	// 75
    "221114",	// 76
    "413111",	// 77
    "241112",	// 78
    "134111",	// 79
    "111242",	// 80
    "121142",	// 81
    "121241",	// 82
    "114212",	// 83
    "124112",	// 84
    "124211",	// 85
    "411212",	// 86
    "421112",	// 87
    "421211",	// 88
    "212141",	// 89
    "214121",	// 90
    "412121",	// 91
    "111143",	// 92
    "111341",	// 93
    "131141",	// 94
    "114113",	// 95
    "114311",	// 96
    "411113",	// 97
    "411311",	// 98
    "113141",	// 99
    "114131",	// 100
    "311141",	// 101
    "411131"	// 102
  };

	/// <summary>
	/// Text for each value in set A. Values 64 to 95 give the control characters 0 to 31. From 96
	/// on the entries are "_n" strings: those that parse128Int does not take as set changes are
	/// passed to addToCode as they stand.
	/// </summary>
	protected string[] set128A = {
    " ",	// 0
    "!",	// 1
    "\"",	// 2
    "#",	// 3
    "$",	// 4
    "%",	// 5
    "&",	// 6
    "'",	// 7
    "(",	// 8
    ")",	// 9
    "*",	// 10
    "+",	// 11
    ",",	// 12
    "-",	// 13
    ".",	// 14
    "/",	// 15
    "0",	// 16
    "1",	// 17
    "2",	// 18
    "3",	// 19
    "4",	// 20
    "5",	// 21
    "6",	// 22
    "7",	// 23
    "8",	// 24
    "9",	// 25
    ":",	// 26
    ";",	// 27
    "<",	// 28
    "=",	// 29
    ">",	// 30
    "?",	// 31
    "@",	// 32
    "A",	// 33
    "B",	// 34
    "C",	// 35
    "D",	// 36
    "E",	// 37
    "F",	// 38
    "G",	// 39
    "H",	// 40
    "I",	// 41
    "J",	// 42
    "K",	// 43
    "L",	// 44
    "M",	// 45
    "N",	// 46
    "O",	// 47
    "P",	// 48
    "Q",	// 49
    "R",	// 50
    "S",	// 51
    "T",	// 52
    "U",	// 53
    "V",	// 54
    "W",	// 55
    "X",	// 56
    "Y",	// 57
    "Z",	// 58
    "[",	// 59
    "\\",	// 60
    "]",	// 61
    "^",	// 62
    "_",	// 63
    ""+(char)0,	// 64
    ""+(char)1,	// 65
    ""+(char)2,	// 66
    ""+(char)3,	// 67
    ""+(char)4,	// 68
    ""+(char)5,	// 69
    ""+(char)6,	// 70
    ""+(char)7,	// 71
    ""+(char)8,	// 72
    ""+(char)9,	// 73
    ""+(char)10,	// 74
    ""+(char)11,	// 75
    ""+(char)12,	// 76
    ""+(char)13,	// 77
    ""+(char)14,	// 78
    ""+(char)15,	// 79
    ""+(char)16,	// 80
    ""+(char)17,	// 81
    ""+(char)18,	// 82
    ""+(char)19,	// 83
    ""+(char)20,	// 84
    ""+(char)21,	// 85
    ""+(char)22,	// 86
    ""+(char)23,	// 87
    ""+(char)24,	// 88
    ""+(char)25,	// 89
    ""+(char)26,	// 90
    ""+(char)27,	// 91
    ""+(char)28,	// 92
    ""+(char)29,	// 93
    ""+(char)30,	// 94
    ""+(char)31,	// 95
    "_96",	// 96
    "_97",	// 97
    "_98",	// 98
    "_99",	// 99
    "_100",	// 100
    "_101",	// 101
    "_102",	// 102
  };

	/// <summary>
	/// Same as set A for values 0 to 63. Values 64 to 94 give the backquote, lowercase letters and
	/// { | } ~, and values from 95 on hold "_n" strings.
	/// </summary>
	protected string[] set128B = {
    " ",	// 0
    "!",	// 1
    "\"",	// 2
    "#",	// 3
    "$",	// 4
    "%",	// 5
    "&",	// 6
    "'",	// 7
    "(",	// 8
    ")",	// 9
    "*",	// 10
    "+",	// 11
    ",",	// 12
    "-",	// 13
    ".",	// 14
    "/",	// 15
    "0",	// 16
    "1",	// 17
    "2",	// 18
    "3",	// 19
    "4",	// 20
    "5",	// 21
    "6",	// 22
    "7",	// 23
    "8",	// 24
    "9",	// 25
    ":",	// 26
    ";",	// 27
    "<",	// 28
    "=",	// 29
    ">",	// 30
    "?",	// 31
    "@",	// 32
    "A",	// 33
    "B",	// 34
    "C",	// 35
    "D",	// 36
    "E",	// 37
    "F",	// 38
    "G",	// 39
    "H",	// 40
    "I",	// 41
    "J",	// 42
    "K",	// 43
    "L",	// 44
    "M",	// 45
    "N",	// 46
    "O",	// 47
    "P",	// 48
    "Q",	// 49
    "R",	// 50
    "S",	// 51
    "T",	// 52
    "U",	// 53
    "V",	// 54
    "W",	// 55
    "X",	// 56
    "Y",	// 57
    "Z",	// 58
    "[",	// 59
    "\\",	// 60
    "]",	// 61
    "^",	// 62
    "_",	// 63
    "`",	// 64
    "a",	// 65
    "b",	// 66
    "c",	// 67
    "d",	// 68
    "e",	// 69
    "f",	// 70
    "g",	// 71
    "h",	// 72
    "i",	// 73
    "j",	// 74
    "k",	// 75
    "l",	// 76
    "m",	// 77
    "n",	// 78
    "o",	// 79
    "p",	// 80
    "q",	// 81
    "r",	// 82
    "s",	// 83
    "t",	// 84
    "u",	// 85
    "v",	// 86
    "w",	// 87
    "x",	// 88
    "y",	// 89
    "z",	// 90
    "{",	// 91
    "|",	// 92
    "}",	// 93
    "~",	// 94
    "_95",	// 95
    "_96",	// 96
    "_97",	// 97
    "_98",	// 98
    "_99",	// 99
    "_100",	// 100
    "_101",	// 101
    "_102",	// 102
  };

	/// <summary>
	/// Value n gives n as two digits, so value 7 appends "07" and leading zeros are kept. The 100
	/// digit pairs are followed by three "_n" entries, so every table has 103 entries and can be
	/// indexed by any value from set128.
	/// </summary>
	protected string[] set128C = {
		"00", "01", "02", "03", "04",
		"05", "06", "07", "08", "09",
		"10", "11", "12", "13", "14",
		"15", "16", "17", "18", "19",
		"20", "21", "22", "23", "24",
		"25", "26", "27", "28", "29",
		"30", "31", "32", "33", "34",
		"35", "36", "37", "38", "39",
		"40", "41", "42", "43", "44",
		"45", "46", "47", "48", "49",
		"50", "51", "52", "53", "54",
		"55", "56", "57", "58", "59",
		"60", "61", "62", "63", "64",
		"65", "66", "67", "68", "69",
		"70", "71", "72", "73", "74",
		"75", "76", "77", "78", "79",
		"80", "81", "82", "83", "84",
		"85", "86", "87", "88", "89",
		"90", "91", "92", "93", "94",
		"95", "96", "97", "98", "99",
		"_100", "_101", "_102",
	};

	public Code128Parser() {
		startPatterns = new string[] { STARTA, STARTB, STARTC };
		endPattern = STOP;
		maxModuleSize = 4;
		// Matches the 11-module width of every six-width data pattern.
		modulesProCharacter = 11;
	}


	public override bool parse() {
		
		code = "";
		resetPointer();

		// On any failure, including one left after bar fixing, the widths are reversed so that a
		// symbol read right to left can still decode.
		bool result = parse128();
		if (!result) {
			reverseBarcode();
			// The forward pass may have narrowed startPatterns to one start code.
			startPatterns = new string[] { STARTA, STARTB, STARTC };
			result = parse128();
		}
		return result;
	}


	public bool parse128() {
		// Cleared first, so only the pass below decides whether bar fixing runs.
		isChecksumError = false;
		bool result = parse128Int();
		// Retries run only for a checksum mismatch. An unreadable start or data pattern returns
		// false at once.
		if (!result && isChecksumError) {
			// Fix for error detection smaller distances
			double[] orgDistancesArray = new double[distancesArray.Length];
			double[] distancesArrayCopy = new double[distancesArray.Length];
			double[] distancesArrayCopy2 = new double[distancesArray.Length];
			Array.Copy(distancesArray, orgDistancesArray, distancesArray.Length);
			Array.Copy(distancesArray, distancesArrayCopy, distancesArray.Length);
			Array.Copy(distancesArray, distancesArrayCopy2, distancesArray.Length);
			// Up to 15 single-bar attempts. Each one takes the position from getSmallestErrorBar,
			// stores it in barToFix1 and decodes again, stopping on success or when -1 is
			// returned.
			for (int iFix = 0; iFix < 15; iFix++) {
				int pos = getSmallestErrorBar ();
				if (pos == -1) {
					break;
				}
				addDebug( "Fixing bar "+pos);
				barToFix1 = pos;
				isChecksumError = false;
				result = parse128Int();
				if (result) {
					break;
				}
			}

			// when it still does not work, try to fix 2 bars
			if(!result){
				// Pairs: the outer loop picks fix1 and zeroes it in orgDistancesArray. The inner
				// loop starts at j = i, so outer pass i tries at most 15 - i second bars. That
				// gives at most 15+14+...+1 = 120 decodes.
				for(int i = 0; i < 15; i ++){
					int fix1 = getSmallestErrorBar(orgDistancesArray);
					if(fix1 == -1){
						break;
					}
					// Restores the working copy, so second-bar zeros left by the previous fix1 do
					// not carry over to this one.
					Array.Copy(distancesArrayCopy2, distancesArrayCopy, distancesArrayCopy2.Length);
					// next time take next smallest position
					orgDistancesArray[fix1] = 0;
					distancesArrayCopy[fix1] = 0;

					for(int j = i; j <15; j ++){
						// check bar distances and find position with smallest error.
						int fix2 = getSmallestErrorBar(distancesArrayCopy);
						if(fix2 == - 1){
							break;
						}else{
							addDebug( "Fixing bar "+fix1+" and  "+ fix2);
							barToFix1 = fix1;
							barToFix2 = fix2;
							isChecksumError = false;
							distancesArrayCopy[fix2] = 0;
							// parse128Int reads distancesArray, so the copy with its current zeros
							// is put in place before each decode.
							Array.Copy(distancesArrayCopy, distancesArray, distancesArray.Length);
							result = parse128Int();
							if (result) {
								// Returns on the first pair that decodes, leaving barToFix1 and
								// barToFix2 set to that pair.
								return true;
							}
						}

					}


				}
			}

		}
		return result;
	}

	public bool parse128Int() {

		code = "";
		resetPointer();

		// Symbol values: 103 to 105 are the start codes and seed the checksum. The others are
		// compared with the decoded value inside a set branch. SHIFTA and SHIFTC are both 98 and
		// SHIFTB and TOB are both 100, so only the value and the current set decide the action.
		int CODEA = 103;
		int CODEB = 104;
		int CODEC = 105;
		int SHIFTA = 98;
		int SHIFTB = 100;
		int SHIFTC = 98;
		int TOA = 101;
		int TOB = 100;
		int TOC = 99;

		// set is the lasting character set. nextSet holds a set that applies to the next symbol
		// only.
		string set = "";
		string nextSet = null;

		// The checksum starts at the start code's value and then adds each following symbol's
		// value times its position, 1, 2, 3 and so on.
		int checkSum = 0;
		int multiplyer = 1;

		string pattern = getPattern(6,true,new string[] { STARTA, STARTB, STARTC });
		
		if (pattern.Length == 0) {
			// If no start pattern is read, the pointer is reset and startPatterns is narrowed to
			// one start code at a time: A, then B, then C. The field stays narrowed after this
			// call returns.
			resetPointer();startPatterns = new string[] { STARTA };
			pattern = getPattern(6,true,new string[] { STARTA, STARTB, STARTC });
		}
		if (pattern.Length == 0) {
			resetPointer();startPatterns = new string[] { STARTB };
			pattern = getPattern(6,true,new string[] { STARTA, STARTB, STARTC });
		}
		if (pattern.Length == 0) {
			resetPointer();startPatterns = new string[] { STARTC };
			pattern = getPattern(6,true,new string[] { STARTA, STARTB, STARTC });
		}

		
		// The start code chooses the initial set and the checksum seed, for example Start B gives
		// set B and 104.
		if (pattern.Equals(STARTA)) {
			set = SETA;
			checkSum = CODEA;
		} else if (pattern.Equals(STARTB)) {
			set = SETB;
			checkSum = CODEB;
		} else if (pattern.Equals(STARTC)) {
			checkSum = CODEC;
			set = SETC;
		} else {
			addDebug( "Start pattern code 128 not recognized: "+pattern);
			return false;
		}
		
		// Stops when 13 widths remain: the six-width check symbol plus the seven-width stop
		// pattern read after the loop.
		while (pointer < barcode.GetLength(0)-13) { // -13 = end pattern not needed

			pattern = getPattern(6,true,set128);
			int index = -1;
			// A shift lasts for one symbol. For example, value 98 in set A sets nextSet to B, the
			// next symbol is looked up in set128B, and then lastSet falls back to set.
			String lastSet = set;

			if (nextSet != null) {
				lastSet = nextSet;
				nextSet = null;
			}

			index = getPatternIndex(set128,pattern);

			if (index == -1) {
				addDebug( "Pattern not recognized: "+pattern);
				return false;
			}
			// Added before the value is interpreted, so shift and set-change symbols count toward
			// the checksum like data.
			checkSum += index * multiplyer;

			// The branch is chosen by lastSet, but set changes write set. A shifted symbol is
			// therefore decoded in the shifted set, while a set change made from it lasts.
			if (lastSet.Equals(SETA)) {
				if (index == SHIFTA) { nextSet = SETB; }
				else if (index == SHIFTB) { set = SETB; }
				else if (index == TOC) { set = SETC; }
				else { addToCode(set128A[index]); }
			} else if (lastSet.Equals(SETB)) {
				if (index == SHIFTC) { nextSet = SETA; }
				else if (index == TOA) { set = SETA; }
				else if (index == TOC) { set = SETC; }
				else { addToCode(set128B[index]); }
			} else if (lastSet.Equals(SETC)) {
				// In set C, values 0 to 99 are digit pairs. Only 100 and 101 change the set.
				if (index == TOA) { set = SETA; }
				else if (index == TOB) { set = SETB; }
				else { addToCode(set128C[index]); }
			}


			// Increments for every symbol, including shifts and set changes, so weights follow
			// position and not text.
			multiplyer++;
		}
		
		// An unreadable check symbol gives -1, which never equals the remainder below, so it
		// counts as a checksum error and starts bar fixing.
		pattern = getPattern(6,true,set128);
		int myCheckSum = getPatternIndex(set128,pattern);
		// Example: Start B (104), then "A" (33) at weight 1 and "B" (34) at weight 2, gives 104 +
		// 33 + 68 = 205, and 205 % 103 = 102, so the check symbol must have value 102.
		int expectedTest = checkSum % 103;
		if (myCheckSum != expectedTest) {	
			addDebug("Checksum does not match: "+myCheckSum+" <> "+ expectedTest);
			isChecksumError = true;
			return false;
		}
		
		// The stop pattern is read only after the checksum passes, so a stop failure never starts
		// bar fixing.
		pattern = getPattern(7,true,new string[] { STOP });
		if (!pattern.Equals(STOP)) {
			addDebug( "Stop pattern code 128 not recognized: "+pattern);
			return false;
			
		}
		
		return true;
	}


	protected override void addToCode(String s) {
      // "_102" can come from any of the three tables and is sent to the int overload as 202. Every
      // other string, including other "_n" entries, goes to the base unchanged.
      if (s.Equals("_102")) {
        addToCode(202);
      } else {
        base.addToCode(s);
      }
    }

	public override int getSymbology() {
		return Barcode1DReader.CODE128;
	}

}
}
