/*
 * Holds the portal settings as plain objects that XmlSerializer maps to and from an XML file in
 * the application base directory. Configuration has one section per concern, and
 * ConferenceCenterSection also derives a parameter dictionary and password character classes from
 * its strings. ConfigurationManager keeps two instances under one lock. The first is the current
 * instance, read lazily and shared by every caller. The second is an editable copy, which SaveCopy
 * writes to disk and then pours, section by section, into the current one. ExportCopy and
 * ImportCopy move the copy through a second file beside the first.
 */
namespace Microsoft.LiveMeeting
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    // The portal configuration, kept in Portal.config beside the site (or the program)
    public class Configuration
    {
        /// <summary>
        /// Each property starts with an empty section, so an element missing from the file
        /// deserializes to defaults rather than null.
        /// </summary>
        public ConferenceCenterSection ConferenceCenter { get; set; } = new ConferenceCenterSection();
        public PortalSection Portal { get; set; } = new PortalSection();
        public RoleSection Administrator { get; set; } = new RoleSection();
        public RoleSection Organizer { get; set; } = new RoleSection();
        public RoleSection Member { get; set; } = new RoleSection();
        public EventLoggerSection SystemEventLogger { get; set; } = new EventLoggerSection();
        public EventLoggerSection FileEventLogger { get; set; } = new EventLoggerSection();
    }

    // The conference center, the portal services offered and the password rules
    public class ConferenceCenterSection
    {
        public string CcUrl { get; set; } = "";
        public string CcAdminUserId { get; set; } = "";
        public string CcAdminPassword { get; set; } = "";
        public bool CcAccountCreate { get; set; }
        public bool CcAccountLogin { get; set; }
        public bool CcAccountUpdate { get; set; }
        public bool CcPasswordChange { get; set; }
        public bool CcPasswordDisplay { get; set; }
        public bool CcWebMethodCalls { get; set; }
        public int CcTicketTimeout { get; set; }
        // name=value pairs separated by ';'
        public string CcDirectoryServiceParameters { get; set; } = "";
        public int CcPasswordLength { get; set; }
        public string CcPasswordCharacters { get; set; } = "";
        public bool CcPasswordRequireUpperCase { get; set; }
        public bool CcPasswordRequireLowerCase { get; set; }
        public bool CcPasswordRequireDigit { get; set; }
        public bool CcPasswordRequireSpecialCharacter { get; set; }
        public bool CcExceptionInnerExceptions { get; set; }
        public bool CcExceptionStackTrace { get; set; }
        public bool CcTraceXml { get; set; }

        /// <summary>
        /// Excluded from serialization, so only the raw string is stored; the dictionary is rebuilt
        /// on every read.
        /// </summary>
        [XmlIgnore]
        public StringDictionary CcDirectoryServiceParametersDictionary
        {
            get
            {
                StringDictionary parameters = new StringDictionary();
                // For "a=1; b = 2;c;=x" this gives a to 1 and b to 2: c has no '=' and =x has no
                // name, so both are skipped, a repeated name keeps its last value, and keys
                // compare case-insensitively.
                foreach (string pair in CcDirectoryServiceParameters.Split(';'))
                {
                    int index = pair.IndexOf('=');
                    if (index > 0)
                        parameters[pair.Substring(0, index).Trim()] = pair.Substring(index + 1).Trim();
                }
                return parameters;
            }
        }

        // Fixed rules of the portal
        public int MinPasswordLength { get { return 6; } }
        /// <summary>
        /// IsLegalPassword caps the length at this value, so a CcPasswordLength above 32 makes
        /// every generated password fail.
        /// </summary>
        public int MaxPasswordLength { get { return 32; } }
        public int MinPasswordCharacterSetSize { get { return 10; } }
        public char[] ProhibitedPasswordCharacters { get { return "<>&\"' ".ToCharArray(); } }

        // The characters of each kind in CcPasswordCharacters
        public string CcPasswordUpperCaseCharacters { get { return CharactersOfKind(0); } }
        public string CcPasswordLowerCaseCharacters { get { return CharactersOfKind(1); } }
        public string CcPasswordDigitCharacters { get { return CharactersOfKind(2); } }
        public string CcPasswordSpecialCharacters { get { return CharactersOfKind(3); } }

        // Kind 0 upper case, 1 lower case, 2 digit, 3 special (not a letter, digit or '_')
        public static int KindOf(char c)
        {
            // Tested in order: 'A' gives 0, 'a' 1, '7' 2, '#' 3, while '_' and letters without
            // case give -1 and count toward no required kind.
            return Char.IsUpper(c) ? 0 : Char.IsLower(c) ? 1 : Char.IsDigit(c) ? 2 : (Char.IsLetter(c) || c == '_') ? -1 : 3;
        }

        /// <summary>
        /// Keeps the order and repeats of CcPasswordCharacters: for "aB1aC!" kind 0 gives "BC" and
        /// kind 1 gives "aa".
        /// </summary>
        private string CharactersOfKind(int kind)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in CcPasswordCharacters)
                if (KindOf(c) == kind)
                    sb.Append(c);
            return sb.ToString();
        }
    }

    // Portal administrators, web method callers and the proxy to the conference center
    public class PortalSection
    {
        /// <summary>
        /// Each list entry is written as a Group element inside the list's element.
        /// </summary>
        [XmlArrayItem("Group", typeof(string))]
        public ArrayList PortalAdminDirGroups { get; set; } = new ArrayList();
        [XmlArrayItem("Group", typeof(string))]
        public ArrayList WebMethodCallersDirGroups { get; set; } = new ArrayList();
        public string ProxyAddress { get; set; } = "";
        public string ProxyUserName { get; set; } = "";
        public string ProxyPassword { get; set; } = "";

        /// <summary>
        /// Add accepts duplicates, and Remove drops only the first entry equal to the name, matched
        /// case-sensitively, doing nothing when none matches.
        /// </summary>
        public void AddPortalAdminDirGroup(string name) { PortalAdminDirGroups.Add(name); }
        public void RemovePortalAdminDirGroup(string name) { PortalAdminDirGroups.Remove(name); }
        public void AddWebMethodCallersDirGroup(string name) { WebMethodCallersDirGroups.Add(name); }
        public void RemoveWebMethodCallersDirGroup(string name) { WebMethodCallersDirGroups.Remove(name); }
    }

    // The directory groups of one conference role; "*" stands for every user
    public class RoleSection
    {
        /// <summary>
        /// IsInRole compares these entries case-insensitively, except "*", which must match
        /// exactly.
        /// </summary>
        [XmlArrayItem("Group", typeof(string))]
        public ArrayList DirGroups { get; set; } = new ArrayList();

        public void AddDirGroup(string name) { DirGroups.Add(name); }
        public void RemoveDirGroup(string name) { DirGroups.Remove(name); }
    }

    // The event types a logger writes, and for the file logger its folder
    public class EventLoggerSection
    {
        /// <summary>
        /// The flags are stored through EnabledEventTypesValue as a number: EventCritical with
        /// ACCOUNT_CREATED is 0x100 | 0x400, written as 1280.
        /// </summary>
        [XmlIgnore]
        public EventTypes EnabledEventTypes { get; set; }
        [XmlElement("EnabledEventTypes")]
        public int EnabledEventTypesValue { get { return (int)EnabledEventTypes; } set { EnabledEventTypes = (EventTypes)value; } }
        public string LogName { get; set; } = "";
    }

    // Reads and writes the configuration. Load() gives the current one; the administrator works
    // on a copy that lasts between requests until it is saved, reloaded or imported.
    public class ConfigurationManager
    {
        /// <summary>
        /// One lock guards both instances and the files; Monitor locks are re-entrant, so SaveCopy,
        /// ExportCopy and ImportCopy can call Load and LoadCopy while holding it.
        /// </summary>
        private static readonly object sync = new object();
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
        /// <summary>
        /// Null until the first Load; afterwards the same object is handed to every caller for the
        /// life of the application domain.
        /// </summary>
        private static Configuration current = null;
        /// <summary>
        /// The administrator's working copy, shared by all requests; edits to it touch neither the
        /// file nor current until SaveCopy.
        /// </summary>
        private static Configuration copy = null;

        private ConfigurationManager()
        {
        }

        public static string FileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Portal.config"); }
        }

        private static string ExportFileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Portal.export.config"); }
        }

        private static Configuration Read(string fileName)
        {
            // A missing or malformed file surfaces as the exceptions of StreamReader and
            // XmlSerializer; nothing is caught here.
            using (StreamReader reader = new StreamReader(fileName))
                return (Configuration)serializer.Deserialize(reader);
        }

        private static void Write(Configuration configuration, string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
                serializer.Serialize(writer, configuration);
        }

        public static Configuration Load()
        {
            lock (sync)
            {
                // The file is read only on first use, so edits made to the file on disk are not
                // seen until SaveCopy updates this object.
                if (current == null)
                    current = Read(FileName);
                return current;
            }
        }

        public static Configuration LoadCopy()
        {
            lock (sync)
            {
                if (copy == null)
                    copy = Read(FileName);
                return copy;
            }
        }

        public static Configuration ReloadCopy()
        {
            lock (sync)
            {
                // Discards any unsaved edits in the copy by reading the file again.
                copy = Read(FileName);
                return copy;
            }
        }

        // Writes the copy and makes it current; the current object is updated in place, since
        // its users keep it
        public static void SaveCopy()
        {
            lock (sync)
            {
                // The copy is written and then read back, so current receives new section objects
                // rather than the copy's own, and later edits to the copy do not reach current
                // before the next save.
                Write(LoadCopy(), FileName);
                Configuration saved = Read(FileName);
                // Replacing current's sections instead of the reference lets callers that already
                // hold the object from Load see the saved values.
                Configuration target = Load();
                target.ConferenceCenter = saved.ConferenceCenter;
                target.Portal = saved.Portal;
                target.Administrator = saved.Administrator;
                target.Organizer = saved.Organizer;
                target.Member = saved.Member;
                target.SystemEventLogger = saved.SystemEventLogger;
                target.FileEventLogger = saved.FileEventLogger;
            }
        }

        public static void ExportCopy()
        {
            lock (sync)
                Write(LoadCopy(), ExportFileName);
        }

        // Reads the export file into the copy; the passwords that an export leaves blank are kept
        public static Configuration ImportCopy()
        {
            lock (sync)
            {
                Configuration imported = Read(ExportFileName);
                Configuration old = LoadCopy();
                // An empty password in the imported file is taken from the existing copy; a blank
                // ProxyPassword, for example, keeps the one already set.
                if (imported.ConferenceCenter.CcAdminPassword == "")
                    imported.ConferenceCenter.CcAdminPassword = old.ConferenceCenter.CcAdminPassword;
                if (imported.Portal.ProxyPassword == "")
                    imported.Portal.ProxyPassword = old.Portal.ProxyPassword;
                // The import replaces only the copy; it reaches the file and current only through
                // SaveCopy.
                copy = imported;
                return copy;
            }
        }
    }
}
