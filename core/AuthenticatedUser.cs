/*
 * Wraps a user name, taken either from a signed-in identity or from a plain string, and answers
 * role checks against the group lists of the portal configuration. IsInRole loads the
 * configuration and picks the group list of the requested role. It then compares that list with
 * the user's directory groups, which the DirGroups property looks up over LDAP once per object and
 * keeps in the dirGroups field.
 */
namespace Microsoft.LiveMeeting
{
    using System;
    using System.Collections;
    using System.DirectoryServices;
    using System.Security.Principal;
    using System.Text;
    using System.Web;

    // A user signed in to the web server, or a user named to the web service, with its roles
    // from the configured directory group lists
    public class AuthenticatedUser
    {
        private string authUserId;
        private bool isAuthenticated;
        private HttpRequest request;
        /// <summary>
        /// Stays null until DirGroups first runs; after that it holds the list, even an empty one,
        /// so a failed lookup is not retried for this object.
        /// </summary>
        private ArrayList dirGroups = null;

        public AuthenticatedUser(IIdentity identity, HttpRequest request)
        {
            this.authUserId = identity.Name;
            // An identity that reports itself authenticated but carries an empty name is still
            // treated as not authenticated.
            this.isAuthenticated = identity.IsAuthenticated && identity.Name != "";
            this.request = request;
        }

        public AuthenticatedUser(string authName, HttpRequest request)
        {
            this.authUserId = authName;
            this.isAuthenticated = authName != null && authName != "";
            this.request = request;
        }

        // DOMAIN\logon
        public string AuthUserId { get { return authUserId; } }

        public bool IsAuthenticated { get { return isAuthenticated; } }

        // True when the role's group list holds "*" or a group the user belongs to
        public bool IsInRole(LMRoleType role)
        {
            // Each call reads the shared current configuration, so group lists changed by SaveCopy
            // take effect on the next check.
            Configuration configuration = ConfigurationManager.Load();
            ArrayList roleGroups;
            switch (role)
            {
                case LMRoleType.Administrator:
                    roleGroups = configuration.Administrator.DirGroups;
                    break;
                case LMRoleType.Organizer:
                    roleGroups = configuration.Organizer.DirGroups;
                    break;
                case LMRoleType.Member:
                    roleGroups = configuration.Member.DirGroups;
                    break;
                case LMRoleType.PortalSuperAdministrator:
                    roleGroups = configuration.Portal.PortalAdminDirGroups;
                    break;
                case LMRoleType.WebMethodCaller:
                    roleGroups = configuration.Portal.WebMethodCallersDirGroups;
                    break;
                default:
                    return false;
            }
            // A literal "*" entry grants the role to everyone without any directory lookup; the
            // match is exact, so an entry such as " *" does not count.
            if (roleGroups.Contains("*"))
                return true;
            // Names are matched case-insensitively, so a user group SALES\staff matches a
            // configured SALES\Staff.
            foreach (string group in DirGroups)
                foreach (string roleGroup in roleGroups)
                    if (String.Compare(group, roleGroup, true) == 0)
                        return true;
            return false;
        }

        // The user's groups as DOMAIN\name, read once from the user's directory entry
        private ArrayList DirGroups
        {
            get
            {
                if (dirGroups != null)
                    return dirGroups;
                dirGroups = new ArrayList();
                string[] names = authUserId.Split('\\');
                if (names.Length != 2)
                    return dirGroups;
                string domainDN = DirectoryService.GetDistinguishedDomainName(names[0]);
                if (domainDN == null)
                    return dirGroups;
                using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domainDN))
                using (DirectorySearcher searcher = new DirectorySearcher(entry))
                {
                    // The logon is escaped before it goes into the LDAP filter, which also limits
                    // matches to person user objects.
                    searcher.Filter = "(&(samAccountName=" + DirectoryService.EscapeFilterValue(names[1]) + ")(objectCategory=person)(objectClass=user))";
                    searcher.PropertiesToLoad.Add("memberOf");
                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        // Zero or several matching accounts both leave the user without groups.
                        if (results.Count != 1)
                            return dirGroups;
                        foreach (object groupDN in results[0].Properties["memberOf"])
                        {
                            StringBuilder sb = new StringBuilder(1024);
                            int cch = sb.Capacity;
                            // Each memberOf distinguished name is converted to the DOMAIN\name
                            // form used in the configuration, and a group is kept only when the
                            // conversion returns 1.
                            if (Wrapper.TranslateName(groupDN.ToString(), (int)Wrapper.EXTENDED_NAME_FORMAT.NameFullyQualifiedDN,
                                    (int)Wrapper.EXTENDED_NAME_FORMAT.NameSamCompatible, sb, ref cch) == 1)
                                dirGroups.Add(sb.ToString());
                        }
                    }
                }
                return dirGroups;
            }
        }
    }
}
