/*
 * Carries one decoded result: its text, the symbology flag it was read as, and the corner of the
 * candidate region where it was found. Barcode1DReader writes value, x and y directly through
 * their internal access.
 */
using System;
namespace SELTANIA.Vision
{
    public class BarcodeData
    {

        /// <summary>
        /// Stays Code 128 until setSymbology is called.
        /// </summary>
        protected int symbology = Barcode1DReader.CODE128;
        internal string value = "";
        internal int x = 0;
        internal int y = 0;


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

        /// <summary>
        /// Each flag is compared for equality, so a combined mask or 0 prints "Type: " with no name
        /// after it.
        /// </summary>
        public override String ToString()
        {
            String res = "Type: ";
            if (symbology == Barcode1DReader.CODE128)
                res += "CODE128";
            if (symbology == Barcode1DReader.EAN8)
                res += "EAN8";
            if (symbology == Barcode1DReader.EAN13)
                res += "EAN13";
            if (symbology == Barcode1DReader.UPCA)
                res += "UPCA";
            if (symbology == Barcode1DReader.UPCE)
                res += "UPCE";
            if (symbology == Barcode1DReader.CODE39)
                res += "CODE39";
            if (symbology == Barcode1DReader.IDENTCODE)
                res += "IDENTCODE";
            if (symbology == Barcode1DReader.INTERLEAVED25)
                res += "INTERLEAVED25";
            res += "\n";
            res = res + "Value: " + value + "\n";
            res = res + "X: " + x + "\n";
            res = res + "Y: " + y + "\n";
            return res;
        }
    }
}
