/*
 * Decodes Interleaved 2 of 5: a four-width start, then pairs of digits whose bars spell the first
 * digit and whose spaces spell the second, then a three-width stop. parse tries the widths forward
 * and, if that fails, reversed. All reading goes through the base class's getPattern. Character
 * reads pass the ten digit patterns as the allowed set, so each pair of digits is corrected toward
 * 14 modules.
 */
using System;
namespace SELTANIA.Vision.Barcode
{
    public class Code25InterleavedParser : BarcodeParser
    {
        private string START = "1111";
        private string STOP = "211";

        /// <summary>
        /// Each digit maps to five widths, with 1 for narrow and 2 for wide; every entry has
        /// exactly two wide elements.
        /// </summary>
        protected string[][] set25 = new string[][]{
			new string[]{"0","11221"},new string[]{"1","21112"},new string[]{"2","12112"},
			new string[]{"3","22111"}, new string[]{"4","11212"},  new string[]{"5","21211"},
			new string[]{"6", "12211"}, new string[]{"7","11122"}, new string[]{"8", "21121"},
			new string[]{"9", "12121"}
		};

        /// <summary>
        /// Only the pattern column; it is passed as the allowed set, and its length above 1 turns
        /// on module correction in getPattern.
        /// </summary>
        private string[] patterns = null;

        public Code25InterleavedParser()
        {
            patterns = new string[set25.Length];
            startPatterns = new string[] { START }; ;
            endPattern = STOP;
            // Narrow is one module and wide is two, so a digit is 3 + 2×2 = 7 modules and an
            // interleaved pair is 14.
            maxModuleSize = 2;
            int k = 0;
            for (int j = 0; j < set25.Length; j++)
                patterns[k++] = set25[j][1];
            modulesProCharacter = 14;
        }

        public override bool parse()
        {
            // Checksum checking is switched off for every parse, so parse25's checksum branch is
            // not reached through this method.
            checkSumExpected = false;
            code = "";
            resetPointer();
            bool val = parse25();
            if (!val)
            {
                // reverseBarcode also resets the pointer and the learned widths, so the second
                // attempt learns from the other end.
                reverseBarcode();
                val = parse25();
            }
            return val;
        }

        public virtual bool parse25()
        {
            String res = "";
            //Recorrer el vector, inicio, fin y dentro
            int numberOfBars = 4;
            bool movePointer = true;
            String pattern = getPattern(numberOfBars, movePointer, new String[] { START });
            if (!pattern.Equals(START))
            {
                addDebug("Start pattern code 25 not recognized: " + pattern);
                return false;
            }

            //Read values
            int val = -1;

            // Stops while three widths remain for the stop pattern.
            while (pointer < barcode.Length - 3)
            {
                string inputString = getPattern(10, true, patterns);

                // Fewer than ten digits come back when the array runs out or a width falls in no
                // gap.
                if (inputString.Length != 10)
                {
                    addDebug("Barcode I 25 too short");
                    return false;
                }

                // Ten widths alternate bar and space, so even positions form the first digit and
                // odd positions the second.
                String setCharacter1 = "" + "" + inputString[0] + "" + inputString[2] + "" + inputString[4] + "" + inputString[6] + "" + inputString[8] + "";
                String setCharacter2 = "" + "" + inputString[1] + "" + inputString[3] + "" + inputString[5] + "" + inputString[7] + "" + inputString[9] + "";

                val = getPatternIndex(set25, 1, setCharacter1);
                if (val == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }
                res += set25[val][0];
                val = getPatternIndex(set25, 1, setCharacter2);
                if (val == -1)
                {
                    addDebug("Pattern not recognized: " + pattern);
                    return false;
                }
                res += set25[val][0];
            }

            if (checkSumExpected)
            {
                // Weights the digits before the last by 3, 1, 3, … and compares the sum modulo 10
                // with the last digit decoded; for example, 1 and 2 followed by 5 passes, since 3
                // + 2 is 5.
                int sum = getChecksum(res.Substring(0, res.Length - 1));
                int chk = val;
                if (chk != sum)
                {
                    addDebug("Checksum does not match: " + chk + " <> " + sum);
                    return false;
                }
            }

            // Digits are stored before the stop is checked, so a failed stop still leaves them in
            // code.
            addToCode(res);

            pattern = getPattern(3, true, new String[] { STOP });
            if (!pattern.Equals(STOP))
            {
                addDebug("Stop pattern code 25 not recognized: " + pattern);
                return false;
            }

            return true;
        }


        protected virtual int getChecksum(string data)
        {
            int checksum = 0;
            for (int x = 0; x < data.Length; x++)
            {
                int num = System.Convert.ToInt32("" + data[x]);
                if (x % 2 == 0)
                    checksum += num * 3;
                else
                    checksum += num;
            }
            return (checksum % 10);
        }

        public override int getSymbology()
        {
            return Barcode1DReader.INTERLEAVED25;
        }
    }
}
