namespace Microsoft.LiveMeeting
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Globalization;

    // Do not change the class name or the constructor
    // Keep the class internal
    // Values initialized to default value
    internal class SystemEventLogger
    {
        // Initialize event log (volatile removed for performance)
        private EventLog eventLog = null;

        // Default constructor
        internal SystemEventLogger()
        {
        }
        // Open event log
        private void Open()
        {
            // Any failure here is wrapped and rethrown; the Write methods catch it, so a failed
            // open only drops that one entry and the next write tries again.
            try
            {
                // Open resources assembly
                Assembly resourcesAssembly = Assembly.Load("Resources");
                // Open resource manager
                ResourceManager appResources = new ResourceManager("Resources", resourcesAssembly);
                // Default system culture to installed UI culture
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InstalledUICulture;
                // These lines change the culture of the calling thread, not only this logger, and
                // they run on every open attempt.
                System.Threading.Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                // Prepare event source
                string eventLogSource = appResources.GetString("SystemEventLog_Source");
                // Prepare event log
                string eventLogName = "";
                // An empty log name with "." as the machine name lets EventLog pick the log
                // registered for the source on the local machine.
                string eventLogMachineName = ".";
                // Open event log
                eventLog = new EventLog(eventLogName, eventLogMachineName, eventLogSource);
            }
            catch (Exception ex)
            {
                // Free event log
                eventLog = null;
                // Wrap exception and rethrow
                throw new LMException(LMExceptionType.ExceptionLogFailed, ex);
            }
        }

        // Check event log
        private void Check()
        {
            // Check if need to open the log
            if (eventLog == null)
                Open();
        }

        // Write event log entry
        internal void Write(LMEvent lmEvent)
        {
            // Write event log entry
            try
            {
                // Prepare entry type
                EventLogEntryType entryType;
                // The entry type comes from the event type; an unknown type throws before the log
                // is opened and is swallowed below.
                switch (lmEvent.EventType)
                {
                    case LMEventType.EventTypeClientStart:
                    case LMEventType.EventTypeClientStop:
                    case LMEventType.EventTypeJoinClicked:
                    case LMEventType.EventTypeJoin:
                    case LMEventType.EventTypeHost:
                    case LMEventType.EventTypeConsumer:
                    case LMEventType.EventTypePresentationEnds:
                    case LMEventType.ACCOUNT_ACTIVATED:
                    case LMEventType.ACCOUNT_CREATED:
                    case LMEventType.ACCOUNT_DEACTIVATED:
                    case LMEventType.ACCOUNT_DELETED:
                    case LMEventType.ACCOUNT_PASSWORD_CHANGED:
                    case LMEventType.ACCOUNT_UPDATED:
                    case LMEventType.TICKET_GRANTED:
                    case LMEventType.PORTAL_CONFIGURATION_UPDATED:
                        entryType = EventLogEntryType.Information;
                        break;
                    // Abort entries are written as FailureAudit and exception events as
                    // Error, like the exceptions themselves.
                    case LMEventType.EventTypeAbort:
                    case LMEventType.TICKET_DENIED:
                        entryType = EventLogEntryType.FailureAudit;
                        break;
                    case LMEventType.EventTypeException:
                        entryType = EventLogEntryType.Error;
                        break;
                    default:
                        throw new LMException(LMExceptionType.ExceptionBadArguments);
                }
                // Open event log if need to
                Check();
                // Check if Event log opened
                if (eventLog != null)
                    eventLog.WriteEntry(lmEvent.ToString(), entryType, (int)lmEvent.EventType, 1);
            }
            catch
            {
                // Ignore exceptions
            }
        }

        // Write exception event log entry
        internal void Write(Exception ex)
        {
            // Write event log entry
            try
            {
                // Open event log if need to
                Check();
                // Check if Event log opened
                if (eventLog != null)
                {
                    // For LMException the event id is the numeric exception type; other exceptions
                    // always use event id 0. The category is 1 in both cases.
                    if (ex is LMException)
                    {
                        LMException lmEx = (LMException)ex;
                        eventLog.WriteEntry(lmEx.ToString(), System.Diagnostics.EventLogEntryType.Error, (int)lmEx.ExceptionType, 1);
                    }
                    else
                        eventLog.WriteEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error, 0, 1);
                }
            }
            catch
            {
                // Ignore exceptions
            }
        }
    }
}
