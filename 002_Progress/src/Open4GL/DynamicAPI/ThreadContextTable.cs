/*
 * Keeps one value per thread in a Hashtable keyed by the Thread object.
 */
namespace Progress.Open4GL.DynamicAPI
{
	using System;
	
	class ThreadContextTable
	{
		private System.Collections.Hashtable table;
		private int cleanUpThreshhold;
		private bool noContext_Renamed_Field;

		internal ThreadContextTable(int threshold)
		{
			table = new System.Collections.Hashtable();
			cleanUpThreshhold = threshold;
		}

		/// <summary>
		/// Once the table holds threshold entries or more, entries of threads that have finished
		/// are dropped before the new value is stored. If all those threads are still alive, the
		/// size stays at the threshold and every later put rescans the table.
		/// </summary>
		internal virtual void  put(System.Object val)
		{
			if (!(table.Count < cleanUpThreshhold))
				cleanUp();
			SupportClass.PutElement(table, System.Threading.Thread.CurrentThread, new ThreadContext(val));
		}
		
		/// <summary>
		/// Values are wrapped in ThreadContext, so a stored null can be told apart from a missing
		/// entry. noContext() reports which case the most recent get hit, whichever thread made
		/// that call.
		/// </summary>
		internal virtual System.Object get()
		{
			noContext_Renamed_Field = false;
			ThreadContext tc = (ThreadContext) table[(System.Object) System.Threading.Thread.CurrentThread];
			if (tc == null)
			{
				noContext_Renamed_Field = true;
				return null;
			}
			else
				return tc.Val;
		}
		
		internal virtual void  cleanUp()
		{
			System.Collections.Hashtable newTable = new System.Collections.Hashtable();
			System.Collections.IEnumerator enu = (System.Collections.IEnumerator) (table.Keys.GetEnumerator()); 
			while (enu.MoveNext())
			{
				System.Threading.Thread thread = (System.Threading.Thread) enu.Current;
				if (thread.IsAlive)
				{
					System.Object key = thread;
					ThreadContext context = (ThreadContext) table[key];
					SupportClass.PutElement(newTable, thread, context);
				}
			}
			table.Clear();
			table = newTable;
		}
		
		internal virtual bool noContext()
		{
			return noContext_Renamed_Field;
		}
		
		internal class ThreadContext
		{
			internal virtual System.Object Val
			{
				get
				{
					return aValue;
				}
				
			}
			internal System.Object aValue;
			
			internal ThreadContext(System.Object v)
			{
				aValue = v;
			}
		}
	}
}
