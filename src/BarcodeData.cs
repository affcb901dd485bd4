using System;

namespace SELTANIA.Vision {
// This class represents a barcode object that has been reconginzed by the library

public class BarcodeData {
   /// <summary>
   /// Defaults to Code 128 until setSymbology is called.
   /// </summary>
   protected int symbology= Barcode1DReader.CODE128;
   internal string value="";
   
   
   /// <summary>
   /// Set by the reader from the candidate's corner1.
   /// </summary>
   internal int x=0;
   internal int y=0;
   
   	/**
   	 * Return the symbology in which the barcode is codified. Can be Barcode1DReader.CODE128, Barcode1DReader.EAN8, Barcode1DReader.EAN13, or others as defined in
   	 * the Barcode1DReader class.
   	 */
	public int getSymbology() {
	   return symbology;
	}

	/**
	 * sets the barcode's symbology.
	 */
	public void setSymbology(int s) {
		symbology = s;
	}

	   	/**
   	 * Return the value in which the barcode is codified.
   	 */
	public String getValue() {
		return value;
	}

	/**
	 * sets the barcode's value.
	 */
	public void setValue(String v) {
		value = v;
	}

   	/**
   	 * Returns the x coordinate in the image, in which the barcode has ben codified
   	 */
	public int getX() {
		return x;
	}

	/**
	 * sets the x value of the barcode in the image
	 */
	public void setX(int i) {
		x = i;
	}

	
   	/**
   	 * Returns the y coordinate in the image, in which the barcode has ben codified in the image.
   	 */
	public int getY() {
		return y;
	}

	/**
	 * sets the y value of the barcode in the image
	 */
	public void setY(int i) {
		y = i;
	}

   /// <summary>
   /// A symbology value that matches no constant, such as a combination of flags, leaves the type
   /// name empty.
   /// </summary>
   public override String ToString() {

      String result="Type: ";

      if (symbology== Barcode1DReader.CODE128)
         result+="CODE128";
      if (symbology== Barcode1DReader.EAN8)
         result+="EAN8";
      if (symbology== Barcode1DReader.EAN13)
         result+="EAN13";
      if (symbology== Barcode1DReader.UPCA)
         result+="UPCA";
      if (symbology== Barcode1DReader.UPCE)
         result+="UPCE";
      if (symbology== Barcode1DReader.CODE39)
         result+="CODE39";
      if (symbology== Barcode1DReader.IDENTCODE)
         result+="IDENTCODE";
      if (symbology== Barcode1DReader.INTERLEAVED25)
         result+="INTERLEAVED25";
      result+="\n";

      result = result + "Value: " + value+"\n";
      result = result + "X: " + x+"\n";
      result = result + "Y: " + y+"\n";
      return result;
   }

}

}
