/*
 * Puts lower-case method names over ArrayList, most of them forwarding to one ArrayList member, so
 * callers use these names on an ordinary ArrayList.
 */
using System.Collections;
namespace Progress.Common.Util
{
	public class Vector : System.Collections.ArrayList
	{
		public void addElement(System.Object obj)
		{
			this.Add(obj);
		}

		public int size()
		{
			return this.Count;
		}

		public System.Object elementAt(int i)
		{
			return this[i];
		}

		public void removeAllElements()
		{
			this.Clear();
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException on an empty list, through the ArrayList indexer.
		/// </summary>
		public System.Object firstElement()
		{
			return this[0];
		}

		public void removeElementAt(int i)
		{
			this.RemoveAt(i);
		}

		public bool isEmpty()
		{
			if(this.Count == 0)
				return true;
			else
				return false;
		}

		public System.Collections.IEnumerator elements()
		{
			return this.GetEnumerator();
		}
	}
}
