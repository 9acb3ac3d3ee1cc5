namespace Microsoft.LiveMeeting
{
    using System;

    // Public class that provides events logging
    public class LogManager
    {
        // Initialize portal configuration
        static private volatile Configuration configuration = null;
        // Initialize portal configuration synchronization object
        static private object configurationSync = new object();
        // Initialize system event logger
        static private volatile SystemEventLogger systemEventLogger = null;
        // Initialize system event logger synchronization object
        static private object systemEventLoggerSync = new object();
        // Initialize file event logger
        static private volatile FileEventLogger fileEventLogger = null;
        // Initialize file event logger synchronization object
        static private object fileEventLoggerSync = new object();

        // Default constructor
        private LogManager()
        {
        }

        // Open the portal configuration
        static private void OpenConfiguration()
        {
            // Check configuration state and synch if needed
            if (configuration == null)
            {
                // Syncronize
                lock (configurationSync)
                {
                    // Check configuration again after syncrhonization
                    if (configuration == null)
                        configuration = Microsoft.LiveMeeting.ConfigurationManager.Load();
                }
            }
        }

        // Open system event logger
        static private void OpenSystemEventLogger()
        {
            // Check event logger state and synch if needed
            if (systemEventLogger == null)
            {
                // Syncronize
                lock (systemEventLoggerSync)
                {
                    // Check event logger state again after synchronization
                    if (systemEventLogger == null)
                        systemEventLogger = new SystemEventLogger();
                }
            }
        }

        // Open file event logger
        static private void OpenFileEventLogger()
        {
            // Check event logger state and synch if needed
            if (fileEventLogger == null)
            {
                // Syncronize
                lock (fileEventLoggerSync)
                {
                    // Check event logger state again after synchronization
                    if (fileEventLogger == null)
                        fileEventLogger = new FileEventLogger();
                }
            }
        }

        // Log event
        static public void Log(LMEvent lmEvent)
        {
            // Open the portal configuration
            OpenConfiguration();

            // Initialize event types permitted for logging
            EventTypes systemEventLogEnabledEventTypes;
            // With no configuration loaded, only critical events reach the system log and nothing
            // goes to the file log.
            EventTypes fileEventLogEnabledEventTypes;
            // Check if configuration is initialized
            if (configuration == null)
            {
                // EventCritical is the fallback so that exceptions are still recorded when the
                // configuration cannot be loaded.
                systemEventLogEnabledEventTypes = EventTypes.EventCritical;
                fileEventLogEnabledEventTypes = 0;
            }
            else
            {
                // Each target keeps its own bit mask of event types; the same event can go to one
                // target, both, or neither.
                systemEventLogEnabledEventTypes = configuration.SystemEventLogger.EnabledEventTypes;
                fileEventLogEnabledEventTypes = configuration.FileEventLogger.EnabledEventTypes;
            }

            // Check event type range and evaluate if allowed in current configuration
            bool systemEventLogEnabled = false;
            // Both flags start false and only a matched case sets them.
            bool fileEventLogEnabled = false;
            // Every LMEventType is mapped to one bit of EventTypes. An unknown type throws here
            // before anything is written, and this is the only throw a caller can see from Log.
            switch (lmEvent.EventType)
            {
                case LMEventType.EventTypeClientStart:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventClientStart) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventClientStart) != 0);
                    break;
                case LMEventType.EventTypeClientStop:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventClientStop) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventClientStop) != 0);
                    break;
                case LMEventType.EventTypeJoinClicked:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventJoinClicked) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventJoinClicked) != 0);
                    break;
                case LMEventType.EventTypeJoin:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventJoin) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventJoin) != 0);
                    break;
                // Host and Consumer share the EventEstablish bit, so they cannot be enabled
                // separately.
                case LMEventType.EventTypeHost:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventEstablish) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventEstablish) != 0);
                    break;
                case LMEventType.EventTypeConsumer:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventEstablish) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventEstablish) != 0);
                    break;
                case LMEventType.EventTypePresentationEnds:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventPresentationEnd) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventPresentationEnd) != 0);
                    break;
                case LMEventType.EventTypeAbort:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventAbort) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventAbort) != 0);
                    break;
                case LMEventType.EventTypeException:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventException) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventException) != 0);
                    break;
                case LMEventType.ACCOUNT_ACTIVATED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_ACTIVATED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_ACTIVATED) != 0);
                    break;
                case LMEventType.ACCOUNT_CREATED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_CREATED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_CREATED) != 0);
                    break;
                case LMEventType.ACCOUNT_DEACTIVATED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_DEACTIVATED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_DEACTIVATED) != 0);
                    break;
                case LMEventType.ACCOUNT_DELETED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_DELETED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_DELETED) != 0);
                    break;
                case LMEventType.ACCOUNT_PASSWORD_CHANGED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_PASSWORD_CHANGED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_PASSWORD_CHANGED) != 0);
                    break;
                case LMEventType.ACCOUNT_UPDATED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.ACCOUNT_UPDATED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.ACCOUNT_UPDATED) != 0);
                    break;
                case LMEventType.TICKET_DENIED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.TICKET_DENIED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.TICKET_DENIED) != 0);
                    break;
                case LMEventType.TICKET_GRANTED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.TICKET_GRANTED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.TICKET_GRANTED) != 0);
                    break;
                case LMEventType.PORTAL_CONFIGURATION_UPDATED:
                    systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.PORTAL_CONFIGURATION_UPDATED) != 0);
                    fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.PORTAL_CONFIGURATION_UPDATED) != 0);
                    break;
                default:
                    // This throw comes from LogManager itself and is not caught by either logger.
                    throw new LMException(LMExceptionType.ExceptionBadArguments);
            }

            // Check if permitted to write system event log
            if (systemEventLogEnabled)
            {
                // Open system event logger
                OpenSystemEventLogger();

                // Check event logger state
                if (systemEventLogger != null)
                {
                    // Syncronize
                    lock (systemEventLoggerSync)
                    {
                        // Write system event log entry
                        systemEventLogger.Write(lmEvent);
                    }
                }
            }

            // Check if permitted to write file event log
            if (fileEventLogEnabled)
            {
                // Open file event logger
                OpenFileEventLogger();

                // Check event logger state
                if (fileEventLogger != null)
                {
                    // Syncronize
                    lock (fileEventLoggerSync)
                    {
                        // Write file event log entry
                        fileEventLogger.Write(lmEvent);
                    }
                }
            }
        }

        // Log exception
        static public void Log(Exception ex)
        {
            // Open the portal configuration
            OpenConfiguration();

            // Initialize event types permitted for logging
            EventTypes systemEventLogEnabledEventTypes;
            // Same fallback as the event overload: critical events go to the system log only.
            EventTypes fileEventLogEnabledEventTypes;
            // Check if configuration is initialized
            if (configuration == null)
            {
                systemEventLogEnabledEventTypes = EventTypes.EventCritical;
                fileEventLogEnabledEventTypes = 0;
            }
            else
            {
                systemEventLogEnabledEventTypes = configuration.SystemEventLogger.EnabledEventTypes;
                fileEventLogEnabledEventTypes = configuration.FileEventLogger.EnabledEventTypes;
            }

            // All exceptions are of EventCritical type so no need to switch on type
            bool systemEventLogEnabled = ((systemEventLogEnabledEventTypes & EventTypes.EventCritical) != 0);
            // Exceptions are checked against the EventCritical bit only, whatever their inner
            // type.
            bool fileEventLogEnabled = ((fileEventLogEnabledEventTypes & EventTypes.EventCritical) != 0);

            // Check if permitted to write system event log
            if (systemEventLogEnabled)
            {
                // Open system event logger
                OpenSystemEventLogger();

                // Check event logger state
                if (systemEventLogger != null)
                {
                    // Syncronize
                    lock (systemEventLoggerSync)
                    {
                        // Write system event log entry
                        systemEventLogger.Write(ex);
                    }
                }
            }

            // Check if permitted to write file event log
            if (fileEventLogEnabled)
            {
                // Open file event logger
                OpenFileEventLogger();

                // Check event logger state
                if (fileEventLogger != null)
                {
                    // Syncronize
                    lock (fileEventLoggerSync)
                    {
                        // Write file event log entry
                        fileEventLogger.Write(ex);
                    }
                }
            }
        }

        // Log trace
        static public void LogTrace(String traceMessage)
        {
            // Open file event logger
            OpenFileEventLogger();

            // Check event logger state
            if (fileEventLogger != null)
            {
                // Syncronize
                lock (fileEventLoggerSync)
                {
                    // Write file event log entry
                    fileEventLogger.Write(traceMessage);
                }
            }
        }
    }
}
