/*
 * Base class for the symbology parsers: it holds a width array, a read position and the decoded
 * text, and it turns runs of widths into strings of module counts. A caller loads widths with
 * init, calls the subclass's parse, then reads getParsedCode. Subclasses read through getPattern,
 * which advances the shared pointer. On first use, getPattern learns reference widths per module
 * count from the start or end pattern through initializePatterns and completePattern. Those tables
 * belong to one reading of one array, so resetPointer and reverseBarcode clear them and the next
 * getPattern learns again.
 */
using System;
namespace SELTANIA.Vision.Barcode
{
    public class BarcodeParser
    {
        /// <summary>
        /// Widths alternate bar and space, with bars at even indices; the parity of the absolute
        /// index, not the position inside a character, picks the table a width is matched against.
        /// </summary>
        protected double[] barcode = null;
        protected int pointer = 0;
        protected string code = "";
        protected bool debug = false;
        /// <summary>
        /// With exactly one entry, learning reads the first widths; with more, it reads the last
        /// widths against endPattern instead.
        /// </summary>
        protected string[] startPatterns = new string[] { "11" };
        protected string endPattern = "11";
        /// <summary>
        /// Widest module count recognised; wider widths are clamped to it. It must stay below 10
        /// because counts are stored as single characters and used as indices into the ten-slot
        /// tables.
        /// </summary>
        protected int maxModuleSize = 4;
        /// <summary>
        /// Total modules one character read must add up to; getPattern only steers toward it when
        /// given more than one allowed pattern.
        /// </summary>
        protected int modulesProCharacter = 9;
        /// <summary>
        /// Reference width per module count at index 1 to maxModuleSize, with 0 meaning not learned
        /// yet; bars and spaces get separate tables because completePattern lets them differ by a
        /// fixed amount.
        /// </summary>
        protected double[] knownBarPatterns = new double[10];
        protected double[] knownSpacePatterns = new double[10];
        protected bool initializedPatterns = false;
        /// <summary>
        /// Public switch for checksum checking; the Interleaved 2 of 5 parser clears it at the
        /// start of every parse.
        /// </summary>
        public bool checkSumExpected = true;


        public string getParsedCode()
        {
            return code;
        }

        public void init(double[] widths)
        {
            barcode = widths;
        }

        /// <summary>
        /// Subclasses override this to decode barcode into code and report success; this version
        /// decodes nothing.
        /// </summary>
        public virtual bool parse()
        {
            return true;
        }

        /// <summary>
        /// Lets a subclass read the barcode from the other end; the learned tables are dropped as
        /// well, because learning reads the first widths and those are now different ones.
        /// </summary>
        protected void reverseBarcode()
        {
            double[] newWidths = new double[barcode.Length];
            for (int x = 0; x < barcode.Length; x++)
                newWidths[barcode.Length - 1 - x] = barcode[x];
            resetPointer();
            barcode = newWidths;
        }

        protected int getPatternIndex(string[] set, string pattern)
        {
            for (int x = 0; x < set.Length; x++)
                if (set[x].Equals(pattern))
                    return x;
            return -1;
        }

        /// <summary>
        /// Compares column index of each row, such as column 1 of digit/pattern pairs, and returns
        /// the first matching row or -1.
        /// </summary>
        protected int getPatternIndex(string[][] set, int index, string pattern)
        {
            for (int x = 0; x < set.Length; x++)
                if (set[x][index].Equals(pattern))
                    return x;
            return -1;
        }

        /// <summary>
        /// Reads up to numberOfBars widths from pointer and returns one module-count digit per
        /// width. It stops early at the end of the array and returns an empty string when learning
        /// fails. With movePointer false the pointer stays put, so the same widths can be read
        /// again.
        /// </summary>
        protected string getPattern(int numberOfBars, bool movePointer, string[] allowedSet)
        {
            int p = pointer;

            string res = "";

            double[] unmatchedValues = new double[numberOfBars];
            int length = 0;
            if (!initializePatterns())
                return "";

            for (int x = 0; x < numberOfBars && p < barcode.Length; p++, x++)
            {
                if (movePointer)
                    pointer++;
                double val = barcode[p];
                double[] patterns = knownBarPatterns;
                if ((p % 2) == 1)
                    patterns = knownSpacePatterns;
                // Widths at or below the one-module reference keep a residue of 0, so the
                // correction below never picks them.
                if (val <= patterns[1])
                {
                    //Very narrow
                    res += ("1");
                    length++;
                }
                else
                if (val > patterns[maxModuleSize])
                {
                    //Wider
                    res += maxModuleSize;
                    unmatchedValues[x] = val - patterns[maxModuleSize];
                    length += maxModuleSize;
                }
                else
                {
                    // Each gap between references y and y+1 is split at its midpoint, with the
                    // upper half mapped to y+1 and the lower half to y. With bar references 2, 4,
                    // 6, 8, a width of 4.9 misses both halves of the 2–4 gap, then falls in 4–5
                    // and becomes 2 with residue 0.9.
                    for (int y = 1; y < maxModuleSize; y++)
                    {
                        double offset = (patterns[y + 1] - patterns[y]) / 2;
                        if ((val <= (patterns[y + 1])) && (val >= (patterns[y + 1] - offset)))
                        {
                            res += (y + 1);
                            // The residue is signed: negative when the width lies below the
                            // reference it was assigned.
                            unmatchedValues[x] = val - patterns[y + 1];
                            length = length + y + 1;
                            break;
                        }
                        else if ((val >= (patterns[y])) && (val <= (patterns[y] + offset)))
                        {
                            res += (y);
                            unmatchedValues[x] = val - patterns[y];
                            length += y;
                            break;
                        }
                    }
                }
            }

            // Only character reads, which pass several allowed patterns, are corrected; single
            // start or stop reads keep what was measured.
            if (allowedSet.Length > 1)
                //Check the number of modules matches
                while (length != modulesProCharacter)
                {
                    int dif = modulesProCharacter - length;
                    int targetPos = -1;
                    for (int k = 0; k < res.Length; k++)
                        if (unmatchedValues[k] != 0)
                        {
                            int val = System.Convert.ToInt32("" + res[k]);
                            if (dif < 0 && val > 1)
                            {
                                if (targetPos == -1)
                                    targetPos = k;
                                if (unmatchedValues[k] < unmatchedValues[targetPos])
                                    targetPos = k;
                            }
                            if (dif > 0 && val < maxModuleSize)
                            {
                                if (targetPos == -1)
                                    targetPos = k;
                                if (unmatchedValues[k] > unmatchedValues[targetPos])
                                    targetPos = k;
                            }
                        }
                    if (targetPos >= 0)
                    {
                        int val = System.Convert.ToInt32("" + res[targetPos]);
                        unmatchedValues[targetPos] = 0;
                        if (dif > 0)
                        {
                            val++;
                            length++;
                        }
                        else
                        {
                            val--;
                            length--;
                        }
                        res = res.Substring(0, targetPos) + val + res.Substring(targetPos + 1);
                    }
                    else
                    {
                        break;
                    }
                }
            return res;
        }

        /// <summary>
        /// Learns widths once per pointer reset, from the start pattern, or from the end pattern
        /// when several start patterns exist. Returns false when a module size seen twice differs
        /// by more than 50%, and then tries again on the next call.
        /// </summary>
        protected bool initializePatterns()
        {
            if (this.initializedPatterns)
                return true;
            //Check start pattern
            String pattern = "";
            double[] bars = null;
            if (startPatterns.Length == 1)
            {
                pattern = startPatterns[0];
                bars = new double[pattern.Length];
                for (int x = 0; x < pattern.Length; x++)
                    bars[x] = barcode[x];
            }
            else
            {
                pattern = endPattern;
                bars = new double[pattern.Length];
                for (int x = 0; x < pattern.Length; x++)
                    bars[x] = barcode[barcode.Length - pattern.Length + x];
            }
            // Each pattern digit names the module count its width should have, and parity here
            // comes from the position in the pattern. The first width seen for a count becomes the
            // reference, and later ones must lie within 50% of it. Example: start 1111 with bars 3
            // and 5 sets reference 3, and 5 differs by 2/3, so learning fails.
            for (int x = 0; x < pattern.Length; x++)
            {
                int val = System.Convert.ToInt32("" + pattern[x]);
                double[] patterns = knownBarPatterns;
                if ((x % 2) == 1)
                    patterns = knownSpacePatterns;
                //Check pattern
                if (patterns[val] == 0)
                    patterns[val] = bars[x];
                else
                {
                    double dif = patterns[val] - bars[x];
                    if (Math.Abs(dif / patterns[val]) > 0.5)
                        return false;
                }
                if ((val > 1) && patterns[0] > 0)
                {
                    double dif = patterns[val] - bars[x] / patterns[0];
                    if (Math.Abs(dif / patterns[val]) > 0.5)
                        return false;
                }
            }

            completePattern();
            // Only a learned set counts as done, so after a false return the next call fails too.
            this.initializedPatterns = true;

            return true;
        }

        /// <summary>
        /// Fills the table entries up to index 4 that learning left at 0 by scaling the one-module
        /// width. When bar and space differ by more than 0.75, half the difference is treated as a
        /// fixed amount that bars gain and spaces lose. Example: bar 3 and space 1 mean a module of
        /// 2, with bars 1 wider and spaces 1 narrower, so bars become 5, 7, 9 and spaces 3, 5, 7
        /// for two, three and four modules.
        /// </summary>
        private void completePattern()
        {
            double spaceDif = knownSpacePatterns[1] - knownBarPatterns[1];
            if (Math.Abs(spaceDif) > 0.75)
                spaceDif = spaceDif / 2;
            else
                spaceDif = 0;

            double[] widths = knownBarPatterns;
            // When three modules were learned but two were not, two is taken as the midpoint
            // between one and three.
            if (widths[2] == 0 && widths[3] > 0)
                widths[2] = (widths[1] + (widths[3] - widths[1]) / 2);
            if (widths[2] == 0)
                widths[2] = (widths[1] + spaceDif) * 2 - spaceDif;
            if (widths[3] == 0)
                widths[3] = (widths[1] + spaceDif) * 3 - spaceDif;
            if (widths[4] == 0)
                widths[4] = widths[3] + (widths[2] - widths[1]);

            widths = knownSpacePatterns;
            if (widths[2] == 0 && widths[3] > 0)
                widths[2] = (widths[1] + (widths[3] - widths[1]) / 2);
            if (widths[2] == 0)
                widths[2] = (widths[1] - spaceDif) * 2 + spaceDif;
            if (widths[3] == 0)
                widths[3] = (widths[1] - spaceDif) * 3 + spaceDif;
            if (widths[4] == 0)
                widths[4] = widths[3] + (widths[2] - widths[1]);
        }

        /// <summary>
        /// Besides rewinding, this forgets the learned widths so that the next getPattern learns
        /// them again from the current array.
        /// </summary>
        protected void resetPointer()
        {
            pointer = 0;
            this.initializedPatterns = false;
            this.knownBarPatterns = new double[10];
            this.knownSpacePatterns = new double[10];
        }


        protected void addDebug(string s)
        {
            if (debug)
                Console.WriteLine(s);
        }

        protected bool endReached()
        {
            return pointer >= barcode.Length;
        }

        /// <summary>
        /// A literal tilde is written twice, which keeps it apart from the ~d sequences that the
        /// int overload writes.
        /// </summary>
        protected virtual void addToCode(string s)
        {
            if (s.Equals("~"))
                code += ("~");
            code += s;
        }

        /// <summary>
        /// Writes the value as ~d and at least three digits, padded with zeros: 7 becomes ~d007,
        /// while 1234 stays ~d1234.
        /// </summary>
        protected void addToCode(int s)
        {
            string str = "" + s;
            if (str.Length < 3) str = "0" + str;
            if (str.Length < 3) str = "0" + str;
            code = code + "~d" + str;
        }

        /// <summary>
        /// Subclasses return their flag from Barcode1DReader; 0 matches none of those flags.
        /// </summary>
        public virtual int getSymbology()
        {
            return 0;
        }

        private double getLeastSquares(int[] values)
        {
            int numPuntos = values.Length;
            int orden = 1; //Orden lineal
            RMatrix X = new RMatrix(numPuntos, orden + 1);
            RMatrix Y = new RMatrix(numPuntos, 1);
            int min = values[0];
            int max = values[0];
            for (int x = 0; x < numPuntos; x++)
            {
                if (values[x] < min)
                    min = values[x];
                if (values[x] > max)
                    max = values[x];

                for (int y = 0; y <= orden; y++)
                {
                    X.setValue(x, y, Math.Pow(values[x], y));
                }
                Y.setValue(x, 0, values[x]);
            }

            RMatrix oTraspuesta = X.transpose();
            RMatrix oCuadrado = oTraspuesta.mult(X);
            RMatrix B = oCuadrado.invert().mult(oTraspuesta).mult(Y);
            double val1 = B.getValue(0, 0);
            double m = B.getValue(1, 0);

            int x1 = values[0];
            int p1 = (int)Math.Round(val1 + x1 * m);

            int x2 = values[numPuntos - 1];
            int p2 = (int)Math.Round(val1 + x2 * m);

            return p1;

        }


    }
}
