using System;

namespace SELTANIA.Vision.Util
{
  // This class is used for providing central information about properties such as debugging.
  public class SystemProperties
  {
    // --------------------------------------------
    // supported properties
    // --------------------------------------------
    private static bool bDebug = false;

    // --------------------------------------------
    // getters and setters
    // --------------------------------------------
    public static bool getDebug() 
    { 
      return bDebug;
    }

    public static void setDebug( bool b)
    { 
      bDebug = b;
    }

    // Test whether further parameters are assigned to the application.
    public static void registerAppArgs(String[] a) 
    { 
      for( int i = 0; i < a.GetLength( 0); i++)
      {
        if( a[ i].Equals( "-debug"))
          SystemProperties.setDebug( true);
      }
    }
    
    // ..............................
    // Properties
    // ..............................
    public static String getProperty( String name, String def)
    {
      try
      {
        String s = Environment.GetEnvironmentVariable( name);
        if( s == null)
          return def;
        // An empty variable counts as unset and also returns the default.
        if( s.Length == 0)
          return def;
        return s;
      }
      catch( Exception)
      {
        return def;
      }
    }

    // Sets the property for this process; getProperty reads it back from the environment.
    public static void setProperty( String name, String value)
    {
      Environment.SetEnvironmentVariable( name, value);
    }
  }
}
