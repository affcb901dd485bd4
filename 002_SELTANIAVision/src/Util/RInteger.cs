/*
 * Holds one int fixed at construction, read back through intValue.
 */
namespace SELTANIA.Vision.Util
{
    public class RInteger
    {
        int ivalue = 0;
        public RInteger (int i)
        { 
            ivalue=i;
        }
        public int intValue ()
        {
            return ivalue;
        }
    }
}
