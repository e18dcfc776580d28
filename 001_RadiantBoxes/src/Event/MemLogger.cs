/*
 * Collects log messages in memory through a single process-wide MemLogger, recording each one as a
 * time-stamped LogEntry. Every Info, Warning and Error overload funnels into AddToLog. AddToLog
 * drops the message unless Enabled is set, appends the entry under a lock, then notifies any
 * OnEntryAddedCallback subscriber.
 */
namespace Radiant.Boxes.Event
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class LogEntry
    {
        public LogEntry(string message, Exception exception, LogSeverity severity, Dictionary<string, string> details)
        {
            // Local clock time at construction; CompareTo orders entries by this value.
            Time = DateTime.Now;
            Message = message;
            Exception = exception;
            Severity = severity;
            Details = details;
        }

        public DateTime Time { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public LogSeverity Severity { get; private set; }
        public Dictionary<string, string> Details { get; private set; }

        /// <summary>
        /// Orders by creation time. A null other sorts first, so this entry compares greater.
        /// </summary>
        public int CompareTo(LogEntry other)
        {
            if (other == null) return 1;
            return Time.CompareTo(other.Time);
        }

        /// <summary>
        /// Writes one line for severity with message, one for the exception if present, and one for
        /// each detail pair.
        /// </summary>
        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine(string.Format("({0}) Message: {1}", Severity, Message));
            if (Exception != null)
                ret.AppendLine("Exception: " + Exception.ToString());
            if (Details != null)
            {
                foreach (var i in Details)
                {
                    ret.AppendLine(i.Key + ": " + i.Value);
                }
            }
            return ret.ToString();

        }
    }

    public sealed class MemLogger : ILogger
    {
        private static object s_syncRoot = new object();

        /// <summary>
        /// Marked volatile so the double-checked read in Instance does not see a partly built
        /// object from another thread.
        /// </summary>
        private static volatile MemLogger _instance;
        /// <summary>
        /// Guards _log both for appends and for the copy handed out by Log.
        /// </summary>
        private object _locker = new object();

        private readonly List<LogEntry> _log = new List<LogEntry>();

        private MemLogger()
        {
            LoggingDescription = "Logs to memory. When the program terminates the log is lost.";
        }

        public static MemLogger Instance
        {
            get
            {
                // Checked again inside the lock so that two threads racing past the first check
                // still create only one instance.
                if (_instance == null)
                {
                    lock (s_syncRoot)
                    {
                        if (_instance == null)
                            _instance = new MemLogger();
                    }

                }

                return _instance;
            }
        }


        /// <summary>
        /// A copy taken under the lock that guards writes, so another thread may log while it is read.
        /// </summary>
        public IEnumerable<LogEntry> Log { get { lock (_locker) { return _log.ToArray(); } } }

        /// <summary>
        /// Defaults to false, so nothing is recorded until a caller turns it on.
        /// </summary>
        public bool Enabled { get; set; }

        public string LoggingDescription { get; private set; }

        public void Info(string msg, object details = null)
        {
            AddToLog(null, msg, LogSeverity.Info, details);
        }

        public void Warning(string msg, object details = null)
        {
            AddToLog(null, msg, LogSeverity.Warning, details);
        }

        public void Warning(Exception e, object details = null)
        {
            AddToLog(e, e.Message, LogSeverity.Warning, details);
        }

        public void Warning(Exception e, string msg, object details = null)
        {
            AddToLog(e, msg, LogSeverity.Warning, details);
        }

        public void Error(string msg, object details = null)
        {
            AddToLog(null, msg, LogSeverity.Error, details);
        }

        public void Error(Exception e, object details = null)
        {
            AddToLog(e, e.Message, LogSeverity.Error, details);
        }

        public void Error(Exception e, string msg, object details = null)
        {
            AddToLog(e, msg, LogSeverity.Error, details);
        }

        private void AddToLog(Exception e, string msg, LogSeverity type, object details)
        {
            if (!Enabled) return;

            // The entry, including its details, is built before taking the lock, which keeps the
            // locked section to the list append.
            var logEntry = new LogEntry(msg, e, type, Logger.ExtractDetails(details));
            lock (_locker)
            {
                _log.Add(logEntry);
            }
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave it null. The handler runs on the logging thread, outside the lock.
            var cb = OnEntryAddedCallback;
            if (cb != null) cb(logEntry);
        }

        public event Action<LogEntry> OnEntryAddedCallback;


        public bool IsUnitTest { get; set; }
    }
}
