/*
 * Decodes a UPC-E symbol and expands it to the long UPC-A form. The six digits between the start
 * and centre guards are each matched in an odd or an even table, and the resulting O/E string,
 * looked up in two parity tables, yields both the number system and the check digit. The six
 * digits are then expanded to ten according to the last digit, the check digit is verified with
 * the inherited UPCEANCheck, and code is replaced by the expanded number. parse retries on the
 * reversed bars as the EAN-13 parser does.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
    public class CodeUPCEParser : CodeEAN13Parser
    {
        /// <summary>
        /// O/E sequences for number system 0; the index of a match is the check digit, and the
        /// system prefix stays empty.
        /// </summary>
        protected string[] UPCESystem0 = new string[]{
                "EEEOOO",
                "EEOEOO",
                "EEOOEO",
                "EEOOOE",
                "EOEEOO",
                "EOOEEO",
                "EOOOEE",
                "EOEOEO",
                "EOEOOE",
                "EOOEOE",
            };

        /// <summary>
        /// Number system 1 sequences, the mirror of UPCESystem0 row for row with O and E swapped; a
        /// match here adds the prefix "1".
        /// </summary>
        protected string[] UPCESystem1 = new string[]{
                "OOOEEE",
                "OOEOEE",
                "OOEEOE",
                "OOEEEO",
                "OEOOEE",
                "OEEOOE",
                "OEEEOO",
                "OEOEOE",
                "OEOEEO",
                "OEEOEO"
            };

        /// <summary>
        /// Odd and even digit tables in digit order, with the same patterns as setEANLeftA and
        /// setEANLeftB, so setEANLeftA gives the digit for an index found in either.
        /// </summary>
        protected string[][] setUPCEOdd = new string[][]{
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

        protected string[][] setUPCEEven = new string[][]{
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
        /// Flat candidate list for getPattern: the ten odd patterns at indexes 0 to 9, then the ten
        /// even ones at 10 to 19.
        /// </summary>
        protected string[] patterns = new string[20];
        public CodeUPCEParser()
        {        
            int i = 0;
            for (int j = 0; j < setUPCEOdd.GetLength(0); j++)
                patterns[i++] = setUPCEOdd[j][1];

            for (int j = 0; j < setUPCEEven.GetLength(0); j++)
                patterns[i++] = setUPCEEven[j][1];
        }

        public override bool parse()
        {
            code = "";
            resetPointer();
            bool parsed = parseUPCE();

            if (!parsed)
            {
                reverseBarcode();
                code = "";
                parsed = parseUPCE();
            }
            return parsed;
        }

        /// <summary>
        /// Reads one symbol; failures log a debug message and return false. On success code holds
        /// the expanded number, not the six digits read.
        /// </summary>
        public bool parseUPCE()
        {
            string pattern = getPattern(3, true, START);        
            string parity = "";
            if (!pattern.Equals(START))
            {
                addDebug("Start pattern code UPCE not recognized: "+pattern);
                return false;
            }

            // Each digit adds O or E to parity, so after six digits it is six letters long,
            // matching the rows of the system tables.
            for (int i = 0; i < 6; i++)
            {
                pattern = getPattern(4, true, patterns);
                int index = -1;
                index = this.getPatternIndex(setUPCEOdd, 1, pattern);
                if (index == -1)
                {
                    index = this.getPatternIndex(setUPCEEven, 1, pattern);
                    if (index == -1)
                    {
                        addDebug("Pattern not recognized: " + pattern);
                        return false;
                    }
                    parity = parity + "E";
                }
                else
                    parity = parity + "O";

                addToCode(setEANLeftA[index][0]);
            }

            // The position found in either parity table becomes the check digit. A match in the
            // system 1 table puts the number system digit 1 in front.
            int p = getPatternIndex(UPCESystem0, parity);
            string system = p == -1 ? "1" : "";
            if (p == -1)
                p = getPatternIndex(UPCESystem1, parity);

            if (p == -1)
            {
                addDebug("Parity not recognized: "+parity);
                return false;
            }

            pattern = getPattern(5, true, CENTER);
            if (!pattern.Equals(CENTER))
            {            
                addDebug("Stop guard pattern of code UPCE not recognized: "+pattern);
                return false;
            }
            // Expansion by the last decoded digit d6, with d1 to d5 before it: for 0, 1 or 2 the
            // result is d1 d2 d6 0000 d3 d4 d5; for 3 or 4 five zeros follow the first three or
            // four digits; otherwise d1 to d5, 0000, d6. Each branch gives ten digits, e.g.
            // "123450" becomes "1200000345" and "123455" becomes "1234500005".
            string tmpCode = code;
            if ((tmpCode[5] == '0') || (tmpCode[5] == '1') || (tmpCode[5] == '2'))
                tmpCode = "" + tmpCode[0] + tmpCode[1] + tmpCode[5] + "0000" + tmpCode[2] + tmpCode[3] + tmpCode[4];
            else if (tmpCode[5] == '3')
                tmpCode = "" + tmpCode[0] + tmpCode[1] + tmpCode[2] + "00000" + tmpCode[3] + tmpCode[4];
            else if (tmpCode[5] == '4')
                tmpCode = "" + tmpCode[0] + tmpCode[1] + tmpCode[2] + tmpCode[3] + "00000" + tmpCode[4];
            else 
                tmpCode = "" + tmpCode[0] + tmpCode[1] + tmpCode[2] + tmpCode[3] + tmpCode[4] + "0000" + tmpCode[5];


            String c = "" + p;
            // A leading zero adds nothing to the weighted sum, so an empty system prefix for
            // number system 0 gives the same check digit a "0" prefix would.
            String checksum_ = UPCEANCheck(system + tmpCode);
            
            if (!checksum_.Equals(c))
            {
                addDebug("Checksum does not match: " + checksum_ + " <> " + c);
                return false;
            }
            
            // code becomes prefix, ten expanded digits and check digit: twelve digits for system
            // 1, eleven for system 0.
            code = system + tmpCode + c;
            return true;
        }

        public override int getSymbology()
        {
            return Barcode1DReader.UPCE;
        }
    }
}
