/*
 * Decodes an EAN-13 symbol from the bar data held by the BarcodeParser base: start guard, six left
 * digits, centre guard, six right digits with a checksum test, then end guard. Each digit is read
 * with getPattern and looked up by its pattern string in the digit tables, and decoded digits are
 * appended to the shared code field through addToCode. The A/B mix of left digits two to six picks
 * a leading digit, which is put in front of code once the left half is read. parse tries the bars
 * as given, then reversed, and the EAN-8, UPC-A and UPC-E parsers below reuse these tables, guards
 * and UPCEANCheck.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
    public class CodeEAN13Parser : BarcodeParser
    {
        /// <summary>
        /// Guard strings of single-width elements: three for the start and end guards, five for the
        /// centre guard; parse13 reads exactly that many elements with getPattern and requires an
        /// exact string match.
        /// </summary>
        protected string STOP = "111";
        protected string START = "111";
        protected string CENTER = "11111";

        /// <summary>
        /// Left-half A set: each row pairs a digit with four element widths that add up to 7, the
        /// modulesProCharacter value set in the constructor. Rows are in digit order, so a row
        /// index equals its digit.
        /// </summary>
        protected string[][] setEANLeftA = new string[][]
                                              {
                                                  new string[]{"0","3211"},
                                                  new string[]{"1","2221"},
                                                  new string[]{"2","2122"},
                                                  new string[]{"3","1411"},
                                                  new string[]{"4","1132"},
                                                  new string[]{"5","1231"},
                                                  new string[]{"6","1114"},
                                                  new string[]{"7","1312"},
                                                  new string[]{"8","1213"},
                                                  new string[]{"9","3112"}
                                              };


        /// <summary>
        /// Left-half B set, in the same digit order as setEANLeftA; parse13 relies on that order
        /// when it takes the digit from setEANLeftA with an index found here.
        /// </summary>
        protected string[][] setEANLeftB = new string[][]
                                              {
                                                  new string[]{"0","1123"},
                                                  new string[]{"1","1222"},
                                                  new string[]{"2","2212"},
                                                  new string[]{"3","1141"},
                                                  new string[]{"4","2311"},
                                                  new string[]{"5","1321"},
                                                  new string[]{"6","4111"},
                                                  new string[]{"7","2131"},
                                                  new string[]{"8","3121"},
                                                  new string[]{"9","2113"}
                                              };

        /// <summary>
        /// Right-half table; its pattern strings are the same as setEANLeftA's, row for row.
        /// </summary>
        protected string[][] setEANRight = new string[][]
                                              {
                                                  new string[]{"0","3211"},
                                                  new string[]{"1","2221"},
                                                  new string[]{"2","2122"},
                                                  new string[]{"3","1411"},
                                                  new string[]{"4","1132"},
                                                  new string[]{"5","1231"},
                                                  new string[]{"6","1114"},
                                                  new string[]{"7","1312"},
                                                  new string[]{"8","1213"},
                                                  new string[]{"9","3112"}
                                              };

        /// <summary>
        /// A/B sequences of left digits two to six; the position of the matching string becomes the
        /// leading digit, e.g. "ABABB" at index 1 gives a leading 1.
        /// </summary>
        protected string[] setEANCode = new string[]{
                                                        "AAAAA",
                                                        "ABABB",
                                                        "ABBAB",
                                                        "ABBBA",
                                                        "BAABB",
                                                        "BBAAB",
                                                        "BBBAA",
                                                        "BABAB",
                                                        "BABBA",
                                                        "BBABA"
                                                    };

        /// <summary>
        /// Candidate lists passed to getPattern, filled from the tables' pattern column in the
        /// constructor and replaced by the EAN-8 and UPC-A constructors.
        /// </summary>
        protected string[] eanPatternLeft = null;
        protected string[] eanPatternRight = null;

        /// <summary>
        /// Sets the base parser's guard patterns and module limit, then flattens the pattern
        /// column: eanPatternLeft gets the ten A patterns followed by the ten B patterns, since
        /// either set may appear on the left, and eanPatternRight gets the ten right patterns.
        /// </summary>
        public CodeEAN13Parser()
	    {
            startPatterns = new string[]{START};
            endPattern = STOP;
            maxModuleSize = 4;
            int i;
            int j;

            eanPatternLeft = new string[setEANLeftA.GetLength(0)+setEANLeftB.GetLength(0)];
            eanPatternRight = new string[setEANRight.GetLength(0)];

            i = 0;
            for(j=0;j<setEANLeftA.GetLength(0);j++)
                eanPatternLeft[i++] =setEANLeftA[j][1];

            for(int k=0;k<setEANLeftB.GetLength(0);k++)
                eanPatternLeft[i++] =setEANLeftB[k][1];

            i = 0;
            for(int k=0;k<setEANRight.GetLength(0);k++) 
                eanPatternRight[i++] =setEANRight[k][1];           

            this.modulesProCharacter = 7;
	    }

        /// <summary>
        /// On a failed forward read the bars are reversed and read again; code is cleared first so
        /// digits from the failed attempt are not kept.
        /// </summary>
        public override bool parse()
        {
            code = "";
            resetPointer();
            bool parsed = parse13();

            if (!parsed)
            {
                reverseBarcode();
                code = "";
                parsed = parse13();
            }
            
            return parsed; 
        }

        /// <summary>
        /// Reads one symbol from the current position; any mismatched guard, unknown pattern,
        /// parity or checksum logs a debug message and returns false with code partly filled.
        /// </summary>
        public bool parse13()
        {
            // Gets a letter only for left digits two to six, so it ends up five letters long to
            // match the rows of setEANCode.
            string paritySide = "";
            String pattern = getPattern(3, true, START);        
            if (!pattern.Equals(START))
            {
                addDebug("Start pattern code EAN 13 not recognized: "+pattern);
                return false;
            }

            for (int i = 0; i < 6; i++)
            {
                pattern = getPattern(4, true, eanPatternLeft);
                
                int index = -1;
                index = this.getPatternIndex(setEANLeftA, 1, pattern);
                if (index == -1)
                {
                    // The first left digit is accepted only from the A set; a B pattern there
                    // fails the read.
                    if (i > 0)
                        index = this.getPatternIndex(setEANLeftB, 1, pattern);
                    
                    if (index == -1)
                    {
                        addDebug("Pattern not recognized: " + pattern);
                        return false;
                    }

                    if (i > 0)
                        paritySide = paritySide + "B";
                }
                else if (i > 0)
                    paritySide = paritySide + "A";

                // Both left tables list digits in the same order, so the A table yields the right
                // digit whichever set matched.
                addToCode(setEANLeftA[index][0]);
            }

            int CodeIndex = getPatternIndex(setEANCode, paritySide);
            if (CodeIndex == -1)
            {
                addDebug("Parity not recognized: " + paritySide);
                return false;
            }
            // code held the six left digits; with the parity digit in front it has seven before
            // the right half is read, and twelve when the checksum is tested.
            code = "" + CodeIndex + code;
            
            pattern = getPattern(5, true, CENTER);
            if (!pattern.Equals(CENTER))
            {
                addDebug("Center guard pattern of code EAN 13 not recognized: " + pattern);
                return false;
            }

            for (int i = 0; i < 6; i++)
            {
                pattern = getPattern(4, true, eanPatternRight);
                int index = -1;
                index = this.getPatternIndex(setEANRight, 1, pattern);
                if (index == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }

                string c = setEANRight[index][0];
                // The check digit is compared to a checksum over the twelve digits read so far. A
                // mismatch fails the parse.
                if (i == 5)
                {
                    string checksum_ = UPCEANCheck(code);
                    if (!c.Equals(checksum_))
                    {
                        addDebug("Checksum does not match: " + c + " <> " + checksum_);
                        return false;
                    }

                }
                addToCode(c);
            }

            pattern = getPattern(3, true, STOP);
            if (!pattern.Equals(STOP))
            {            
                addDebug("End pattern code EAN 13 not recognized: "+pattern);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks backwards from the last digit, weighting digits at odd positions from the right by
        /// 3 and the rest by 1, and returns what brings the sum up to a multiple of 10. For "123":
        /// c1 = 3 + 1 = 4, c2 = 2, 4*3 + 2 = 14, 14 % 10 = 4, so it returns "6"; a sum already
        /// divisible by 10 gives "0". A non-digit character makes Convert.ToInt32 throw.
        /// </summary>
        protected string UPCEANCheck(string s)
        {
            bool previousIsEven = true;
            int c1 = 0;
            int c2 = 0;
            int checksum;

            for (int i = s.Length - 1; i >= 0; i--)
            {
                if (previousIsEven)
                    c1 += Convert.ToInt32("" + s[i]);
                else
                    c2 += Convert.ToInt32("" + s[i]);

                previousIsEven = !previousIsEven;
            }

            c2 = c1 * 3 + c2;
            checksum = c2 % 10;
            if (checksum != 0)
                checksum = 10 - checksum;

            return "" + checksum;

        }

        public override int getSymbology()
        {
            return Barcode1DReader.EAN13;
        }
    }
}
