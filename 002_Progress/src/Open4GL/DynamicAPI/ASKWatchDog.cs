/*
 * Keeps one shared watchdog for all registered sessions and pings them on a timer. The first
 * register call creates the singleton, and its constructor starts a WatchDog that calls watchEvent
 * back on this object. Each watchEvent asks every listed session to run its ASK ping handling.
 * Deregistering the last session stops the timer and drops the singleton, so a later register
 * builds a new one. s_watchDogLock guards the singleton reference and the session list's own lock
 * guards its contents.
 */
using System;
using System.Collections;
using Progress.Common.EhnLog;
using Progress.Common.Util;
using Progress.Open4GL.DynamicAPI;

namespace Progress.Open4GL.DynamicAPI
{
    public class ASKWatchDog : IWatchable
	{
		public static int INITIAL_LIST_SIZE = 10;
		public static int DEF_TIMEOUT = 3000;

		private static Object s_watchDogLock = new Object();
		private static ASKWatchDog s_watchDog = null;
			
		private ArrayList m_sessionList;

		private IAppLogger m_log;

		private WatchDog m_watchDog;

		public static void register (Session session)
		{
			lock (s_watchDogLock)
			{
				// The pool name comes from whichever session registers first.
				if (s_watchDog == null)
					s_watchDog = new ASKWatchDog (
					    session.ToString (),
						RunTimeProperties.tracer,
						INITIAL_LIST_SIZE);
				s_watchDog.registerSession (session);
			}
		}

		public static void deregister (Session session)
		{
			lock (s_watchDogLock)
			{
				if (s_watchDog != null)
				{
					s_watchDog.deregisterSession (session);
					if (s_watchDog.empty ())
					{
						s_watchDog.stopWatchDog ();
						// Clearing the reference makes the next register create a fresh instance
						// with a new WatchDog.
						s_watchDog = null;
					}
				}
			}
		}

		public static void stop ()
		{
			if (s_watchDog != null)
				s_watchDog.stopWatchDog ();
		}

		protected ASKWatchDog (
			string poolName,
			IAppLogger log,
			int initialListSize)
		{
			m_sessionList = new ArrayList (initialListSize);
			m_log = log;

			m_watchDog = new WatchDog (
				poolName,
				this,
				DEF_TIMEOUT,
				WatchDog.DEF_PRIORITY,
				log);
			m_watchDog.Start ();
		}

		private ASKWatchDog registerSession (Session session)
		{
			if (session == null)
				throw new ArgumentNullException ("Session reference is null");

			lock (m_sessionList)
			{
				foreach (Session s in m_sessionList)
				{
					// The cast makes this a reference comparison, so the same session object is
					// added at most once.
					if ((object)s == session)
					{
						RunTimeProperties.tracer.print (session.ToString () + " is already registered.", 4);
						return this;
					}
				}
				
				m_sessionList.Add (session);
			}

			return this;
		}

		private void deregisterSession (Session session)
		{
			lock (m_sessionList)
			{ 
				m_sessionList.Remove (session);
			}
		}

		private void stopWatchDog ()
		{
			// Stopping is requested by setting the WatchDog interval to zero.
			m_watchDog.Interval = 0;
		}

		private bool empty ()
		{
			bool ret;
			lock (m_sessionList)
			{
				ret = m_sessionList.Count == 0;
			}
			return ret;
		}

		public void watchEvent ()
		{
			try
			{
				foreach(Session session in m_sessionList)
				{
					checkSession (session);
				}
			}
			catch (Exception ex)
			{
				RunTimeProperties.tracer.print (
					"ASKWatchDog caught exception: " + ex + " (" + ex.Message + ")", 3);
				RunTimeProperties.tracer.print (ex, 4);
			}
		}

		private void checkSession (Session session)
		{
			session.manageASKPingRequest ();
		}
	}
}
