/*
 * Declares the log severities and the contract Logger forwards to. It has an on-off switch, a
 * unit-test flag and the recorded entries, plus Info, Warning and Error calls that take a message,
 * an exception or both, with optional details.
 */
namespace Radiant.Boxes.Event
{
    using System;
    using System.Collections.Generic;

    public enum LogSeverity
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// What Logger forwards its calls to.
    /// </summary>
    public interface ILogger
    {
        bool Enabled { get; set; }

        bool IsUnitTest { get; set; }

        IEnumerable<LogEntry> Log { get; }

        void Info(string msg, object details = null);

        void Warning(string msg, object details = null);

        void Warning(Exception e, object details = null);

        void Warning(Exception e, string msg, object details = null);

        void Error(string msg, object details = null);

        void Error(Exception e, object details = null);

        void Error(Exception e, string msg, object details = null);
    }
}
