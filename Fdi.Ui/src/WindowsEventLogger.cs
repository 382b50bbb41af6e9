/*
 * Writes one entry to the Windows Application event log under the source "Application" and
 * disposes the EventLog after each call; eventId defaults to 0.
 */
using System.Diagnostics;

namespace Fdi.Ui
{
    public class WindowsEventLogger
    {
        public static void Log(string message, EventLogEntryType logEntryType, int eventId = 0)
        {
            using (EventLog eventLog = new EventLog("Application"))
            {
                eventLog.Source = "Application";
                eventLog.WriteEntry(message, logEntryType, eventId);
            }
        }
    }
}
