/*
 * Holds a single int set at construction so it can be kept as an object and read back.
 */
namespace SELTANIA.Vision.Util
{
  public class RInteger
  {
    // ---------------------------------------------
    // Basic
    // ---------------------------------------------
    private int ivalue = 0;

    public RInteger( int i)
    {
      ivalue = i;
    }

    public int intValue()
    {
      return ivalue;
    }
  }
}
