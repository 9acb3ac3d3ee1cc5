namespace Microsoft.LiveMeeting
{
    using System;
    using System.IO;
    using System.Resources;
    using System.Globalization;

    // Do not change the class name or the constructor
    // Keep the class internal
    // Values initialized to default value
    // Volatile removed when one time read and used thereafter for performance improvement
    internal class FileEventLogger
    {
        // Event log file prefix
        private const string eventLogFileNamePrefix = "PortalEventLog";
        // Initialize portal configuration
        private volatile Configuration configuration = null;
        // Initialize event log file stream (volatile removed for performance)
        private StreamWriter eventLog = null;
        // Initialize event log file name (volatile removed for performance)
        private string eventLogFileName = "";

        // Default constructor
        internal FileEventLogger()
        {
        }

        /// <summary>
        /// Loaded at most once per instance; a null result is retried on every write, so a missing
        /// configuration keeps file logging off without failing.
        /// </summary>
        private void OpenPortalConfig()
        {
            if (configuration == null)
                configuration = ConfigurationManager.Load();
        }

        // Event log file format: PortalEventLog-yyyy-MM-dd.txt
        private void Open(string logFileName)
        {
            // Open event log file
            try
            {
                // Ensure the folder exists
                string newDirectoryPath = Path.GetDirectoryName(logFileName);
                // CreateDirectory does nothing when the folder already exists, so this runs on
                // every open.
                Directory.CreateDirectory(newDirectoryPath);

                // Open the file in append mode.
                eventLog = File.AppendText(logFileName);
                // The name is kept so Check can tell when the day or the configured folder changes
                // and the file must be rolled over.
                eventLogFileName = logFileName;
            }
            catch
            {
                // On any failure both fields are reset together, so eventLog and eventLogFileName
                // never disagree and the next write tries to open again.
                eventLog = null;
                eventLogFileName = "";
            }
        }

        // Close event log file
        private void Close()
        {
            // Close event log file
            try
            {
                // The finally block always clears both fields, even if Close throws, so a broken
                // writer is never reused.
                if (eventLog != null)
                    eventLog.Close();
            }
            finally
            {
                eventLog = null;
                eventLogFileName = "";
            }
        }

        // Check event log file state
        private void Check(string timestamp)
        {
            // Open the portal conifugation
            OpenPortalConfig();

            // Make sure configuration is initialized
            if (configuration != null)
            {
                // Check if configuration changed
                string logFileName = configuration.FileEventLogger.LogName + "\\" + eventLogFileNamePrefix + "-" + timestamp.Substring(0, 10) + ".txt";
                // A case-insensitive comparison treats paths that differ only in letter case as
                // the same file. The first ten characters of an "s" timestamp are the date, for
                // example "2024-03-05T10:00:00" gives PortalEventLog-2024-03-05.txt, so a new file
                // starts at midnight.
                if ((eventLog != null) && (String.Compare(logFileName, eventLogFileName, true, Invc) != 0))
                    Close();

                // Check if event log is closed
                if ((eventLog == null) && (configuration.FileEventLogger.LogName != ""))
                    Open(logFileName);
            }
        }

        // LMEvent write event log entry method
        internal void Write(LMEvent lmEvent)
        {
            // Write event log entry
            try
            {
                // Preprare timestamp
                string eventTimestamp = System.DateTime.Now.ToString("s");
                // Check event log state
                Check(eventTimestamp);
                // Check if Event log file closed
                if (eventLog != null)
                {
                    // All three Write overloads build the timestamp once and pass it to Check, so
                    // the text of the line always matches the date in the file name.
                    eventLog.WriteLine(eventTimestamp + ": " + lmEvent.ToString());
                    // Flushing after each line keeps entries on disk if the process ends without
                    // Close being called.
                    eventLog.Flush();
                }
            }
            catch
            {
                // Ignore exceptions
            }
        }

        // Exception write event log entry method
        internal void Write(Exception ex)
        {
            // Write event log entry
            try
            {
                // Preprare timestamp
                string eventTimestamp = System.DateTime.Now.ToString("s");
                // Check event log state
                Check(eventTimestamp);
                // Check if Event log file closed
                if (eventLog != null)
                {
                    eventLog.WriteLine(eventTimestamp + ": " + ex.ToString());
                    eventLog.Flush();
                }
            }
            catch
            {
                // Ignore exceptions
            }
        }

        // String write event log entry method
        internal void Write(String logMessage)
        {
            // Write event log entry
            try
            {
                // Preprare timestamp
                string eventTimestamp = System.DateTime.Now.ToString("s");
                // Check event log state
                Check(eventTimestamp);
                // Check if Event log file closed
                if (eventLog != null)
                {
                    eventLog.WriteLine(eventTimestamp + ": " + logMessage);
                    eventLog.Flush();
                }
            }
            catch
            {
                // Ignore exceptions
            }
        }
        /// <summary>
        /// Used by the file name comparison so that it does not depend on the current thread
        /// culture, which SystemEventLogger.Open changes.
        /// </summary>
        static private readonly CultureInfo Invc = CultureInfo.InvariantCulture;
    }
}
