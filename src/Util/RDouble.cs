/*
 * Holds a single double set at construction so it can be kept as an object and read back.
 */
namespace SELTANIA.Vision.Util
{
  public class RDouble
  {
    // ---------------------------------------------
    // Basic
    // ---------------------------------------------
    private double dvalue = 0;

    public RDouble( double d)
    {
      dvalue = d;
    }

    public double doubleValue()
    {
      return dvalue;
    }
  }
}
