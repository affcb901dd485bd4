/*
 * Decodes an EAN-8 symbol using the EAN-13 tables, guards and UPCEANCheck: a start guard, four
 * left digits read only in set A, a center guard, four right digits with the last one checked, and
 * a stop guard. parse tries forward, then reversed, clearing code before each pass.
 */
using System;
namespace SELTANIA.Vision.Barcode
{
	/**
	* <p>Decodes EAN 8 barcodes.</p>
	*/
	public  class CodeEAN8Parser : CodeEAN13Parser
	{
		public CodeEAN8Parser () : base() {
			string[] s = new string[setEANLeftA.GetLength(0)];
			int j = 0;
			for (int i = 0; i < setEANLeftA.GetLength(0); i++) {
				s[j++] = setEANLeftA[i][1];
			}
		}


		public override bool parse() {
			
			code = "";
			resetPointer();
			
			bool result = parse8();
			if (!result) {
				reverseBarcode();
				code = "";
				result = parse8();
			}
			
			return result;
		}
		
		public bool parse8() {
			// parse8 appends to code without clearing it, so parse clears it first.
			string pattern = getPattern(3,true, new string[] { START });
			
			if (!pattern.Equals(START)) {
				addDebug( "Start pattern code EAN 8 not recognized: "+pattern);
				return false;
			}
			
			for (int i = 0; i < 4; i++) {
				pattern = getPattern(4,true,eanPatternLeft);
				int index = -1;
				// Only set A is accepted. A B-parity pattern may still be read because
				// eanPatternLeft lists it, but it fails here.
				index = getPatternIndex(setEANLeftA,1,pattern);

				if (index == -1) {
					addDebug( "Pattern not recognized: "+pattern);
					return false;
				}
				
				addToCode(setEANLeftA[index][0]);
			}
			
			pattern = getPattern(5,true, new string[] { CENTER });
			
			if (!pattern.Equals(CENTER)) {
				addDebug( "Center guard pattern of code EAN 8 not recognized: "+pattern);
				return false;
			}
			
			for (int i = 0; i < 4; i++) {
				pattern = getPattern(4,true,eanPatternRight);
				int index = -1;
				index = getPatternIndex(setEANRight,1,pattern);
				
				if (index == -1) {
					addDebug( "Pattern not recognized: "+pattern);
					return false;
				}
				string c = setEANRight[index][0];
				// code holds seven digits here. For example, 9638507 gives check digit 4 (weights
				// 3: 7,5,3,9 = 24; weights 1: 0,8,6 = 14; 72 + 14 = 86; 10 - 6 = 4).
				if (i == 3) {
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
				addDebug( "End pattern code EAN 8 not recognized: "+pattern);
				return false;
			}
			
			return true;
		}

		public override int getSymbology() {
			return Barcode1DReader.EAN8;
		}
	}
}
