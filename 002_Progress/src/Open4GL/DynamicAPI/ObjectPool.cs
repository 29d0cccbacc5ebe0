using System;
using Progress.Java.Util;
using Progress.Common.EhnLog;


namespace Progress.Open4GL.DynamicAPI 
{
	///	<summary>
	/// Basic	ObjectPool	Implementation	with	waiters	capability
	/// 
	/// It	maintains	a	wait	queue	that	can	be	checked	upon	call	of	release	() method
	/// If	a	'good'	object	is	reliquinshed	back	to	the	pool	and	there	are	entries	in	the
	/// wait	queue,	an	ObjectHolder	is	popped	and	the	object	assigned;	the	waiter	is	then
	/// woken	via	Monitor.Pulse().	Note	that	the	pool	feeds
	/// the waiter	queue	 fairly	 -	 the	first	object	 in,	 is	 the	first	object	out.
	///	</summary>
	///	<seealso cref="Progress.Java.Util.LinkedList"/>
	///	<seealso cref="Progress.Common.EhnLog.IAppLogger"/>
	public abstract class ObjectPool
	{

		/// <summary>
		/// Passing 0 to reserve() returns whatever findAvailableObject() gave, possibly null,
		/// without joining the wait queue.
		/// </summary>
		public const long CHECK_NO_WAIT = 0;
		/// <summary>
		/// -1 turns into long.MaxValue milliseconds in waitForObject(); any other timeout is read
		/// as seconds.
		/// </summary>
		public static long WAIT_FOREVER = -1;

		/// <summary>
		/// Waiting container that holds a specific object
		/// </summary>
		public class ObjectHolder {
			private ObjectPool enclosingInstance;

			private void InitBlock(ObjectPool enclosingInstance) {
				this.enclosingInstance = enclosingInstance;
			}
			/// <summary>
			/// Gets and Sets the held Object
			/// </summary>
			public virtual object Object {
				get {
					return m_holder;
				}
				
				set {
					m_holder = value;
				}
				
			}
			private object m_holder;
			private int m_id;
			private string m_waiter;
			private bool m_cancelled;
			public ObjectPool Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}

			/// <summary>
			/// Default Constructor - Initializes all instance fields for specifc Waiter
			/// </summary>
			/// <param name="enclosingInstance">Enclosing Class, actually.
			/// </param>
			public ObjectHolder(ObjectPool enclosingInstance) {
				InitBlock(enclosingInstance);
				m_holder = null;
				// This id is used only by ToString(), which pads it to six digits through fmt6.
				// Hash codes can repeat, so it is not a unique key.
				m_id = GetHashCode();
				// The thread name may be null, and ToString() prints it as it is.
				m_waiter = System.Threading.Thread.CurrentThread.Name;
				m_cancelled = false;
			}

			/// <summary>
			/// stringized version
			/// </summary>
			/// <returns> holder string version of state, consisting of:
			///	<list type="number">
			/// <item>id using special format - 6 digit sequence, zero filled (i.e. '000001')</item>
			/// <item> the thread holding the Object (might return null, make sure to check for null yourself!)</item>
			/// <item> the Object that container is currently holding - please note: this cna return
			/// 'null' if a problem occured retrieving an appropriate Object</item>
			///</list>
			/// </returns>
			public override string ToString() {
				string buf = "<holder-" + fmt6.FormatLong(m_id) + "|" + m_waiter + "|" + m_holder + ">";
				return buf.ToString();
			}

			/// <summary>
			/// Empty Object Container Status Poll
			/// </summary>
			/// <returns> boolean status of an empty {@code object} 
			/// container</returns>
			public virtual bool isEmpty() {
				return m_holder == null;
			}
			
			public virtual bool isCancelled() {
				return m_cancelled;
			}
			/// <summary>
			/// Clearing the object and setting the flag makes waitForObject() leave its loop.
			/// cancelAllWaiters() calls this while holding the holder's lock.
			/// </summary>
			public virtual void  cancel() {
				m_holder = null;
				m_cancelled = true;
			}
		}

		
		/// <summary>
		/// Poll service for current queue status and object counts
		/// </summary>
		public class ObjectPoolStats {
			private ObjectPool enclosingInstance;

			private void  InitBlock(ObjectPool enclosingInstance) {
				this.enclosingInstance = enclosingInstance;
			}
			/// <summary>
			/// Copy of count of waiters in the queue
			/// </summary>
			/// <returns> int
			/// </returns>
			virtual public int NumObjects
			{
				get
				{
					return numObjects;
				}
				
			}
			/// <summary>
			/// Copy of max count of waiters recorded 
			/// </summary>
			/// <returns> int
			/// </returns>
			virtual public int MaxObjects
			{
				get
				{
					return maxObjects;
				}
				
			}
			private int numObjects;
			private int maxObjects;
			public ObjectPool Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}

			/// <summary>
			/// Default constructor - initialize all pool stats
			/// </summary>
			/// <param name="enclosingInstance">enclosing pool
			/// </param>
			/// <param name="numObjects">number of objects
			/// </param>
			/// <param name="maxObjects">max number of waiters
			/// </param>
			public ObjectPoolStats(ObjectPool enclosingInstance, int numObjects, int maxObjects) {
				InitBlock(enclosingInstance);
				this.numObjects = numObjects;
				this.maxObjects = maxObjects;
			}
		}
		private Progress.Java.Util.List m_waitQueue;
		private Progress.Common.EhnLog.IAppLogger m_log;
		private int m_maxWaiters;


		/// <summary>
		/// Protected pool initializer; subclasses MUST call this base constructor
		/// using super ({@link IAppLogger logger})
		/// </summary>
		/// <param name="log">application logger
		/// </param>
		protected ObjectPool(IAppLogger log)
		{
			
			m_waitQueue = new LinkedList();
			m_log = log;
			m_maxWaiters = 0;
		}

		/// <summary>
		/// Default formatter for front-end logging
		/// </summary>
		private static Progress.Java.Text.DecimalFormat fmt6 = new Progress.Java.Text.DecimalFormat("000000");

		
		
		/// <summary>
		/// Executes call to respective object finder, 
		/// based on current object pool attributes that
		/// uniquely identify the object's class. Also checks
		/// null reference condition.
		/// </summary>
		/// <returns> finder method return status that could
		/// be a valid reference or null
		/// </returns>
		public abstract object findAvailableObject();
		
		
		/// <summary>
		/// Puts the <tt>obj</tt> in this available object containment graph
		/// for anyone to check out as needed.
		/// </summary>
		/// <param name="obj">- objext to be inserted into pool
		/// </param>
		public abstract void  makeObjectAvailable(object obj);

		
		
		
		/// <summary>
		/// Obtain statistics about the state of the apppool
		/// </summary>
		public virtual ObjectPoolStats SummaryStats {
			get {
				lock(this) {
					ObjectPoolStats stats = new ObjectPoolStats(this, m_waitQueue.size(), m_maxWaiters);
					return stats;
				}
			}
		}

		/// <summary>
		/// Check for an available Object, and if one is immediately available, remove it
		/// from consideration and make it available to the caller program.
		/// </summary>
		/// <param name="secTimeout">- timeout in seconds to wait for an available Object
		/// </param>
		/// <returns>- Object to be checked out to the caller
		/// </returns>
		public virtual object reserve(long secTimeout) {
			object obj;
			// render this entire method synchronized when accessing
			// object attribute while shifting object ownership
			//
			ObjectHolder oHolder;
			// The failed find and the enqueue happen under one pool lock. Otherwise a release() in
			// between could put its object back into the pool while this caller goes on waiting.
			lock(this) {
				obj = findAvailableObject();
				if (obj != null || secTimeout == CHECK_NO_WAIT)
					return obj;
				
				// no objects available - add ourselves to the wait queue
				// and wait for an Object to be given to us
				oHolder = new ObjectHolder(this);
				m_waitQueue.add(oHolder);
			}
			// The wait runs outside the pool lock so release() and cancelAllWaiters() can take
			// that lock and fill or cancel this holder.
			waitForObject(oHolder, secTimeout);
			if (!oHolder.isEmpty()) {
				obj = oHolder.Object;
			} else {
				// This is re-checked under the pool lock because release() may have filled the
				// holder after the wait ended. A still-empty holder is taken out of the queue so
				// no later release() hands an object to a caller that has left.
				lock(this) {
					
					// the holder is still empty here if we have hit
					// a timeout condition or the waiter was cancelled
					if (oHolder.isEmpty())
						removeWaiter(oHolder);
					
					// This is null after a timeout or a cancel.
					obj = oHolder.Object;
				}
			}
			return obj;
		}
		

		/// <summary>
		/// Return an object to the pool, if there are waiters in the
		/// wait queue, give the waiter the object and wake it up.
		/// </summary>
		/// <param name="obj">- Object to release
		/// </param>
		public virtual void  release(object obj) {
			// Waiters are served first in, first out. An object handed to a waiter never passes
			// through makeObjectAvailable().
			lock(this) {
				// if we don't have any waiters, just add it back to the collection
				if (m_waitQueue.size() == 0) {
					makeObjectAvailable(obj);
				} else {
					// remove 1st guy from the list
					ObjectHolder holder = (ObjectHolder) m_waitQueue.remove(0);
					// The object is set and the pulse sent under the holder lock, and the waiter
					// tests isEmpty() under that same lock, so the pulse cannot fall between its
					// test and its wait. Locks are taken pool first, then holder; waitForObject()
					// takes only the holder.
					lock(holder) {
						holder.Object = obj;
						System.Threading.Monitor.Pulse(holder);
					}
				}
			}
		}

		/// <summary>
		/// cancels any existing waiters
		/// </summary>
		public void  cancelAllWaiters() {
			// Every queued holder is emptied, flagged and woken, so each pending reserve() returns
			// null.
			lock(this) {
				while (m_waitQueue.size() > 0) {
					// remove 1st guy from the list
					ObjectPool.ObjectHolder holder = (ObjectPool.ObjectHolder) m_waitQueue.remove(0);
					lock(holder) {
						holder.cancel();
						System.Threading.Monitor.Pulse(holder);
					}
				}
			}
		}
		
		
		
		/// <summary>
		/// Waits for an object to be put into the Object Holder; this is called by anybody
		/// PERFORMING a reserve which discovered no object was available at the instantaneou
		/// status check
		/// </summary>
		/// <param name="holder">container of Object; when the Object is available, it is given with
		/// a Monitor.pulse( )
		/// </param>
		/// <param name="timeout">timeout in seconds
		/// </param>
		private void  waitForObject(ObjectHolder holder, long timeout) {
			lock(holder) {
				// to avoid possibly extensive date conversion calculations, and ensuing
				// explicit counter checks, using the long MAX instead of the minutes, e.g.
				timeout = timeout == WAIT_FOREVER?long.MaxValue:1000 * timeout;
				long wait = timeout;
				// Ticks since year 1, minus the offset of 1970, divided by 10000 ticks per
				// millisecond. Only differences between two readings are used.
				long before = (DateTime.Now.Ticks - 621355968000000000L) / 10000;
				while (holder.isEmpty()) {
					try {
						// Monitor.Wait takes an int, so waits are capped at int.MaxValue ms (about
						// 24.8 days). The loop waits again for the rest, so WAIT_FOREVER keeps
						// looping.
						System.Threading.Monitor.Wait(holder, (int) Math.Min(wait, int.MaxValue));
					} catch (System.Exception) {
					}
					
					// check if cancelled
					if (holder.isCancelled()) {
						break;
					}
					
					// if holder is empty, possibly timed out
					if (holder.isEmpty()) {
						// After a wakeup with no object, only the remaining time is waited. For
						// example, a 5000 ms timeout woken at 2000 ms waits another 3000 ms.
						long now = (DateTime.Now.Ticks - 621355968000000000L) / 10000;
						long elapsed = now - before;
						if (elapsed < timeout) {
							wait = timeout - elapsed;
						} else {
							break;
						}
					} else {
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called when a waitForObject timeout has occured; returns all
		/// constituents representing that waiter back to a lazy state for
		/// reuse
		/// </summary>
		/// <param name="holder">the waiter to remove</param>
		private void  removeWaiter(ObjectHolder holder) {
			// Runs under the pool lock from reserve(). The index is -1 when release() or
			// cancelAllWaiters() already took the holder off the queue.
			int index = m_waitQueue.indexOf(holder);
			if (index != - 1)
				m_waitQueue.remove(index);
		}
	}
}
