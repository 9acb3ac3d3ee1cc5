using System;
using System.Security.Principal;
using System.Text;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Globalization;

namespace Microsoft.LiveMeeting
{
	//
	// DirectoryService main class
	// 
	public class DirectoryService
	{
		//----------------------------------------------------------------------
		// locals
		//----------------------------------------------------------------------
		private static readonly CultureInfo Invc = CultureInfo.InvariantCulture;

		private static readonly Configuration configuration = ConfigurationManager.Load();

		// table and sync object used to get DN style name for given 
		// flat domain names using Translate() method, the query 
		// result is cached in this table
		private static StringDictionary domainNameTable = new StringDictionary();

		private static Object domainNameTableSync = new Object();

		private DirectoryService()
		{
		}

		//----------------------------------------------------------------------
		// SplitSamName()
		//----------------------------------------------------------------------
		private static void SplitSamName(
			string samName,
			out string domainName,
			out string logonName)
		{
			// SAM name format : ([domainName '\']logonName)

			char[]  seps = { '\\' };
			string[] strs;

			strs = samName.Split(seps);
			// Split on one backslash: "A\b" gives two non-empty parts, "b" gives one, and "",
			// "\b", "A\" or "A\b\c" all fall to the exception.
			if (strs.Length == 2 && strs[0] != "" && strs[1] != "")
			{
				// fully-qualified name
				domainName = strs[0];
				logonName = strs[1];
			}
			else if (strs.Length == 1 && strs[0] != "")
			{
				// simply a logon name
				domainName = null;
				logonName = strs[0];
			}
			else
			{
				throw new LMException(
					LMExceptionType.Param_Invalid,
					new ParamList(
					new Param("Param_WindowsUserId", samName))
					);
			}
		}

		//----------------------------------------------------------------------
		// EscapeFilterValue()
		// 
		// escapes the characters that have a special meaning in an LDAP
		// search filter, so the value is matched literally
		//----------------------------------------------------------------------
		internal static string EscapeFilterValue(string value)
		{
			// Null passes through unchanged, and the filter then gets an empty value.
			if (value == null)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char ch in value)
			{
				// Each special character becomes a backslash plus two hex digits, so "a*b" turns
				// into "a\2ab" and is matched literally rather than as a wildcard.
				switch (ch)
				{
					case '\\':
						sb.Append("\\5c");
						break;
					case '*':
						sb.Append("\\2a");
						break;
					case '(':
						sb.Append("\\28");
						break;
					case ')':
						sb.Append("\\29");
						break;
					case '\0':
						sb.Append("\\00");
						break;
					default:
						sb.Append(ch);
						break;
				}
			}

			return sb.ToString();
		}

		//----------------------------------------------------------------------
		// GetDistinguishedDomainName()
		// 
		// this function gets DN style name for give flat domain name
		// using Translate() method, and the query result is cached in 
		// StringDictionary to increase performance.
		//----------------------------------------------------------------------
		internal static string GetDistinguishedDomainName(string flatDomainName)
		{
			// first lookup query-result-cache

			if (domainNameTable.ContainsKey(flatDomainName))
			{
				// Read without the lock, so readers can run alongside a writer that holds
				// domainNameTableSync.
				return domainNameTable[flatDomainName];
			}

			StringBuilder sb = new StringBuilder(1024);
			// cch starts as the buffer capacity in characters and is passed by ref so the call can
			// report the length it used.
			int cch = sb.Capacity;
			// The trailing backslash makes the flat name a SAM-compatible domain-only name, so
			// TranslateName yields the domain's DN; any result other than 1 counts as failure.
			if (Wrapper.TranslateName(
					flatDomainName + "\\",
					(int)Wrapper.EXTENDED_NAME_FORMAT.NameSamCompatible,
					(int)Wrapper.EXTENDED_NAME_FORMAT.NameFullyQualifiedDN,
					sb,
					ref cch) != 1)
			{
				return null;
			}

			// cache the result
			lock (domainNameTableSync)
			{
				// Re-checked under the lock because another thread may have added the same key
				// since the unlocked lookup; Add throws on a duplicate key.
				if (!domainNameTable.ContainsKey(flatDomainName))
				{
					domainNameTable.Add(flatDomainName, sb.ToString());
				}
			}

			return sb.ToString();
		}

		//----------------------------------------------------------------------
		// ValidateName()
		//----------------------------------------------------------------------
		public static ValidateResult ValidateName( 
			string nameIn, 
			out string nameOut)
		{
			nameOut = null;
			string validateString = null;

			string domainName;
			string logonName;
			try
			{
				SplitSamName(nameIn, out domainName, out logonName);
			}
			catch // invalid nameIn format
			{
				// Only SplitSamName's exception is caught, so a malformed name comes back as
				// Invalid instead of propagating.
				return ValidateResult.Invalid;						
			}

			if (domainName == null) // no domain name specified
			{
				// search as a Universal user

				DirectoryEntry rootEntry;
				string domainNC;
				DirectoryEntry universalEntry;
				DirectorySearcher searcher;
				SearchResultCollection results;
				try
				{
					// With no domain given, the name is looked up through the global catalog from
					// the forest root naming context, so every domain is searched.
					rootEntry = new DirectoryEntry("GC://RootDSE");
					domainNC = rootEntry.Properties["rootDomainNamingContext"][0].ToString();
					universalEntry = new DirectoryEntry("GC://" + domainNC);
					searcher = new DirectorySearcher(universalEntry);
					// Matches user accounts, or groups whose groupType has the universal scope bit
					// 0x8 set through the bitwise-OR matching rule; only Universal groups are
					// replicated forest-wide to the catalog.
					searcher.Filter = 
						"(&(" +
							"samAccountName=" + EscapeFilterValue(logonName) + ")" +
							"(|(" +
								"&(objectCategory=person)(objectClass=user)" +
								")" +
							"(&" +
								"(objectCategory=group)" +
								"(groupType:1.2.840.113556.1.4.804:=" + 
									"8)" +  // is a Universal group
								")" +
							"))";
					results = searcher.FindAll();
				}
				catch (Exception e)
				{
					throw new LMException(
						LMExceptionType.Directory_GlobalCatalogError,
						e);
				}

				// the entries, the searcher and the results are released on every way out
				using (rootEntry)
				using (universalEntry)
				using (searcher)
				using (results)
				{
					// zero should be OK (when not exist), 
					// but maybe this domain should not be allowed to use

					if (results.Count == 0)
					{
						return ValidateResult.NotFound;
					}

					// Two matches mean the bare logon name exists in more than one domain, so the
					// caller has to qualify it.
					if (results.Count > 1) // more than one found 
					{
						// SAM name is ambiguous
						return ValidateResult.Ambiguous;
					}

					// The DN is turned back into DOMAIN\name below, which gives the canonical
					// domain-qualified form even when the input had no domain.
					validateString = results[0].Properties["distinguishedName"][0].ToString();
				}
			}
			else
			{
				// 1) get DN style name for given flat domain name

				string distinguishedDomainName = GetDistinguishedDomainName(domainName);

				if (distinguishedDomainName == null) // can not be converted
				{
					// A domain that cannot be translated is reported as NotFound, not as an error.
					return ValidateResult.NotFound;
				}

				// 2) search in this domain context

				DirectoryEntry entry;
				DirectorySearcher searcher;
				SearchResultCollection results;
			
				try
				{
					entry = new DirectoryEntry("LDAP://" + distinguishedDomainName);
					searcher = new DirectorySearcher(entry);
	
					searcher.Filter = 
						"(&(" +
							"samAccountName=" + EscapeFilterValue(logonName) +	")" +
							"(|(" +
								"&(objectCategory=person)(objectClass=user)" +
								")" +
							"(&" +
								"(objectCategory=group)" +
								"(groupType:1.2.840.113556.1.4.804:=" + 
									"8)" +  // is a Universal group
								")" +
							"))";
					results = searcher.FindAll();
				}
				catch (Exception e)
				{
					throw new LMException(
						LMExceptionType.Directory_ActiveDirectoryError,
						e);
				}

				using (entry)
				using (searcher)
				using (results)
				{
					// zero should be OK (when not exist), 
					// but maybe this domain should not be allowed to use
					if (results.Count == 0) 
					{
						return ValidateResult.NotFound;
					}

					if (results.Count > 1) // more than one found 
					{
						// SAM name is ambiguous
						return ValidateResult.Ambiguous;
					}

					validateString = results[0].Properties["distinguishedName"][0].ToString();
				}
			}
			
			// 3) canonicalize the first-found domain-name/logon-name
			//    firstly convert to canonical name

			StringBuilder sb = new StringBuilder(1024);
			int cch = sb.Capacity;
			if (Wrapper.TranslateName(
					validateString,
					(int)Wrapper.EXTENDED_NAME_FORMAT.NameFullyQualifiedDN,
					(int)Wrapper.EXTENDED_NAME_FORMAT.NameSamCompatible,
					sb,
					ref cch) != 1)
			{
				// A DN that cannot be translated back counts as NotFound, and nameOut stays null.
				return ValidateResult.NotFound;
			}

			nameOut = sb.ToString();

			return ValidateResult.Valid;
		}
	
		//----------------------------------------------------------------------
		// GetDirectoryUser()
		//----------------------------------------------------------------------
		public static DirectoryUser GetDirectoryUser(AuthenticatedUser authUser)
		{
			DirectoryUser dirUser = null;
			string dirUserId = authUser.AuthUserId;

			string domainName;
			string logonName;
			
			// first split it

			SplitSamName(dirUserId, out domainName, out logonName);

			// get DN style name for flat domain name
			// firstly lookup the query-result-cache for DN name of the domain

			string distinguishedDomainName = GetDistinguishedDomainName(domainName);

			if (distinguishedDomainName == null) // can not be converted
			{
				throw new LMException(
					LMExceptionType.Directory_UnrecogonizedDomain,
					new ParamList(
					new Param("Param_DomainName", domainName),
					new Param("Param_WindowsUserId", dirUserId))
					);
			}
	
			SearchResultCollection results;
			SearchResult result = null;
			DirectoryEntry entry;
			DirectorySearcher searcher;
			try
			{
				entry = new DirectoryEntry("LDAP://" + distinguishedDomainName);
				searcher = new DirectorySearcher(entry);
				// Unlike ValidateName, groups are excluded here, because only a person account can
				// carry a profile.
				searcher.Filter = 
					"(&(" +
						"samAccountName=" + EscapeFilterValue(logonName) +  
						")(" +
						"objectCategory=person" +    // is a user. counld be a mail-user
						")(" +
						"objectClass=user" +         // is a user
						"))";
			
				// retrieve some properties we will need now
				searcher.PropertiesToLoad.Add("cn");
				searcher.PropertiesToLoad.Add("mail");
				// Only cn and mail are loaded, so other properties read from this result will be
				// empty.
				results = searcher.FindAll();
			}
			catch (Exception e)
			{
				throw new LMException(
					LMExceptionType.Directory_ActiveDirectoryError,
					e);

			}

			// checking; the result keeps its loaded properties once the collection is released

			using (entry)
			using (searcher)
			using (results)
			{
				if (results.Count == 0) // not found
				{
					// Not finding the user gives a null result; duplicates and missing mail throw
					// instead.
					return null;
				}

				if (results.Count > 1)
				{
					// non-unique key
					throw new LMException(
						LMExceptionType.Directory_NameNotUnique, 
						new ParamList(
						new Param("Param_WindowsUserId", dirUserId))
						);
				}

				result = results[0];
			}

			// then build this object

			dirUser = new DirectoryUser(dirUserId);

			dirUser.Name = result.Properties["cn"][0].ToString();

			// A mail attribute that is not set comes back as an empty collection.
			if (result.Properties["mail"] == null || result.Properties["mail"].Count == 0)
			{
				throw new LMException(
					LMExceptionType.Directory_UserWithoutEMail, 
					new ParamList(
					new Param("Param_WindowsUserId", dirUserId))
					);
			}
			dirUser.Email = result.Properties["mail"][0].ToString();


			// then resolve the user's LMUserId according to the setting in .config 

			string lmUserIdPolicy = configuration.ConferenceCenter.CcDirectoryServiceParametersDictionary["accountNamePolicy"];

			if (lmUserIdPolicy != null)
			{
				// IsInterned returns the pooled instance or null, so the == tests below compare
				// against the interned literals; a policy string that is not interned becomes null
				// and falls through to the config error.
				lmUserIdPolicy = string.IsInterned(lmUserIdPolicy);

				if (lmUserIdPolicy == "emailfullname")
				{
					dirUser.LMUserId = dirUser.Email;
				}
				else if (lmUserIdPolicy == "emailnickname")
				{
					string email = dirUser.Email;
					// An e-mail without '@' makes IndexOf return -1, and Substring then throws
					// ArgumentOutOfRangeException rather than an LMException.
					dirUser.LMUserId = email.Substring(0, email.IndexOf("@"));
				}
				else if (lmUserIdPolicy == "logonusername")
				{
					dirUser.LMUserId = logonName;
				}
				else
				{
					throw new LMException(LMExceptionType.Config_MissingOrInvalidItem);
				}
			}
			else
			{
				throw new LMException(LMExceptionType.Config_MissingOrInvalidItem);
			}

			// then resolve the user's LMRole

			if (authUser.IsInRole(LMRoleType.Administrator))
			{
				dirUser.LMRole = LMRoleType.Administrator;
			}
			else if (authUser.IsInRole(LMRoleType.Dialin))
			{
				dirUser.LMRole = LMRoleType.Dialin;
			}
			else if (authUser.IsInRole(LMRoleType.Organizer))
			{
				dirUser.LMRole = LMRoleType.Organizer;
			}
			else // is a Member by default. a sure conference role
			{
				dirUser.LMRole = LMRoleType.Member;
			}

			return dirUser;
		}
	}

	//
	// DirectoryUser class
	//
	public class DirectoryUser
	{
		private readonly CultureInfo Invc = CultureInfo.InvariantCulture;

		// the Windows user ID
		private string dirUserId = null;

		// the unique ID, which should be unique in the system
		private string lmUserId = null;
		
		private string name = null;
		private string email = null;
		private LMRoleType lmRole = LMRoleType.Unknown;

		public DirectoryUser(string userId)
		{
			this.dirUserId = userId;
		}

		public string DirUserId
		{
			get
			{
				return dirUserId;
			}
		}

		public string Email
		{
			get
			{
				return email;
			}
			set
			{
				this.email = value;
			}
		}


		public LMRoleType LMRole
		{
			get
			{
				return lmRole;
			}

			set
			{
				this.lmRole = value;
			}
		}

		public string LMUserId
		{
			get
			{
				return lmUserId;
			}

			set
			{
				this.lmUserId = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				this.name = value;
			}
		}
	}

	//
	// ValidateResult enum
	//
	public enum ValidateResult
	{
		Valid,
		Invalid,
		NotFound,
		Ambiguous
	}
}
