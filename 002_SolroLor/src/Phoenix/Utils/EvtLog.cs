using System;

namespace Phoenix.Utils
{
    /// <summary>
    /// This class is a shortcut for use with the event log system.
    /// </summary>
    public class EvtLog
    {
        private readonly string logHeader;

        /// <summary>
        /// Delegates so every instance has logHeader set, which each WriteEntry call uses as the
        /// event source.
        /// </summary>
        public EvtLog()
            : this("")
        {
        }

        public EvtLog(string header)
        {
            logHeader = header;
        }

        /// <summary>
        /// Writes an error message to the event log
        /// </summary>
        /// <param name="message">the message text</param>
        /// <param name="ex">our exception</param>
        public void LogError(string message, Exception ex)
        {
            // ex must not be null. This line runs outside any try block, so a null exception
            // throws here instead of being ignored.
            string errMsg = message + "\n\nSource: " + ex.Source +
                            "\n\nMessage: " + ex.Message + "\n\nStackTrace: " +
                            ex.StackTrace;

            LogError(errMsg);
        }

        public void LogError(string message)
        {
            // Overloads without an id always write event id 0.
            LogError(message, 0);
        }

        public void LogError(string message, int eventId)
        {
            try
            {
                // Any failure to write, such as an unregistered source or an eventId outside 0 to
                // 65535, is swallowed, so logging never throws to the caller.
                System.Diagnostics.EventLog.WriteEntry(logHeader, message, System.Diagnostics.EventLogEntryType.Error, eventId);
            }
// ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        public void LogSuccess(string message)
        {
            LogSuccess(message, 0);
        }

        public void LogSuccess(string message, int eventId)
        {
            try
            {
                System.Diagnostics.EventLog.WriteEntry(logHeader, message, System.Diagnostics.EventLogEntryType.SuccessAudit, eventId);
            }
// ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }

        public void LogInformation(string message)
        {
            LogInformation(message, 0);
        }

        public void LogInformation(string message, int eventId)
        {
            try
            {
                System.Diagnostics.EventLog.WriteEntry(logHeader, message, System.Diagnostics.EventLogEntryType.Information, eventId);
            }
// ReSharper disable once EmptyGeneralCatchClause
            catch (Exception) { }
        }
    }
}
