/*
 * Adapts an IAppLogger into a trace facility with its own on/off switch. The constructor installs
 * a display logger. A startTrace overload swaps in a file logger, another display logger or a
 * logger supplied by the caller. endTrace closes the logger and installs a default AppLogger.
 * print writes only while tracing is on and the level check passes. The IAppLogger and IEhnLog
 * members forward straight to m_log, and they drop the call or return false, null or 0 when m_log
 * is null. m_execEnvID, m_subsystemID and m_dest are shared by the print calls.
 */
namespace Progress.Open4GL.DynamicAPI
{
   using System;
   using Progress.Common;
   using Progress.Common.EhnLog;

   /// <summary>  This class implements ProMessenger4J's original debugging mechanism.
   /// 
   /// </summary>
   /// <seealso cref="ProMessenger4J">
   /// </seealso>
   [Serializable]
   public class Tracer : IAppLogger, IEhnLog
   {
      /// <summary>
      /// Same value as LoggingLevel, which print compares its level argument against.
      /// </summary>
      internal int TraceLevel
      {
         get
         {
            return LoggingLevel;
         }
      }
      public virtual System.String ComponentId
      {
         get
         {
            return (m_log == null? null: m_log.ComponentId);
         }

         set
         {
            // The null check runs before the logger check, so a null id throws even when no logger
            // is set.
            if (value == null)
            {
               throw new System.NullReferenceException("Null component id names are not allowed.");
            }

            if (m_log != null)
               m_log.ComponentId = value;
         }
      }
      public virtual LogContext LogContext
      {
         get
         {
            return (m_log == null ? null : m_log.LogContext);
         }
      }
      /// <summary>
      /// Reads 0 while m_log is null, and writes are ignored in that case.
      /// </summary>
      public virtual int LoggingLevel
      {
         get
         {
            return (m_log == null? 0: m_log.LoggingLevel);
         }

         set
         {
            if (m_log != null)
               m_log.LoggingLevel = value;
         }
      }
      public virtual bool IsTracing
      {
         get
         {
            return m_isTracing;
         }
      }
      public virtual long LogEntries
      {
         get
         {
            return (m_log == null? 0: m_log.LogEntries);
         }
      }
	   /// <summary>  Version ID for the 4GL runtime.
	   /// </summary>
	   public const String O4GLRT_VERSIONID = "O4GLRT Version 11.7.0 (01/13/16)";
      /// <summary> default component ID used in MTrace
      /// </summary>
      public const System.String DEF_EXEC_ENV_ID = "O4GL ";
      /// <summary> default subsystem ID used in MTrace</summary>
      public const System.String DEF_SUBSYSTEM_ID = "Trace";
      /// <summary> trace levels of parameter handling and of every output value</summary>
      public const int PARAM = 3;
      public const int ALL_FIELD_VALUES = 4;

      /// <summary>  Logger instance to use
      /// </summary>
      private IAppLogger m_log;
      /// <summary>  Variable that keeps track of whether we are tracing
      /// </summary>
      private bool m_isTracing;
      /// <summary>
      /// The exec-env and subsystem IDs passed with each print. startTrace with a file name resets
      /// them to the defaults, and endTrace sets them to null.
      /// </summary>
      private System.String m_execEnvID;
      private System.String m_subsystemID;
      /// <summary>
      /// The destination that print(string) passes to ehnLogWrite. It is 1 after initDisplayLogger
      /// and 2 after a file logger or a caller-supplied logger is installed.
      /// </summary>
      private int m_dest;


      /// <summary>  Zero-arg constructor.  Defaults to logging to the standard output.
      /// </summary>
      public Tracer()
      {
         // The IDs must be set before initDisplayLogger, because it hands m_execEnvID to the new
         // logger. m_isTracing stays false, so print is silent until startTrace runs, although the
         // log forwarders already reach this logger.
         m_execEnvID = DEF_EXEC_ENV_ID;
         m_subsystemID = DEF_SUBSYSTEM_ID;

         initDisplayLogger("O4glDefault", 
            2);
      }
      
      /// <summary>
      /// These overloads default to a null file name, which gives a display logger, and to level 2.
      /// </summary>
      public virtual void startTrace()
      {
         startTrace(null, 2);
      }
      public virtual void startTrace(int level)
      {
         startTrace(null, level);
      }
      public virtual void startTrace(System.String fileName)
      {
         startTrace(fileName, 2);
      }
      
      /// <summary> Starts tracing to the named file.</summary>
      public virtual void startTrace(System.String fileName, int level)
      {
         // A logger that is currently tracing is closed before it is replaced. If tracing is off,
         // the old logger is replaced without logClose.
         if (m_isTracing && m_log != null)
         {
            m_log.logClose();
            m_isTracing = false;
         }

         m_execEnvID = DEF_EXEC_ENV_ID;
         m_subsystemID = DEF_SUBSYSTEM_ID;
         
         try
         {
            // A file logger is used only for a positive level and a non-empty name. A level of 0
            // or less, or a null or empty name, gives a display logger at the given level. In both
            // cases the entry types come from the PROGRESS.Session.LoggingEntryTypes property.
            if ((level > 0) && (fileName != null) && (fileName != ""))
            {
               m_log = new AppLogger(fileName, 1, level, 0L, 0,
                  RunTimeProperties.GetStringProperty("PROGRESS.Session.LoggingEntryTypes"),
						 m_execEnvID,   // ExeEnvID
                        "O4gl");		 // subsystem ID
               m_dest = 2;
            }
            else
               initDisplayLogger(
                  RunTimeProperties.GetStringProperty("PROGRESS.Session.LoggingEntryTypes"),
                     level);
         }
         catch (System.Exception)
         {
            // If creating the file logger throws, the failure is reported on standard error and
            // tracing continues through a display logger at the same level.
            System.Console.Error.WriteLine("cannot open file " + fileName + " for tracing");
            System.Console.Error.WriteLine("Trace messages will go standard error.");
            initDisplayLogger(
               RunTimeProperties.GetStringProperty("PROGRESS.Session.LoggingEntryTypes"),
                  level);
         }

         // Tracing is switched on in every branch, and the version line is written first at level
         // 1.
         m_isTracing = true;
         print(O4GLRT_VERSIONID, 1);
      }

      /// <summary> Traces through the given logger.
      /// </summary>
      public virtual void startTrace(IAppLogger log, int traceLevel,
            System.String componentID, System.String subsystemID)
      {
         // Replaces m_log without closing the previous logger. print later calls m_log without a
         // null check, so log is expected to be non-null. The LoggingLevel assignment forwards
         // traceLevel to the new logger.
         m_log = log;
         LoggingLevel = traceLevel;
         m_execEnvID = componentID;
         m_subsystemID = subsystemID;
         m_dest = 2;
         m_isTracing = true;
      }

      /// <summary> Convenience Method to write a message to the trace log  given the
      /// Trace Level of 2.
      /// </summary>
      public virtual void print(System.String aString)
      {
         print(aString, 2);
      }

      /// <summary> Writes a message to the trace log  if Trace Level is at or below the
      /// level argument
      /// </summary>
      public virtual void print(System.String aString, int level)
      {
         
         // There are two gates. The level must not exceed LoggingLevel, and the logger's ifLogIt
         // must accept it with entry mask 1 and index 0. For example, with LoggingLevel 2,
         // print(s) at level 2 is written but print(s, PARAM) at level 3 is not.
         if (m_isTracing && level <= LoggingLevel)
         {
            if(m_log.ifLogIt(level, 1L, 0))
            {
               m_log.ehnLogWrite(m_dest, level, m_execEnvID, m_subsystemID,
                                   aString);
            }
         }
      }

      /// <summary> Convenience Method to log a throwable object  given the
      /// Trace Level of 2.
      /// </summary>
      public virtual void print(System.Exception t)
      {
         print(t, 2);
      }

      /// <summary> Log a throwable object if Trace Level is at or below the
      /// level argument
      /// </summary>
      public virtual void print(System.Exception t, int level)
      {
         // Uses the same gates as print(string, level) and skips a null exception. It writes
         // t.ToString() with t attached, always passing destination 2 rather than m_dest.
         if (m_isTracing && level <= LoggingLevel && t != null)
         {
            if (m_log.ifLogIt(level, 1L, 0))
            {
               m_log.logWriteMessage(2, level, m_execEnvID, m_subsystemID, t.ToString(), t);
            }
         }
      }

      /// <summary> Turns off the trace mechanism.  That is,
      /// messages will no longer be logged until someone calls startTrace
      /// after calling this method.
      /// </summary>
      public virtual void endTrace()
      {
	      // The old logger is closed and replaced by a default AppLogger rather than null, so
	      // forwarding calls after endTrace still reach a logger. With m_isTracing false, print
	      // stays silent until startTrace runs again.
	      if (m_log != null)
            m_log.logClose();

         m_log = new AppLogger();
         m_isTracing = false;
         m_execEnvID = null;
         m_subsystemID = null;
         LoggingLevel = 0;
         m_dest = 1;
      }
      
      /// <summary>
      /// Builds a logger without a file for the constructor and for the startTrace fallbacks.
      /// Callers must set m_execEnvID first, because it is passed to the new logger here.
      /// </summary>
      private void initDisplayLogger(System.String logEntryTypes, int loggingLevel)
      {
         m_log = new AppLogger(loggingLevel, logEntryTypes,
            m_execEnvID, "O4gl");		// default to O4gl subsystem ID
         m_dest = 1;
      }
      
      /// <summary>
      /// Each forwarder below calls m_log only when it is set and does nothing otherwise. They
      /// ignore m_isTracing, so they work whether or not tracing is on.
      /// </summary>
      public virtual void logAssert(bool bCondition, int subsystemId, System.String msg)
      {
         if (m_log != null)
         {
            m_log.logAssert(bCondition, subsystemId, msg);
         }
      }
      
      public virtual void logBasic(int subsystemId, System.String msg)
      {
         if (m_log != null)
         {
            m_log.logBasic(subsystemId, msg);
         }
      }
      
      public virtual void logBasic(int subsystemId, long msgId, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logBasic(subsystemId, msgId, msgTokens);
         }
      }
      
      public virtual void logBasic(int subsystemId, System.String msgFormat, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logBasic(subsystemId, msgFormat, msgTokens);
         }
      }
      
      public virtual void logClose()
      {
         if (m_log != null)
         {
            m_log.logClose();
         }
      }
      
      public virtual void logError(int subsystemId, System.String msg)
      {
         if (m_log != null)
         {
            m_log.logError(subsystemId, msg);
         }
      }
      
      public virtual void logExtended(int entrytypeId, System.String msg)
      {
         if (m_log != null)
         {
            m_log.logExtended(entrytypeId, msg);
         }
      }
      
      public virtual void logExtended(int entrytypeId, long msgId, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logExtended(entrytypeId, msgId, msgTokens);
         }
      }
      
      public virtual void logExtended(int entrytypeId, System.String msgFormat, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logExtended(entrytypeId, msgFormat, msgTokens);
         }
      }
      
      public virtual void logStackTrace(int entrytypeId, System.String msg, System.Exception except)
      {
         if (m_log != null)
         {
            m_log.logStackTrace(entrytypeId, msg, except);
         }
      }
      
      public virtual void logStackTrace(int entrytypeId, long msgId, System.Object[] msgTokens, System.Exception except)
      {
         if (m_log != null)
         {
            m_log.logStackTrace(entrytypeId, msgId, msgTokens, except);
         }
      }
      
      public virtual void logVerbose(int entrytypeId, System.String msg)
      {
         if (m_log != null)
         {
            m_log.logVerbose(entrytypeId, msg);
         }
      }
      
      public virtual void logVerbose(int entrytypeId, long msgId, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logVerbose(entrytypeId, msgId, msgTokens);
         }
      }
      
      public virtual void logVerbose(int entrytypeId, System.String msgFormat, System.Object[] msgTokens)
      {
         if (m_log != null)
         {
            m_log.logVerbose(entrytypeId, msgFormat, msgTokens);
         }
      }
      
      public virtual void logWriteMessage(int dest, int severityLevel,
         System.String execEnvId, System.String entrytypeId, System.String msgText)
      {
         if (m_log != null)
         {
            m_log.logWriteMessage(dest, severityLevel, execEnvId, entrytypeId, msgText);
         }
      }
      
      public virtual void logWriteMessage(int dest, int severityLevel,
         System.String execEnvId, System.String entrytypeId, System.String msgText,
         System.Exception except)
      {
         if (m_log != null)
         {
            m_log.logWriteMessage(dest, severityLevel, execEnvId, entrytypeId, msgText, except);
         }
      }
      
      public virtual System.String nameAt(int index)
      {
         // The query members return null, 0 or false when there is no logger.
         System.String r = (m_log == null ? null : m_log.nameAt(index));
         return r;
      }
      
      public virtual long setLogEntries(System.String logEntryTypes)
      {
         long r = (m_log == null? 0L: m_log.setLogEntries(logEntryTypes));
         return r;
      }
      
      public virtual void ehnLogWrite(int dest, int severityLevel, System.String execEnvId,
         System.String entrytypeId, System.String msgText)
      {
         if (m_log != null)
         {
            m_log.ehnLogWrite(dest, severityLevel, execEnvId, entrytypeId, msgText);
         }
      }
      
      public virtual void ehnLogDump(int dest, int severityLevel, System.String execEnvId,
         System.String entrytypeId, System.String msgText, byte[] pbData, int cbData)
      {
         if (m_log != null)
         {
            m_log.ehnLogDump(dest, severityLevel, execEnvId, entrytypeId, msgText, pbData, cbData);
         }
      }
      
      public virtual void ehnLogStackTrace(int dest, int severityLevel, System.String execEnvId,
         System.String entrytypeId, System.String msgText, System.Exception e)
      {
         if (m_log != null)
         {
            m_log.ehnLogStackTrace(dest, severityLevel, execEnvId, entrytypeId, msgText, e);
         }
      }
      
      public virtual bool ifLogIt(int loggingLevel, long logEntries, int logEntryIndex)
      {
         bool r = (m_log != null) && m_log.ifLogIt(loggingLevel, logEntries, logEntryIndex);
         return r;
      }
      
      public virtual bool ifLogLevel(int loggingLevel)
      {
         bool r = (m_log != null) && m_log.ifLogLevel(loggingLevel);
         return r;
      }
      
      public virtual bool ifLogBasic(long logEntries, int logEntryIndex)
      {
         bool r = (m_log != null) && m_log.ifLogBasic(logEntries, logEntryIndex);
         return r;
      }
      
      public virtual bool ifLogVerbose(long logEntries, int logEntryIndex)
      {
         bool r = (m_log != null) && m_log.ifLogVerbose(logEntries, logEntryIndex);
         return r;
      }
      
      public virtual bool ifLogExtended(long logEntries, int logEntryIndex)
      {
         bool r = (m_log != null) && m_log.ifLogExtended(logEntries, logEntryIndex);
         return r;
      }
      
      public virtual long setLogEntries(long newLogEntries, bool newsubLevelUsed, byte[] newlogSubLevels)
      {
         // m_log must also implement IEhnLog; otherwise the cast throws InvalidCastException.
         long r = (m_log == null? 0L: ((IEhnLog)m_log).setLogEntries(newLogEntries, newsubLevelUsed, newlogSubLevels));
         return r;
      }
      
      public virtual void SetLogContext(System.String contextName)
      {
	      if (m_log != null)
            m_log.SetLogContext(contextName);
	   }
   }
}
