/*
 * Tests that LogManager sends each event or exception only to the loggers whose masks let it
 * through, by logging entries that carry fresh GUID markers and then searching the text of both
 * logs for those markers. xUnit builds a new instance for each test, so every test gets its own
 * configuration object and its own empty file log folder. Tests set the masks before logging, and
 * Dispose resets them afterwards. Tests that change masks several times log between the changes,
 * because each call is filtered by the masks in force when it runs.
 */
namespace PortalTests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Microsoft.LiveMeeting;
    using Xunit;

    // LogManager with the masks of the current configuration; the system event log is Mono's
    // local event log in the folder of MONO_EVENTLOG_TYPE
    public class LoggingTests : IDisposable
    {
        private readonly Configuration configuration = ConfigurationManager.Load();
        /// <summary>
        /// A unique folder means the file log starts empty, so a DoesNotContain check cannot be
        /// spoiled by entries from other tests.
        /// </summary>
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), "portal-log-" + Guid.NewGuid().ToString("N"));

        public LoggingTests()
        {
            configuration.FileEventLogger.LogName = logFolder;
        }

        public void Dispose()
        {
            // Puts the loggers back to a known state whether or not the test passed: the system
            // log gets critical events only, and file logging is switched off.
            configuration.SystemEventLogger.EnabledEventTypes = EventTypes.EventCritical;
            configuration.FileEventLogger.EnabledEventTypes = 0;
            configuration.FileEventLogger.LogName = "";
        }

        public static string SystemLog()
        {
            // The variable has the form "local:" followed by a folder. Dropping the prefix leaves
            // the folder, and every .log file under it is read and joined into one string.
            string folder = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length);
            string text = "";
            foreach (string file in Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories))
                text += File.ReadAllText(file);
            return text;
        }

        private string FileLog()
        {
            // The file logger writes one file per day. A missing file gives "", so "nothing was
            // logged" reads the same as "no matching entry".
            string file = Path.Combine(logFolder, "PortalEventLog-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static LMEvent Event(LMEventType eventType, string marker)
        {
            // The marker travels as the user ID parameter, so the text of the entry holds it and a
            // search finds only this entry.
            return new LMEvent(eventType, new ParamList(new Param("Param_UserId", marker)));
        }

        [Fact]
        public void EventsGoWhereTheirMasksLetThem()
        {
            string fileOnly = Guid.NewGuid().ToString("N"), disabled = Guid.NewGuid().ToString("N");
            // ACCOUNT_CREATED is in the file mask only and TICKET_DENIED is in neither mask, so
            // the first event should reach one log and the second should reach none.
            configuration.SystemEventLogger.EnabledEventTypes = EventTypes.TICKET_GRANTED;
            configuration.FileEventLogger.EnabledEventTypes = EventTypes.ACCOUNT_CREATED | EventTypes.TICKET_GRANTED;

            LogManager.Log(Event(LMEventType.ACCOUNT_CREATED, fileOnly));
            LogManager.Log(Event(LMEventType.TICKET_DENIED, disabled));

            // The file log writes the event text, a line break and then each parameter as a label
            // and its value.
            Assert.Contains("Account created." + Environment.NewLine + "User ID: " + fileOnly, FileLog());
            Assert.DoesNotContain(fileOnly, SystemLog());
            Assert.DoesNotContain(disabled, FileLog());
            Assert.DoesNotContain(disabled, SystemLog());
        }

        [Fact]
        public void ExceptionsFollowTheCriticalMask()
        {
            string logged = Guid.NewGuid().ToString("N"), dropped = Guid.NewGuid().ToString("N");
            configuration.SystemEventLogger.EnabledEventTypes = EventTypes.EventCritical;
            configuration.FileEventLogger.EnabledEventTypes = EventTypes.EventCritical;
            // Under the critical mask, a portal exception is written to both logs as its message
            // followed by its parameters.
            LogManager.Log(new LMException(LMExceptionType.Param_Invalid, new ParamList(new Param("Param_WindowsUserId", logged))));

            configuration.SystemEventLogger.EnabledEventTypes = EventTypes.TICKET_GRANTED;
            configuration.FileEventLogger.EnabledEventTypes = EventTypes.TICKET_GRANTED;
            // With the critical type absent from both masks, this plain exception should reach
            // neither log.
            LogManager.Log(new InvalidOperationException(dropped));

            Assert.Contains("A parameter is invalid." + Environment.NewLine + "Windows user: " + logged, FileLog());
            Assert.Contains(logged, SystemLog());
            Assert.DoesNotContain(dropped, FileLog() + SystemLog());

            // an exception event is an error entry in the system log, as an exception is
            string exceptionEvent = Guid.NewGuid().ToString("N");
            configuration.SystemEventLogger.EnabledEventTypes = EventTypes.EventException;
            LogManager.Log(Event(LMEventType.EventTypeException, exceptionEvent));
            // Assert.Single fails if the marker appears in no entry or in more than one, so the
            // entry type is checked on exactly the entry this test wrote.
            Assert.Equal(EventLogEntryType.Error, Assert.Single(new EventLog("Application").Entries.Cast<EventLogEntry>(), entry => entry.Message.Contains(exceptionEvent)).EntryType);
        }
    }
}
