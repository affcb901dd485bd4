/*
 * Holds one double fixed at construction, read back through doubleValue.
 */
namespace SELTANIA.Vision.Util
{
    public class RDouble
    {
        double dvalue = 0;
        public RDouble (double d)
        { 
            dvalue=d;
        }
        public double doubleValue ()
        {
            return dvalue;
        }
    }
}
