/*
 * This class contains unused legacy sourcecode, developed during the development process.
 * However, those methods can be handy.
 */
namespace SELTANIA.Vision.Util
{
    public class MathTools
    {

        /// <summary>
        /// Degrees to radians by a fixed factor; toDegrees divides by the same one so the two
        /// round-trip.
        /// </summary>
        public static double toRadians (double d)
        {
            return d * 0.01745277777777778;		//2*M_PI = 360 deg
        }

        public static double toDegrees (double r)
        {
            return r / 0.01745277777777778;
        }
    }
}
