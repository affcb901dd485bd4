/*
 * Turns a sequence of measured bar and space widths into digit strings of module counts and
 * collects the decoded text, as a base that symbology parsers extend. Widths alternate bar, space,
 * bar from index 0, and pointer marks the next width to read. The first getPattern call learns the
 * width of one module from a guard pattern through initializePatterns and completePattern. Each
 * later call classifies widths against those reference widths and, when asked, nudges the counts
 * toward modulesProCharacter. reverseBarcode and resetPointer drop the learned widths, so the next
 * getPattern learns them again for the current widths.
 */
using System;

namespace SELTANIA.Vision.Barcode
{
    public class BarcodeParser
    {
        /// <summary>
        /// Widths from init: even indexes are bars and odd indexes are spaces, and getPattern picks
        /// its reference table by this parity.
        /// </summary>
        protected double[] barcode=null;                   
        /// <summary>
        /// Index of the next width to read. getPattern advances it by one per width read when
        /// movePointer is set, and endReached compares it with the width count.
        /// </summary>
        protected int pointer = 0;
        protected string code = "";
        protected bool debug = false;

        /// <summary>
        /// Each string lists module counts, one digit per width. With exactly one entry,
        /// initializePatterns learns from the first widths; otherwise it learns from endPattern at
        /// the tail.
        /// </summary>
        protected string[] startPatterns = new string[] { "11" };
        protected string  endPattern = "11";
        /// <summary>
        /// Largest module count a single width may receive. getPattern writes it as one digit, so
        /// it must stay below 10 and inside the reference arrays.
        /// </summary>
        protected int maxModuleSize = 4;

        /// <summary>
        /// Module total that the correction loop in getPattern steers each character toward.
        /// </summary>
        protected int modulesProCharacter = 9;

       

        /// <summary>
        /// Reference width per module count, indexed 1 to maxModuleSize. A zero entry means that
        /// count has not been learned yet.
        /// </summary>
        protected double[] knownBarPatterns = new double[10];
        protected double[] knownSpacePatterns = new double[10];

        protected bool initializedPatterns = false;

        public bool checkSumExpected = true;
       

        public string getParsedCode()
        {
            return code;
        }

        public void init(double[] widths)
        {
            // Keeps the given array itself and leaves pointer and any learned widths as they are.
            barcode = widths;
        }

        /// <summary>
        /// The base version reports success without reading any widths, so it leaves the code
        /// empty.
        /// </summary>
        public virtual bool parse()
        {

            return true;
        }

        protected void reverseBarcode()
        {
            // Writes the widths in reverse order. resetPointer also clears the learned widths,
            // because they were measured from the guard at the old start.
            double[] reversed = new double[barcode.GetLength(0)];
            for (int i = 0; i < barcode.GetLength(0); i++)
                reversed[barcode.GetLength(0) - 1 - i] = barcode[i];
            resetPointer();
            barcode = reversed;

        }

        protected int getPatternIndex(string[] set, string pattern)
        {

            // Returns the index of the first exact match, or -1 when nothing matches.
            for (int i = 0; i < set.GetLength(0); i++)
            {
                if (set[i].Equals(pattern))
                    return i;
            }
            return -1;
        }

        protected int getPatternIndex(string[][] set, int index, string pattern)
        {

            // Compares only column index of each row. The first matching row wins, and -1 means no
            // match.
            for (int i = 0; i < set.GetLength(0); i++)
            {
                if (set[i][index].Equals(pattern))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Classifies up to numberOfBars widths, starting at the pointer, into module counts from 1
        /// to maxModuleSize. The result is a digit string such as "1213". errors keeps how far
        /// each width was from its chosen reference; widths classified as 1 keep 0 and are never
        /// adjusted later.
        /// </summary>
        protected string getPattern(int numberOfBars, bool movePointer, string[] allowedSet)
        {

            // Reads through a local cursor so that pointer moves only when movePointer is set;
            // when it is set, both advance together.
            int pf = pointer;

            string pattern = "";
            double[] errors = new double[numberOfBars];
            int size = 0;
            if (!initializePatterns())
                return "";

            for (int i = 0; i < numberOfBars && pf < barcode.GetLength(0); i++)
            {

                if (movePointer)
                    pointer++;

                double val = barcode[pf];

                double[] knownPatterns = knownBarPatterns;

                // Parity follows the absolute position in the whole width array, not i.
                if (pf % 2 == 1)
                    knownPatterns = knownSpacePatterns;


                // Anything up to the one-module width counts as 1 and keeps error 0, so the
                // correction step below never changes it.
                if (val <= knownPatterns[1])
                {
                    pattern += "1";
                    size += 1;
                   
                }
                else if (val > knownPatterns[maxModuleSize])
                {
                    pattern += maxModuleSize;
                    errors[i] = val - knownPatterns[maxModuleSize];
                    size += maxModuleSize;
                }
                else
                {

                    // A width in the upper half of the gap between counts k and k+1 becomes k+1; a
                    // width in the lower half becomes k. Example with bar references 2, 4, 6, 8: a
                    // width of 5.2 gives 3 with error -0.8, and 4.8 gives 2 with error 0.8. A
                    // value exactly at a midpoint goes to the larger count.
                    for (int k = 1; k < maxModuleSize; k++)
                    {

                        double middle = (knownPatterns[k + 1] - knownPatterns[k]) / 2.0;


                        if (val <= knownPatterns[k + 1] && val >= knownPatterns[k + 1] - middle)
                        {
                            pattern += (k + 1);
                            errors[i] = val - knownPatterns[k + 1];
                            size = size + k + 1;
                            break;
                        }
                        else if (val >= knownPatterns[k] && val <= knownPatterns[k] + middle)
                        {
                            pattern += (k);
                            errors[i] = val - knownPatterns[k];
                            size += k;
                            break;
                        }
                    }

                }



                pf++;


            }

            // Correction runs only when the allowed set has more than one entry; its contents are
            // not consulted here.
            if (allowedSet.GetLength(0) > 1)
            {

                // Each pass moves one width by one module. With too many modules it lowers the
                // eligible width that has the most negative error; with too few it raises the one
                // with the largest error. Example: "2213" sums to 8 against 9, with errors 0.3,
                // -0.2, 0, 0.6, so the last width becomes 4 and the pattern becomes "2214".
                while (size != (modulesProCharacter))
                {
                    int limit = modulesProCharacter - size;

                    int lowest = -1;

                    for (int i = 0; i < pattern.Length; i++)
                    {

                        // Widths with zero error are skipped: every 1, any exact match and each
                        // width already adjusted. So each width moves at most once, and the loop
                        // ends when no width qualifies.
                        if (errors[i] != 0)
                        {
                            int index = Convert.ToInt32("" + pattern[i]);


                            if (limit < 0 && index > 1)
                            {


                                if (lowest == -1)
                                    lowest = i;

                                if (errors[i] < errors[lowest])
                                    lowest = i;

                            }

                            if (limit > 0 && index < maxModuleSize)
                            {


                                if (lowest == -1)
                                    lowest = i;

                                if (errors[i] > errors[lowest])
                                    lowest = i;
                            }
                        }

                    }

                    if (lowest >= 0)
                    {

                        int index = Convert.ToInt32("" + pattern[lowest]);

                        // Clearing the error marks this width as used, so a later pass picks
                        // another one.
                        errors[lowest] = 0;

                        if (limit > 0)
                        {
                            index++;
                            size++;
                        }
                        else
                        {
                            index--;
                            size--;
                        }


                        // Replaces the digit in place. Counts stay single characters because they
                        // stay between 1 and maxModuleSize.
                        pattern = pattern.Substring(0, lowest) + index + pattern.Substring(lowest + 1);

                    }
                    else
                        break;

                }

            }



            return pattern;

        }

        /// <summary>
        /// Runs once until reset. It learns module widths from the start pattern when there is
        /// exactly one, otherwise from the end pattern at the tail of the widths. Returns false if
        /// a repeated module width differs from the first one seen by more than 50%, and then
        /// tries again on the next call.
        /// </summary>
        protected bool initializePatterns()
        {

            if (initializedPatterns)
                return true;



            string pattern = "";


            double[] barWidths = null;



            if (startPatterns.GetLength(0) == 1)
            {
                // The guard digits give the module count of each guard width, and the widths are
                // taken from the start of the array.
                pattern = startPatterns[0];
                barWidths = new double[pattern.Length];


                for (int i = 0; i < pattern.Length; i++)
                    barWidths[i] = barcode[i];

            }
            else
            {
                // The end guard is matched against the last widths of the array.
                pattern = endPattern;
                barWidths = new double[pattern.Length];
                for (int i = 0; i < pattern.Length; i++)
                    barWidths[i] = barcode[barcode.GetLength(0) - pattern.Length + i];

            }

            for (int i = 0; i < pattern.Length; i++)
            {

                int index = Convert.ToInt32("" + pattern[i]);

                double[] knownPatterns = knownBarPatterns;

                // Parity here counts from the guard's first width, not from its position in the
                // array.
                if (i % 2 == 1)
                    knownPatterns = knownSpacePatterns;

                // The first width seen for a module count is stored, and a later width with the
                // same count and parity is only checked against it. Example: a stored 4 and a
                // measured 6.5 differ by 62.5%, so the method returns false.
                if (knownPatterns[index] == 0)
                {
                    knownPatterns[index] = barWidths[i];
                }
                else
                {
                    double diff = (knownPatterns[index] - barWidths[i]);
                    if ((Math.Abs(diff / (knownPatterns[index])) > 0.5))
                    {
                        return false;
                    }
                   
                }

                //Chequear longitudes relativas
                if ((index > 1) && (knownPatterns[0]>0))
                {
                    double diff = knownPatterns[index] - barWidths[i] / knownPatterns[0];

                    
                   
                    if ((Math.Abs(diff / (knownPatterns[index])) > 0.5))
                    {
                        
                        return false;
                    }
                }

            }
            // Fills in the module counts still missing before the set is marked as learned.
            completePattern();
            // Only a learned set counts as done, so after a false return the next call fails too.
            initializedPatterns = true;
            return true;
        }

        private void completePattern()
        {

            // Half of the bar/space difference for one module is used as a fixed offset when that
            // difference exceeds 0.75 pixels; smaller differences are ignored.
            double pixeldiff = (knownSpacePatterns[1] - knownBarPatterns[1]);

            if (Math.Abs(pixeldiff) > 0.75)
                pixeldiff = pixeldiff / 2.0;
            else
                pixeldiff = 0.0;


            double[] knownPatterns = knownBarPatterns;

            // When the 3-module width is known but the 2-module width is not, the 2-module width
            // is set to the midpoint of the 1- and 3-module widths.
            if (knownPatterns[2] == 0 && knownPatterns[3] > 0)
            {
                knownPatterns[2] = (knownPatterns[1] + ((knownPatterns[3] - knownPatterns[1]) / 2.0));
            }

            // Otherwise widths grow linearly from the one-module width corrected by the offset.
            // Example: bar 3 and space 5 give offset 1, so bars become 7, 11 and 15 and spaces
            // become 9, 13 and 17.
            if (knownPatterns[2] == 0)
            {
                knownPatterns[2] = (knownPatterns[1] + pixeldiff) * 2.0 - pixeldiff;
            }

            if (knownPatterns[3] == 0)
            {
                knownPatterns[3] = (knownPatterns[1] + pixeldiff) * 3.0 - pixeldiff;
            }

            if (knownPatterns[4] == 0)
            {
                // The four-module width extends the three-module width by one module step, taken
                // as the gap between the 2- and 1-module widths.
                knownPatterns[4] = knownPatterns[3] + (knownPatterns[2] - knownPatterns[1]);
            }
      


            knownPatterns = knownSpacePatterns;

            if (knownPatterns[2] == 0 && knownPatterns[3] > 0)
            {
                knownPatterns[2] = (knownPatterns[1] + ((knownPatterns[3] - knownPatterns[1]) / 2.0));
            }

            if (knownPatterns[2] == 0)
            {
                // Spaces take the offset with the opposite sign to bars.
                knownPatterns[2] = (knownPatterns[1] - pixeldiff) * 2.0 + pixeldiff;
            }

            if (knownPatterns[3] == 0)
            {
                knownPatterns[3] = (knownPatterns[1] - pixeldiff) * 3.0 + pixeldiff;
            }

            if (knownPatterns[4] == 0)
            {
                knownPatterns[4] = knownPatterns[3] + (knownPatterns[2] - knownPatterns[1]);
            }



        }

        /// <summary>
        /// Clears the learned widths along with the pointer, so the next getPattern learns them
        /// again from the current widths.
        /// </summary>
        protected void resetPointer()
        {
            pointer = 0;
            initializedPatterns = false;
            knownBarPatterns = new double[10];
            knownSpacePatterns = new double[10];

        }

        protected void addDebug(string s)
        {

            if (debug)
                Console.WriteLine(s);

        }

        protected bool endReached()
        {
            // True once every width has been read.
            return pointer >= barcode.GetLength(0);
        }

        protected virtual void addToCode(String s)
        {
            // A literal "~" is written twice, because "~" also starts escapes such as the "~d"
            // written by the int overload.
            if (s.Equals("~"))
                code += "~";

            code += s;
        }

        protected void addToCode(int s)
        {

            // Left-pads to at least three digits: 7 becomes "~d007", 42 becomes "~d042", and 1234
            // stays "~d1234".
            string st = "" + s;
            if (!(st.Length >= 3))
                st = "0" + st;
            if (!(st.Length >= 3))
                st = "0" + st;


            code += "~d" + st;

        }

        public virtual int getSymbology()
        {
            return 0;

        }


        double getLeastSquares(int[] values)
        {
            int n = values.GetLength(0);

            int order = 1;

            RMatrix a = new RMatrix(n, order + 1);
            RMatrix b = new RMatrix(n, 1);

            
            double min = values[0];
            double max = values[0];

            for (int i = 0; i < n; i++)
            {
                if (values[i] < min)
                    min = values[i];

                if (values[i] > max)
                    max = values[i];

                for (int j = 0; j <= order; j++)
                    a.setValue(i, j, Math.Pow(values[i], j));
                b.setValue(i, 0, values[i]);
            }
            RMatrix transpose = a.transpose();
            RMatrix mult = transpose.mult(a);
            RMatrix result = mult.invert().mult(transpose).mult(b);

            double k = result.getValue(0, 0);
            double m = result.getValue(1, 0);

           
            int f = values[0];
            int e = (int)Math.Round(k + f * m);

            int f2 = values[n - 1];
            int e2 = (int)Math.Round(k + f2 * m);


            return e;


        }

    }
}
