/*
 * Wraps ArrayList with vector-style names. elementAt and setElementAt use the indexer and throw on
 * an out-of-range index, addElement appends or inserts at a position, and size reads Count.
 */
using System;
using System.Collections;

namespace SELTANIA.Vision.Util
{
    public class Vector : ArrayList
    {
        public Object elementAt (int i)
        { 
            return base [i];
        }

        public void setElementAt (Object o, int i)
        {
            base [i] = o;
        }

        public void addElement (Object o)
        {
            base.Add (o);
        }

        public void addElement (int position, Object o)
        {
            base.Insert (position, o);
        }

        public int size ()
        {
            return base.Count;
        }

        public void removeAllElements ()
        {
            base.Clear ();
        }   
    }
}
