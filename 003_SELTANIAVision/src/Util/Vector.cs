/*
 * Wraps ArrayList under Java-style method names. Each method maps directly onto the indexer, Add,
 * Insert, Count or Clear, so out-of-range indexes throw as they do in ArrayList.
 */
using System;
using System.Collections;

namespace SELTANIA.Vision.Util {
	public class Vector : ArrayList{
	
		public object elementAt(int i) {
			return this[i];
		}
		public void setElementAt(object o, int i) {
			this[i]= o;
		}
		public void addElement(Object o) {
			this.Add(o);
		}
		public void addElement(int position ,Object o) {
			this.Insert(position,o);
		}
		public int size() {
			return this.Count;
		}
		public void removeAllElements() {
			this.Clear();
		}
		
		
	}
} // namespace
