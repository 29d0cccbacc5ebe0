/*
 * Runs a loop that sleeps for interval milliseconds and then calls watchEvent on an IWatchable,
 * logging when it starts and ends. The loop ends once interval is zero or negative. An exception
 * from the sleep or from watchEvent is logged and sets interval to 0, so one failure stops all
 * later checks.
 */
namespace Progress.Common.Util
{
	using System;

	// Keep alive checking thread
	public class WatchDog : SupportClass.ThreadClass
	{
		public static int DEF_PRIORITY = 3;

		internal String     threadname;
		internal IWatchable watcher;
		internal long       interval;
		internal int        priority;
		internal Progress.Common.EhnLog.IAppLogger log;

		public virtual String Threadname
		{
			get
			{
				return new String(threadname.ToCharArray());
			}
		}

		public virtual long Interval
		{
			set
			{
				lock (this)
				{
					interval = value;
				}
			}

			get
			{
				lock (this)
				{
					return interval;
				}
			}
		}

		// Constructor -----------------------------------------------------------
		public WatchDog(String threadname,
			IWatchable watcher,
			long interval,
			int  priority,
			Progress.Common.EhnLog.IAppLogger log)
		{
			// A null threadname throws here, because ToCharArray is called on it before any field
			// is set.
			this.threadname = new String(threadname.ToCharArray());
			this.watcher = watcher;
			this.interval = interval;
			this.priority = priority;
			this.log = log;
			Name = threadname;
			IsBackground = true;
		}
		/// <summary>
		/// Uses DEF_PRIORITY and a new AppLogger for the missing arguments.
		/// </summary>
		public WatchDog(String threadname,
			IWatchable watcher,
			long interval) : this(threadname, watcher, interval, DEF_PRIORITY,
				(Progress.Common.EhnLog.IAppLogger)new Progress.Common.EhnLog.AppLogger())
		{
		}
		public WatchDog(String threadname,
			IWatchable watcher,
			long interval,
			Progress.Common.EhnLog.AppLogger log) : 
			this(threadname, watcher, interval, DEF_PRIORITY, (Progress.Common.EhnLog.IAppLogger)log)
		{
		}

		// Thread execution (main);
		override public void Run()
		{
			// The int is cast straight to ThreadPriority, so the default 3 gives AboveNormal.
			System.Threading.Thread.CurrentThread.Priority = (System.Threading.ThreadPriority)priority;
			log.ehnLogWrite(2,
				4,
				"watchdog",
				"start",
				"watchdog thread "+threadname+" started.");
			// Interval is checked before each sleep, so a value of zero or less written through
			// Interval stops the loop only after the current sleep and watchEvent call.
			while (interval > 0)
			{
				try
				{
					System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(interval));
					watcher.watchEvent();
				}
				catch (System.Exception threadex)
				{
					log.ehnLogWrite(2,
						4,
						"watchdog",
						"end",
						"watchdog thread "+threadname+" exception= "+threadex);
					interval = 0;
				}
			} // while (interval > 0);
			log.ehnLogWrite(2,
				4,
				"watchdog",
				"end",
				"watchdog thread "+threadname+" done.");
		} // Thread run()
	} // class WatchDog
}
