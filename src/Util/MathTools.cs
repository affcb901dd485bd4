/*
 * Converts angles between degrees and radians: 180 degrees gives Math.PI.
 */
using System;

namespace SELTANIA.Vision.Util
{
  public class MathTools
  {
    public static double toRadians( double d)
    {
      return Math.PI/180*d;
    }
    public static double toDegrees( double r)
    {
      return r/(Math.PI/180);
    }
  }
}
