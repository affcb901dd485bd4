/*
 * Decodes a UPC-A symbol on top of CodeEAN13Parser: start guard, six left digits, centre guard,
 * six right digits with a checksum, end guard, giving twelve digits in code. Left digits come from
 * a single table, so no parity letters are collected and no leading digit is added as in EAN-13.
 * The constructor swaps in its own candidate lists for getPattern, and parse reads the bars
 * forward, then reversed if the first read fails.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
    public class CodeUPCAParser : CodeEAN13Parser
    {
        /// <summary>
        /// Left and right digit tables; both hold the same patterns as setEANLeftA in digit order,
        /// so a row index is the digit.
        /// </summary>
        protected string[][] setUPCALeft = new string[][]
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

        protected string[][] setUPCARight = new string[][]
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
        /// Runs the EAN-13 constructor first for guards and module limit, then replaces both
        /// candidate lists with ten patterns each; the A-plus-B left list from the base is dropped,
        /// and a B-set pattern on the left fails the lookup in setUPCALeft.
        /// </summary>
        public CodeUPCAParser() :base()
        {        
            eanPatternLeft = new String[setUPCALeft.GetLength(0)];
            eanPatternRight = new String[setEANRight.GetLength(0)];

            int i = 0;
            for (int k = 0; k < setEANLeftA.GetLength(0); k++)
                eanPatternLeft[i++] = setUPCALeft[k][1];

            i = 0;
            for (int k = 0; k < setUPCARight.GetLength(0); k++)
                eanPatternRight[i++] = setUPCARight[k][1];
        }

        public override bool parse()
        {
            code = "";
            resetPointer();
            bool parsed = parseUPCA();

            if (!parsed)
            {
                reverseBarcode();
                code = "";
                parsed = parseUPCA();
            }
            return parsed;
        }

        /// <summary>
        /// Reads one symbol from the current position; a mismatched guard, unknown digit or wrong
        /// checksum logs a debug message and returns false.
        /// </summary>
        public bool parseUPCA()
        {
            string pattern = getPattern(3, true, START);        
            if (!pattern.Equals(START))
            {
                addDebug("Start pattern code UPCA not recognized: "+pattern);
                return false;
            }

            for (int i = 0; i < 6; i++)
            {
                pattern = getPattern(4, true, eanPatternLeft);
                int index = -1;
                index = this.getPatternIndex(setUPCALeft, 1, pattern);
                if (index == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }
                // Digits are appended in reading order, so the checksum test sees eleven digits
                // and a successful read leaves twelve.
                addToCode(setUPCALeft[index][0]);
            }

            pattern = getPattern(5, true, CENTER);
            if (!pattern.Equals(CENTER))
            {
                addDebug("Center guard pattern of code UPCA not recognized: " + pattern);
                return false;
            }

            for (int i = 0; i < 6; i++)
            {
                pattern = getPattern(4, true, eanPatternRight);
                int index = -1;
                index = this.getPatternIndex(setUPCARight, 1, pattern);
                if (index == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }

                string c = setUPCARight[index][0];
                
                // The last digit is compared to the checksum of the first eleven. A mismatch fails
                // the parse.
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

            // The end guard is checked after the checksum, so a correct check digit alone does not
            // make the read succeed.
            pattern = getPattern(3, true, STOP);
            if (!pattern.Equals(STOP))
            {            
                addDebug("End pattern code UPCA not recognized: "+pattern);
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
