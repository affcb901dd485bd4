/*
 * Decodes an EAN-8 symbol with the tables, guards and checksum inherited from CodeEAN13Parser:
 * start guard, four left digits, centre guard, four right digits, end guard. There is no
 * parity-derived leading digit, so every left digit must come from the A set and code ends up as
 * the eight digits in reading order. parse reads forward and, on failure, again after reversing
 * the bars.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
    public class CodeEAN8Parser : CodeEAN13Parser
    {
        public CodeEAN8Parser() : base()
        {
            // Replaces the right candidate list with the A-set patterns; these equal the
            // right-hand patterns, so lookups in setEANRight still match.
            eanPatternRight = new String[setEANLeftA.GetLength(0)];

            int i = 0;
            for (int k = 0; k < setEANLeftA.GetLength(0); k++)
                eanPatternRight[i++] = setEANLeftA[k][1];
        }

        public override bool parse()
        {
            code = "";
            resetPointer();
            bool parsed = parse8();

            if (!parsed)
            {
                reverseBarcode();
                code = "";
                parsed = parse8();
            }

            return parsed;
        }

        /// <summary>
        /// Reads one symbol from the current position; failure at any step logs a debug message and
        /// returns false with code partly filled.
        /// </summary>
        public bool parse8()
        {
            string pattern = getPattern(3, true, START);
            if (!pattern.Equals(START))
            {            
                addDebug("Start pattern code EAN 8 not recognized: "+pattern);
                return false;
            }

            for (int i = 0; i < 4; i++)
            {
                // The candidate list still holds the B patterns from the base constructor, but
                // only an A-set match is accepted here.
                pattern = getPattern(4, true, eanPatternLeft);
                int index = -1;
                index = this.getPatternIndex(setEANLeftA, 1, pattern);
                if (index == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }

                addToCode(setEANLeftA[index][0]);
            }

            pattern = getPattern(5, true, CENTER);
            if (!pattern.Equals(CENTER))
            {
                addDebug("Center guard pattern of code EAN 8 not recognized: " + pattern);
                return false;
            }

            for (int i = 0; i < 4; i++)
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

                // The last digit is checked against the seven digits before it. A mismatch fails
                // the parse.
                if (i == 3)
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
                addDebug("End pattern code EAN 8 not recognized: "+pattern);
                return false;
            }

            return true;
        }

        public override int getSymbology()
        {
            return Barcode1DReader.EAN8;
        }
    }
}
