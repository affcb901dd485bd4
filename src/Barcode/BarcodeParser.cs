/*
 * Turns a row of measured bar and space widths into strings of module-count digits, which
 * symbology-specific subclasses then decode. The first getPattern call learns reference widths for
 * each module count from the start or end guard pattern, and completePattern fills in the counts
 * the guard did not contain. getPattern then classifies widths starting at the shared read pointer
 * and records how close each width came to the neighbouring count. When more than one pattern is
 * allowed, it also adjusts single digits until a character adds up to the expected module total.
 * Subclasses drive parse, build output through addToCode and may call reverseBarcode, which also
 * forces the references to be relearned.
 */
using System;


namespace SELTANIA.Vision.Barcode {

/**
 * This class represents a template barcode parser. It provides
 * common functinality to all barcode parsers.
 */

public class BarcodeParser {


   /// <summary>
   /// Widths in reading order, set by init, which also sizes the two arrays below to the same
   /// length.
   /// </summary>
   protected double[] barcode=null;
   /// <summary>
   /// Per width, the distance from the measured value to the boundary with the neighbouring module
   /// count; small positive values mark the most ambiguous widths, and zero means not recorded or
   /// already forced.
   /// </summary>
   protected double[] distancesArray;
   /// <summary>
   /// Per width, the module count on the other side of that boundary, used when the width is named
   /// in barToFix1 or barToFix2.
   /// </summary>
   protected int[] distancesAlternative;
   /// <summary>
   /// Index of the next width to classify; getPattern advances it only when asked, and endReached
   /// compares it with the width count.
   /// </summary>
   protected int pointer=0;
   protected string code="";
   protected bool debug=false;
   
   /// <summary>
   /// Guard patterns as module-count digits; with exactly one start pattern the references are
   /// learned from the first widths, otherwise from endPattern at the end of the array.
   /// </summary>
   protected string[] startPatterns={"11"};
   protected string endPattern="11";
   
   /// <summary>
   /// Widths above the reference for this many modules are clamped to it, so the reference arrays
   /// must reach this index.
   /// </summary>
   protected int maxModuleSize=4;
   /// <summary>
   /// Module total each character must reach before getPattern stops adjusting digits.
   /// </summary>
   protected int modulesProCharacter=9;
   
   /// <summary>
   /// Reference widths indexed by module count, for bars and for spaces; zero marks a count not yet
   /// learned or derived.
   /// </summary>
   protected double[] knownBarPatterns=new double[10];
   protected double[] knownSpacePatterns=new double[10];
   protected bool initializedPatterns=false;

   /// <summary>
   /// Indexes of widths forced to their alternative count; while barToFix1 is -1, getPattern keeps
   /// refreshing the distance arrays.
   /// </summary>
   protected int barToFix1=-1;
   protected int barToFix2=-1;

   public bool checkSumExpected=true;
   
   public string getParsedCode() {
      return code;
   }

   public void init(double[] widths) {
      barcode=widths;

      distancesArray=new double[widths.Length];
      distancesAlternative=new int[widths.Length];
      
   }


   public virtual bool parse()  {
      return true;
   }

   protected int getSmallestErrorBar() {
    return getSmallestErrorBar(distancesArray);
   }

   /// <summary>
   /// Returns the index of the smallest positive entry below 999, so cleared zeros are skipped and
   /// -1 is returned when nothing qualifies; for [0, 0.4, 0.2] the result is 2.
   /// </summary>
   protected int getSmallestErrorBar(double[] array) {
      double valueToCompare=999;
      int winner=-1;
      for (int i=0;i<array.Length;i++)
        if (array[i]<valueToCompare && array[i]>0) {
           winner=i;
           valueToCompare=array[i];
        }
      return winner;
   }
   
   /// <summary>
   /// Reverses the widths so they can be read the other way; resetPointer also drops the learned
   /// references, so the next getPattern relearns them from the reversed order.
   /// </summary>
   protected void reverseBarcode() {
   
      double[] reversed=new double[barcode.GetLength(0)];
     for(int i=0;i<barcode.GetLength(0);i++)
         reversed[barcode.GetLength(0)-1-i]=barcode[i];
         
      resetPointer();
      barcode=reversed;
   
   }
   
   
   
   /**
    * Returns the index of the given pattern in the array. Returns -1 if not found.
    */
   protected int getPatternIndex(string[] set,string pattern) {
      // The first exact match wins, so duplicate entries resolve to the lowest index.
      for (int i=0;i<set.GetLength(0);i++)
         if (set[i].Equals(pattern)) return i;
      
      return -1;
   }
   
   
   /**
   * Returns the index of the given pattern in the twodimensional array. Returns -1 if not found
   */
   protected int  getPatternIndex(string[][] set,int index,string pattern) {
      // Only column index of each row is compared, so every row must have at least index+1
      // entries.
      for (int i=0;i<set.GetLength(0);i++)
         if (set[i][index].Equals(pattern)) return i;
      
      return -1;
   }

   /// <summary>
   /// Gives each of up to numberOfBars widths, starting at pointer, one digit for its module count.
   /// It stops early at the end of the array and returns an empty string when the references cannot
   /// be learned.
   /// </summary>
   protected string getPattern(int numberOfBars,bool movePointer,string[] allowedSet) {
      int p=pointer;
      string pattern="";
      // Signed difference between each width and its chosen reference; single-module and forced
      // widths keep zero, which excludes them from the adjustment below.
      double[] errors=new double[numberOfBars];
      int counter=0;
      
      if (!initializePatterns()) return "";
      
      for (int i=0;i<numberOfBars && p<barcode.GetLength(0);i++) {

         if (movePointer)
           pointer++;

         double val=barcode[p];

         double[] ref_patterns=knownBarPatterns;

         // The parity of the absolute index selects the reference set, so bars must sit at even
         // indices.
         if (p%2==1)
            ref_patterns=knownSpacePatterns;

         if (val<=ref_patterns[1]) {
            pattern+="1";
            counter++;
         }
         else

         if (val>ref_patterns[maxModuleSize]) {
            pattern+=maxModuleSize;
            errors[i]=val-ref_patterns[maxModuleSize];
            counter+=maxModuleSize;
         }
         else

         if (barToFix1==p || barToFix2==p) {
            pattern+=distancesAlternative[p];
            errors[i]=0;
            counter+=distancesAlternative[p];
            distancesArray[p]=0;
         }
         else

         {

            // Each pass splits the gap between references j and j+1 at its midpoint (center1
            // equals center2); a width at or above it reads j+1, a width below it reads j. With
            // bar references 2, 4, 6, a width of 4.6 lies below the midpoint 5, so it reads 2 with
            // error 0.6, distance 0.4 and alternative 3.
            for (int j=1;j<maxModuleSize;j++) {
               double middlePoint=(ref_patterns[j+1]-ref_patterns[j])/2;
               double center1=ref_patterns[j+1]-middlePoint;
               double center2=ref_patterns[j]+middlePoint;


               if (val<=ref_patterns[j+1] && val >= center1) {
                  pattern+=(j+1);
                  errors[i] = val-ref_patterns[j+1];
                  counter=counter+j+1;

                  if (barToFix1==-1) {
                     distancesArray[p]=System.Math.Abs(val-center2);
                     distancesAlternative[p]=j;
                  }
                  break;
               }
               else
               if (val>=ref_patterns[j] && val<=center2) {
                  pattern+=j;
                  errors[i]=val-ref_patterns[j];
                  counter+=j;
                  if (barToFix1==-1) {
                     distancesArray[p]=System.Math.Abs(center1-val);
                     distancesAlternative[p]=j+1;
                  }
                  break;
               }
            }

         }


         p++;
      }

      //If the selected pattern is not valid try to swap a bar with a space or viceversa
      if (allowedSet.GetLength(0) >1) {
         // Each chosen position has its error zeroed and cannot be picked again, so the loop ends;
         // it also stops when no position qualifies, leaving a total that may still be wrong.
         while (counter!=modulesProCharacter) {

            //Missing Modules 
            int diff=modulesProCharacter-counter;
            int candidate=-1;

            for (int i=0;i<pattern.Length;i++) {
              if (errors[i] !=0) {
                 // Digits are read back one character at a time, so module counts must stay below
                 // 10.
                 int charVal=Convert.ToInt32(""+pattern[i]);


                 //Too many modules, one module can be removed
                 if (diff < 0 && charVal>1) {
                   bool candidateIsValid=true;

                   // Only the step that would make the total exactly modulesProCharacter must
                   // produce a pattern found in allowedSet; earlier steps are taken without that
                   // check.
                   if (counter-1==modulesProCharacter) {
                     if (!checkCandidatePattern(pattern,i,diff,allowedSet))
                        candidateIsValid=false;
                   }
                   if (candidateIsValid) {
                      if (candidate==-1)
                        candidate=i;
                      // For removal, the lowest signed error wins, meaning the width furthest
                      // below its reference.
                      if (errors[i]<errors[candidate])
                        candidate=i;
                   }
                 }
                 
                 //Too few modules, one module can be added
                 if (diff > 0 && charVal<maxModuleSize) {
                   bool candidateIsValid=true;
                   if (counter+1==modulesProCharacter) {
                     if (!checkCandidatePattern(pattern,i,diff,allowedSet))
                        candidateIsValid=false;
                   }
                   if (candidateIsValid) {
                      if (candidate==-1)
                        candidate=i;
                      // For addition, the highest signed error wins, meaning the width furthest
                      // above its reference.
                      if (errors[i]>errors[candidate])
                        candidate=i;
                   }
                 }




              }
            }

            if (candidate >=0) {
               int val=Convert.ToInt32(""+pattern[candidate]);
               errors[candidate]=0;
               if (diff>0) {
                  val++;
                  counter++;
               }
               else {
                  val--;
                  counter--;
               }
               // Splices in the adjusted digit; for example, "2113" with candidate 3 and diff
               // above zero becomes "2114".
               pattern=pattern.Substring(0,candidate)+val+pattern.Substring(candidate+1);
            }
            else
              break;

         }
      }


      return pattern;
      
   }


   /// <summary>
   /// Applies the same one-module change as getPattern to a local copy of the string and reports
   /// whether the result is in allowedSet; only the sign of diff matters.
   /// </summary>
   protected bool checkCandidatePattern(string pattern,int candidate,double diff,string[] allowedSet) {
   
     int val=Convert.ToInt32(""+pattern[candidate]);
     if (diff>0) {
        val++;
     } else {
       val--;
     }
     pattern=pattern.Substring(0,candidate)+val+pattern.Substring(candidate+1);
   
          
     return (getPatternIndex(allowedSet,pattern)!=-1);
      
   
   }
   
   /// <summary>
   /// Learns the references once from the guard widths. A width that differs from an already
   /// learned one for the same count by more than 50% (65% for a single module) rejects learning.
   /// For example, with 10 learned, 14 passes at 40%, while 16 fails at 60% unless it is a
   /// single-module width.
   /// </summary>
   protected bool initializePatterns() {
     
     if (initializedPatterns) return true;

     string patternString="";
     double[] pattern=null;


     if (startPatterns.GetLength(0)==1) {
        //This is a left to right barcode
        patternString=startPatterns[0];
        pattern=new double[patternString.Length];

        for (int i=0;i<patternString.Length;i++)
           pattern[i]=barcode[i];

     }else {
        //This is a right to left barcode
        patternString=endPattern;
        pattern=new double[patternString.Length];

        for (int i=0;i<patternString.Length;i++) {
           pattern[i]=barcode[barcode.GetLength(0)-patternString.Length+i];
        }
     }

     for (int i=0;i<patternString.Length;i++) {
        int val=Convert.ToInt32(""+patternString[i]);
        double[] ref_patterns=knownBarPatterns;

        if (i%2==1)
            ref_patterns=knownSpacePatterns;

        // The first width seen for a count becomes its reference; later widths only validate it
        // and are never averaged in.
        if (ref_patterns[val]==0)
           ref_patterns[val]=pattern[i];
        else {
           double point1=ref_patterns[val]-pattern[i];
           double percentOk=0.5;
           
           if (val==1)
              percentOk=0.65;

           if (System.Math.Abs(point1/ref_patterns[val])>percentOk) {
              return false;
           }
        }

        if (val>1 && ref_patterns[0]>0) {
           double point1=ref_patterns[val]-pattern[i]/ref_patterns[0];
           if (System.Math.Abs(point1/ref_patterns[val])>0.5) {
              return false;
           }
        }

     }


     completePattern();
     // Set only once learned, so after a false return later calls try again and fail as well.
     initializedPatterns=true;
     
     return true;

   }


   /// <summary>
   /// Fills zero references for two to four modules. unit is half the gap between the single-module
   /// space and bar widths when that gap exceeds 0.75, otherwise 0; it is subtracted on the bar
   /// side and added on the space side. For example, bar 3 and space 5 give unit 1, bars 7, 11, 15
   /// and spaces 9, 13, 17.
   /// </summary>
   private void completePattern() {
     double unit=knownSpacePatterns[1]-knownBarPatterns[1];
     if (System.Math.Abs(unit)>0.75)
         unit=unit/2;
      else
         unit=0;

      double[] ref_patterns=knownBarPatterns;
      // When three modules are known but two are not, two is placed halfway between one and three.
      if (ref_patterns[2]==0 && ref_patterns[3]>0)
         ref_patterns[2]=ref_patterns[1]+(ref_patterns[3]-ref_patterns[1])/2;


      if (ref_patterns[2]==0)
         ref_patterns[2]=(ref_patterns[1]+unit)*2-unit;

      if (ref_patterns[3]==0)
         ref_patterns[3]=(ref_patterns[1]+unit)*3-unit;

      // Four modules extend three by the one-to-two step.
      if (ref_patterns[4]==0)
         ref_patterns[4]=ref_patterns[3]+(ref_patterns[2]-ref_patterns[1]);






      ref_patterns=knownSpacePatterns;
      if (ref_patterns[2]==0 && ref_patterns[3]>0)
         ref_patterns[2]=ref_patterns[1]+(ref_patterns[3]-ref_patterns[1])/2;


      if (ref_patterns[2]==0)
         ref_patterns[2]=(ref_patterns[1]-unit)*2+unit;

      if (ref_patterns[3]==0)
         ref_patterns[3]=(ref_patterns[1]-unit)*3+unit;

      if (ref_patterns[4]==0)
         ref_patterns[4]=ref_patterns[3]+(ref_patterns[2]-ref_patterns[1]);


   }

   //Reset the pointer to the initial position
   protected void resetPointer() {
      // Clearing the learned references together with the pointer makes the next getPattern
      // relearn them.
      pointer=0;
      initializedPatterns=false;
      knownBarPatterns=new double[10];
      knownSpacePatterns=new double[10];
   }

   protected void addDebug(string s) {
     if (debug)
       Console.WriteLine(s);
   }

   protected bool endReached() {
      return pointer>=barcode.GetLength(0);

   }
   
   protected virtual void addToCode(string s) {
      // A literal tilde is written twice, which keeps it apart from the ~d sequences produced by
      // the integer overload.
      if (s.Equals("~"))
        code+="~";
      code+=s;
   }
   
   /// <summary>
   /// Writes the number as ~d followed by at least three digits: 7 gives ~d007, 42 gives ~d042, and
   /// 1234 stays ~d1234.
   /// </summary>
   protected void addToCode(int s) {
      string segment=""+s;
      if (segment.Length<3)
        segment="0"+segment;
      if (segment.Length<3)
        segment="0"+segment;
        
      code+="~d"+segment;

   }

   /// <summary>
   /// The base value 0 matches none of the Barcode1DReader flags; subclasses return their own.
   /// </summary>
   public virtual int getSymbology() {
      return 0;
   }


   private double getLeastSquares(int[] values) {

   int n=values.GetLength(0);
   int degree=1;

         RMatrix x=new RMatrix(n,degree+1);
         RMatrix y=new RMatrix(n,1);


         double minX=values[0];
         double maxX=values[0];

         for (int a=0;a<n;a++) {
              if (values[a]<minX)
                 minX=values[a];

              if (values[a]>maxX)
                 maxX=values[a];

              for (int b=0;b<=degree;b++)
                x.setValue(a,b,System.Math.Pow(values[a],b));

              y.setValue(a,0,values[a]);
         }

   RMatrix xt=x.transpose();
   RMatrix prem=xt.mult(x);
   RMatrix c=prem.invert().mult(xt).mult(y);
   
   double extrapolatedPoint1=c.getValue(0,0);
   double slope=c.getValue(1,0);
   double x1=values[0];
   int point1=(int)System.Math.Round(extrapolatedPoint1+x1*slope);
   
   double x2=values[n-1];
   int point2=(int)System.Math.Round(extrapolatedPoint1+x2*slope);
   return point1;
  }

}

}
