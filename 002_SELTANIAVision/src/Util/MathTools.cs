/*
 * This class contains unused legacy sourcecode, developed during the development process.
 * However, those methods can be handy.
 */
namespace SELTANIA.Vision.Util
{
    public class MathTools
    {

        /// <summary>
        /// Degrees to radians by pi/180; toDegrees divides by the same factor so the two
        /// round-trip.
        /// </summary>
        public static double toRadians (double d)
        {
            return d * (System.Math.PI / 180);		//2*M_PI = 360 deg
        }

        public static double toDegrees (double r)
        {
            return r / (System.Math.PI / 180);
        }
    }
}
