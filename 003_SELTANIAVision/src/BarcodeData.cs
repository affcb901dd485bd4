/*
 * Holds one decoded barcode: its symbology flag, the decoded text and the integer position of the
 * candidate's first corner. Barcode1DReader writes value, x and y directly through internal access
 * and sets the type through setSymbology.
 */
using System;

namespace SELTANIA.Vision
{
    public class BarcodeData
    {
        
        /// <summary>
        /// Stays CODE128 until setSymbology is called.
        /// </summary>
        protected int symbology = Barcode1DReader.CODE128;
        internal string value = "";
        internal int x = 0;
        internal int y = 0;

        public BarcodeData()
        {
            


        }


        public int getSymbology()
        {
            return symbology;
        }

        public void setSymbology(int s)
        {

            symbology = s;

        }

        public string getValue()
        {
            return value;
        }

        public void setValue(string v)
        {

            value = v;

        }


        public int getX()
        {
            return x;
        }

        public void setX(int i)
        {
            x = i;
            
        }

        public int getY()
        {
            return y;
        }

        public void setY(int i)
        {
            

            y = i;

        }

        public override string ToString()
        {

            string s = "Type: ";
            // Each check compares against a single flag, so a combined value or 0 prints "Type: "
            // with no name after it.
            if (symbology == Barcode1DReader.CODE128)
                s += "CODE128";
            if (symbology == Barcode1DReader.EAN8)
                s += "EAN8";
            if (symbology == Barcode1DReader.EAN13)
                s += "EAN13";
            if (symbology == Barcode1DReader.UPCA)
                s += "UPCA";
            if (symbology == Barcode1DReader.UPCE)
                s += "UPCE";
            if (symbology == Barcode1DReader.CODE39)
                s += "CODE39";
            if (symbology == Barcode1DReader.IDENTCODE)
                s += "IDENTCODE";
            if (symbology == Barcode1DReader.INTERLEAVED25)
                s += "INTERLEAVED25";
            s += "\n";

            s += "Value: " + value + "\n";
            s += "X: " + x + "\n";
            s += "Y: " + y + "\n";
            return s;

        }

    }
}
