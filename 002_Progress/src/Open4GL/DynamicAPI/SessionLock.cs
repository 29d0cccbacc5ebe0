using System;
using System.Collections;
using System.Threading;
using Progress.Open4GL.Exceptions;
namespace Progress.Open4GL.DynamicAPI
{
	
	internal class SessionLock
	{
		virtual internal string Name
		{
			get
			{
				return name;
			}
			
		}
		private bool locked;
		private System.String name;
		private Hashtable table;
		private ArrayList delayedRequests;
		private Session session;
		private Tracer tracer;
		private void  InitBlock()
		{
			tracer = RunTimeProperties.tracer;
		}
		
		internal SessionLock(Session s)
		{
			InitBlock();
			session = s;
			table = new Hashtable();
			locked = false;
			delayedRequests = null;
		}
		
		internal virtual void  interruptWaiters()
		{
			lock (this)
			{
				tracer.print("   STOP: In interruptWaiters().");
				System.Collections.IEnumerator waiters = table.Keys.GetEnumerator();
				while (waiters.MoveNext())
				{
					tracer.print("   STOP: interruptWaiters() - interrupt a waiter ");
					((System.Threading.Thread) waiters.Current).Interrupt();
				}
			}
		}
		
		/// <summary>
		/// Queue up a lock request.
		/// If the session is locked and a request is given (and noWait is false),
		/// the request is queued and sent when the lock is released.
		/// </summary>
		/// <param name="noWait">Whether to return immediately instead of waiting
		/// if the session is already locked.</param>
		/// <param name="n">The name to associate with the lock owner.</param>
		/// <param name="request">encapsulates a request for the AppServer. May be null.</param>
		/// <returns>0 if the caller is not the owner of the lock.
		/// 1 if the caller is the owner of the lock.
		/// 2 if the given request was queued.</returns>
		internal virtual int lockQueue(bool noWait, System.String n, DelayedRequest request)
		{
			return lock0(noWait, n, request);
		}
		
		
		
		/// <summary>
		/// Synchronously lock a resource shared by multiple threads.
		/// </summary>
		internal virtual bool aLock(bool noWait, System.String n)
		{
			// With a null request lock0 never returns QUEUED, so the exception branch covers only
			// an unexpected code.
			int ret = lock0(noWait, n, null);
			if (ret == LOCKED)
				return true;
			else if (ret == NOT_LOCK_OWNER)
				return false;
			else
				throw new Open4GLError();
		}
		
		
		private void  addDelayedRequest(DelayedRequest request)
		{
			if (delayedRequests == null)
				delayedRequests = new ArrayList();
			delayedRequests.Add(request);
		}
		
		private void  sendDelayedRequests()
		{
			if (delayedRequests == null || delayedRequests.Count == 0)
				return ;

            IEnumerator e = delayedRequests.GetEnumerator();
			while (e.MoveNext())
				((DelayedRequest) e.Current).sendRequest(session);
			delayedRequests.RemoveRange(0, delayedRequests.Count);
		}
		
		private int lock0(bool noWait, System.String n, DelayedRequest request)
		{
			lock (this)
			{
				// Loop rather than a single check: PulseAll in unLock wakes every waiter, and only
				// the first to reacquire the monitor finds locked false; the rest wait again.
				while (locked)
				{
					
					// A request with noWait false is queued instead of blocking; with noWait true
					// it gets NOT_LOCK_OWNER like any other caller.
					if (request != null && !noWait)
					{
						// Can't wait synchronously.  Just queue up the request.
						addDelayedRequest(request);
						return QUEUED;
					}
					
                    if (noWait)
						return NOT_LOCK_OWNER;


                    try
					{
                        System.Object tempObject;
                        // The waiting thread is recorded so interruptWaiters can find and
                        // interrupt it; the finally block removes it whether it was pulsed or
                        // interrupted.
                        tempObject = SupportClass.PutElement(table, Thread.CurrentThread, (System.Int32) 0);
                        System.Threading.Monitor.Wait(this);
                    }
                    catch (ThreadInterruptedException tie)
                    {
                        throw tie;
                    }
					finally
					{
						System.Object tempObject2;
						tempObject2 = Thread.CurrentThread;
						System.Collections.Hashtable tempHashtable = this.table;
						tempHashtable.Remove(tempObject2);
					}
				}
				
				locked = true;
				name = n;
				return LOCKED;
			}
		}
		
		internal virtual bool isLocked()
		{
			return locked;
		}
		
		internal virtual void  unLock()
		{
			lock (this)
			{
				// Queued requests go out while the monitor is still held and before locked is
				// cleared, so no waiter can take the lock ahead of them.
				sendDelayedRequests();
				locked = false;
				// notify ANY waiters that the lock is available.
				System.Threading.Monitor.PulseAll(this);
			}
		}
		
		
        internal const int NOT_LOCK_OWNER = 0;
        internal const int LOCKED = 1;
        internal const int QUEUED = 2;
    }
}
