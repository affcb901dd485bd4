using System;


/*
 * This class represents a set of functions that allow debugging of the code.
 * You can use this functions if you need to debug.
 */
namespace SELTANIA.Vision.Util
{
    public class SystemProperties
    {
        /// <summary>
        /// Static, so debug mode is shared process-wide.
        /// </summary>
        static bool bDebug = false;

        public static bool getDebug ()
        {
            return bDebug;
        }

        public static void setDebug (bool b)
        {
            bDebug = b;
        }

        /// <summary>
        /// Only an exact "-debug" argument turns debug on; nothing here turns it off.
        /// </summary>
        public static void registerAppArgs (String[] a)
        {
            for (int i = 0; i < a.GetLength (0); i++)
                if (a [i].Equals ("-debug"))
                    setDebug (true);
        }
	
        /// <summary>
        /// Null, empty or unreadable environment variables all give the default.
        /// </summary>
        public static string getProperty (String name, String def)
        {
            try {
                string result = Environment.GetEnvironmentVariable (name);
                if (result == null)	return def;
                if (result.Length == 0) return def;
                return result;
            }
            catch (Exception) {
                return def;
            }
        }

    }
}
