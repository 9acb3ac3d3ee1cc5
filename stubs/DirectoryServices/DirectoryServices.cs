// Stand-in for the directory (Active Directory through System.DirectoryServices): only the
// members the portal calls. The directory is the LDIF-like file named by the environment
// variable DIRECTORY_DATA. "GC://RootDSE" gives rootDomainNamingContext (the first domain);
// a GC:// search covers every domain, an LDAP://<domain DN> search that domain only. Filters
// are evaluated with &, |, !, equality, presence (=*) and the bitwise-or rule
// 1.2.840.113556.1.4.804. Entries, searchers and result collections are disposable, as the
// framework's are.
namespace System.DirectoryServices
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;

    internal static class DirectoryData
    {
        // Each entry maps a lower-case attribute name to its values; "distinguishedname" is the dn
        internal static List<Dictionary<string, List<string>>> Read()
        {
            string fileName = Environment.GetEnvironmentVariable("DIRECTORY_DATA");
            if (fileName == null)
                throw new InvalidOperationException("DIRECTORY_DATA is not set");
            List<Dictionary<string, List<string>>> entries = new List<Dictionary<string, List<string>>>();
            Dictionary<string, List<string>> entry = null;
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                {
                    entry = null;
                    continue;
                }
                int colon = line.IndexOf(':');
                string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                string value = line.Substring(colon + 1).Trim();
                if (entry == null)
                {
                    entry = new Dictionary<string, List<string>>();
                    entries.Add(entry);
                }
                if (name == "dn")
                    name = "distinguishedname";
                if (!entry.ContainsKey(name))
                    entry[name] = new List<string>();
                entry[name].Add(value);
            }
            return entries;
        }

        internal static bool IsDomain(Dictionary<string, List<string>> entry)
        {
            return entry.ContainsKey("objectclass") && entry["objectclass"].Contains("domain");
        }

        internal static bool IsUnder(string dn, string baseDN)
        {
            return dn.Equals(baseDN, StringComparison.OrdinalIgnoreCase)
                || dn.EndsWith("," + baseDN, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class DirectoryEntry : ComponentModel.Component
    {
        private string path;

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        public string Path { get { return path; } }

        internal bool IsGlobalCatalog { get { return path.StartsWith("GC://", StringComparison.OrdinalIgnoreCase); } }

        internal string DistinguishedName { get { return path.Substring(path.IndexOf("://") + 3); } }

        public PropertyCollection Properties
        {
            get
            {
                // The data file is read again on every access of Properties, so a change to it
                // shows at once; the framework's entry instead caches the properties it has loaded
                // until RefreshCache.
                List<Dictionary<string, List<string>>> entries = DirectoryData.Read();
                PropertyCollection properties = new PropertyCollection();
                if (DistinguishedName.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (Dictionary<string, List<string>> entry in entries)
                        if (DirectoryData.IsDomain(entry))
                        {
                            properties.Add("rootdomainnamingcontext", entry["distinguishedname"]);
                            break;
                        }
                    return properties;
                }
                foreach (Dictionary<string, List<string>> entry in entries)
                    if (entry["distinguishedname"][0].Equals(DistinguishedName, StringComparison.OrdinalIgnoreCase))
                        foreach (KeyValuePair<string, List<string>> attribute in entry)
                            properties.Add(attribute.Key, attribute.Value);
                return properties;
            }
        }
    }

    // A property that was not loaded or is not set gives an empty collection
    public class PropertyCollection
    {
        private Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>();

        internal void Add(string name, List<string> attributeValues)
        {
            values[name.ToLowerInvariant()] = new PropertyValueCollection(attributeValues);
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection value;
                return values.TryGetValue(propertyName.ToLowerInvariant(), out value) ? value : new PropertyValueCollection(new List<string>());
            }
        }
    }

    public class PropertyValueCollection : ReadOnlyCollectionBase
    {
        internal PropertyValueCollection(List<string> values)
        {
            InnerList.AddRange(values);
        }

        public object this[int index] { get { return InnerList[index]; } }
    }

    public class DirectorySearcher : ComponentModel.Component
    {
        private DirectoryEntry searchRoot;
        private StringCollection propertiesToLoad = new StringCollection();

        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            this.searchRoot = searchRoot;
        }

        public string Filter { get; set; } = "(objectClass=*)";

        public StringCollection PropertiesToLoad { get { return propertiesToLoad; } }

        public SearchResultCollection FindAll()
        {
            SearchResultCollection results = new SearchResultCollection();
            foreach (Dictionary<string, List<string>> entry in DirectoryData.Read())
            {
                string dn = entry["distinguishedname"][0];
                if (!searchRoot.IsGlobalCatalog && !DirectoryData.IsUnder(dn, searchRoot.DistinguishedName))
                    continue;
                int position = 0;
                if (!Matches(entry, Filter, ref position))
                    continue;
                ResultPropertyCollection properties = new ResultPropertyCollection();
                foreach (KeyValuePair<string, List<string>> attribute in entry)
                    if (propertiesToLoad.Count == 0 || ContainsIgnoreCase(propertiesToLoad, attribute.Key))
                        properties.Add(attribute.Key, attribute.Value);
                properties.Add("adspath", new List<string> { "LDAP://" + dn });
                results.Add(new SearchResult(properties));
            }
            return results;
        }

        private static bool ContainsIgnoreCase(StringCollection names, string name)
        {
            foreach (string n in names)
                if (n.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        // filter := "(" ( "&" filter* | "|" filter* | "!" filter | attribute[":" rule ":"] "=" value ) ")"
        private static bool Matches(Dictionary<string, List<string>> entry, string filter, ref int position)
        {
            if (filter[position] != '(')
                throw new ArgumentException("Bad search filter: " + filter);
            position++;
            bool result;
            char op = filter[position];
            if (op == '&' || op == '|')
            {
                position++;
                result = op == '&';
                while (filter[position] == '(')
                {
                    bool match = Matches(entry, filter, ref position);
                    result = op == '&' ? result && match : result || match;
                }
            }
            else if (op == '!')
            {
                position++;
                result = !Matches(entry, filter, ref position);
            }
            else
            {
                int end = filter.IndexOf(')', position);
                string item = filter.Substring(position, end - position);
                position = end;
                int equals = item.IndexOf('=');
                string[] attribute = item.Substring(0, equals).Split(':');
                string value = Unescape(item.Substring(equals + 1));
                List<string> values;
                result = false;
                if (entry.TryGetValue(attribute[0].ToLowerInvariant(), out values))
                    foreach (string v in values)
                    {
                        if (attribute.Length == 3 && attribute[1] == "1.2.840.113556.1.4.804")
                            result |= (long.Parse(v) & long.Parse(value)) != 0;
                        else if (attribute.Length == 1)
                            result |= value == "*" || v.Equals(value, StringComparison.OrdinalIgnoreCase);
                        else
                            throw new ArgumentException("Unsupported matching rule: " + item);
                    }
            }
            if (filter[position] != ')')
                throw new ArgumentException("Bad search filter: " + filter);
            position++;
            return result;
        }

        private static string Unescape(string value)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 2 < value.Length)
                {
                    sb.Append((char)Convert.ToInt32(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        public void Dispose()
        {
            // Dispose only empties the list here; the framework's collection also frees the
            // unmanaged search it holds.
            InnerList.Clear();
        }

        internal void Add(SearchResult result)
        {
            InnerList.Add(result);
        }

        public SearchResult this[int index] { get { return (SearchResult)InnerList[index]; } }
    }

    public class SearchResult
    {
        private ResultPropertyCollection properties;

        internal SearchResult(ResultPropertyCollection properties)
        {
            this.properties = properties;
        }

        public ResultPropertyCollection Properties { get { return properties; } }
    }

    // A search result's properties, looked up as an entry's are
    public class ResultPropertyCollection : PropertyCollection
    {
    }
}
