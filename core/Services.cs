/*
 * Carries out the portal's account and ticket operations against the conference center. Each
 * public call first builds the portal user from the directory through GetLMUser. It then asks for
 * the account with GetAccount, which may push a changed name or role and adopts the role the
 * center reports. StatusOf turns any response into a Status, and Send builds the XML request from
 * the current configuration and posts it. Log records account and ticket events with the user's
 * names and role, and password generation and checks follow the rules of ConferenceCenterSection.
 */
namespace Microsoft.LiveMeeting
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;

    // The portal's account and ticket services. Each call reads the user from the directory and
    // sends one XML request to the conference center at CcUrl:
    //   <Request Action="GetUser|CreateUser|UpdateUser|SetPassword|SetState|GetTicket"
    //            AdminUserId=".." AdminPassword=".." UserId=".." Name=".." Role=".." [Password|State|Timeout]=".."/>
    // and gets one response:
    //   <Response Result="Ok|NotFound|AuthenticationFailed" State="Active|Deactivated|Deleted|Pending"
    //             Name=".." Role=".." TicketUrl=".."/>
    public class Services
    {
        private string applicationPath;

        public Services(string applicationPath)
        {
            this.applicationPath = applicationPath;
        }

        /// <summary>
        /// Read on every access, so values changed by SaveCopy are used from the next call on.
        /// </summary>
        public Configuration Configuration
        {
            get { return ConfigurationManager.Load(); }
        }

        //----------------------------------------------------------------------
        // the user as the directory gives it, and its account at the conference center
        //----------------------------------------------------------------------
        private LMUser GetLMUser(AuthenticatedUser authUser)
        {
            LMUser lmUser = new LMUser();
            DirectoryUser dirUser = DirectoryService.GetDirectoryUser(authUser);
            // When the directory has no such user, the LMUser is returned as constructed;
            // GetAccount then returns null if its LMUserId is null.
            if (dirUser != null)
            {
                lmUser.LMUserId = dirUser.LMUserId;
                lmUser.Name = dirUser.Name;
                lmUser.LMRole = dirUser.LMRole;
            }
            return lmUser;
        }

        // Reads the account; with CcAccountUpdate on, a changed name or role is updated first.
        // Gives the response, or null when the user is not in the directory.
        private XmlElement GetAccount(AuthenticatedUser authUser, LMUser lmUser)
        {
            if (lmUser.LMUserId == null)
                return null;
            XmlElement account = Send("GetUser", lmUser, null, null);
            // An update is sent only when the account exists, updates are enabled, and the
            // center's Name or Role differs from the directory's.
            if (account.GetAttribute("Result") == "Ok" && Configuration.ConferenceCenter.CcAccountUpdate
                && (account.GetAttribute("Name") != lmUser.Name || account.GetAttribute("Role") != lmUser.LMRole.ToString()))
            {
                // The UpdateUser response replaces the GetUser one, so the status and role read
                // below come from it.
                account = Send("UpdateUser", lmUser, null, null);
                Log(LMEventType.ACCOUNT_UPDATED, authUser, lmUser);
            }
            if (account.GetAttribute("Result") == "Ok")
                lmUser.LMRole = (LMRoleType)Enum.Parse(typeof(LMRoleType), account.GetAttribute("Role"));
            return account;
        }

        private static Status StatusOf(XmlElement account)
        {
            // A null account, meaning no directory user, and a NotFound result both give
            // UserNotFound; callers that must tell them apart check for null themselves.
            if (account == null || account.GetAttribute("Result") == "NotFound")
                return Status.UserNotFound;
            if (account.GetAttribute("Result") == "AuthenticationFailed")
                return Status.AuthenticationFailed;
            // Any other result, Ok included, is judged by State, and a missing or unknown State
            // throws with the whole response as its parameter.
            switch (account.GetAttribute("State"))
            {
                case "Active":
                    return Status.Ok;
                case "Deactivated":
                    return Status.UserDeactivated;
                case "Deleted":
                    return Status.UserDeleted;
                case "Pending":
                    return Status.UserPending;
                default:
                    throw new LMException(LMExceptionType.ConferenceCenter_RequestFailed,
                        new ParamList(new Param("Param_Response", account.OuterXml)));
            }
        }

        private XmlElement Send(string action, LMUser lmUser, string name, string value)
        {
            ConferenceCenterSection cc = Configuration.ConferenceCenter;
            PortalSection portal = Configuration.Portal;

            XmlDocument request = new XmlDocument();
            XmlElement root = request.CreateElement("Request");
            request.AppendChild(root);
            root.SetAttribute("Action", action);
            root.SetAttribute("AdminUserId", cc.CcAdminUserId);
            root.SetAttribute("AdminPassword", cc.CcAdminPassword);
            root.SetAttribute("UserId", lmUser.LMUserId);
            root.SetAttribute("Name", lmUser.Name);
            root.SetAttribute("Role", lmUser.LMRole.ToString());
            // The optional attribute carries Password, State or Timeout, depending on the action.
            if (name != null)
                root.SetAttribute(name, value);
            // With tracing on, the whole request text and later the whole response text go to the
            // trace log.
            if (cc.CcTraceXml)
                LogManager.LogTrace(request.OuterXml);

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(cc.CcUrl);
            webRequest.Method = "POST";
            webRequest.ContentType = "text/xml; charset=utf-8";
            // Clearing the proxy bypasses any default proxy, so a proxy is used only when
            // ProxyAddress is set, with credentials only when ProxyUserName is set.
            webRequest.Proxy = null;
            if (portal.ProxyAddress != "")
            {
                WebProxy proxy = new WebProxy(portal.ProxyAddress);
                if (portal.ProxyUserName != "")
                    proxy.Credentials = new NetworkCredential(portal.ProxyUserName, portal.ProxyPassword);
                webRequest.Proxy = proxy;
            }
            byte[] body = Encoding.UTF8.GetBytes(request.OuterXml);
            using (Stream stream = webRequest.GetRequestStream())
                stream.Write(body, 0, body.Length);

            XmlDocument response = new XmlDocument();
            // GetResponse throws WebException for HTTP error statuses, so such failures reach the
            // caller as exceptions rather than as a Status.
            using (WebResponse webResponse = webRequest.GetResponse())
            using (Stream stream = webResponse.GetResponseStream())
                response.Load(stream);
            if (cc.CcTraceXml)
                LogManager.LogTrace(response.OuterXml);
            return response.DocumentElement;
        }

        private static void Log(LMEventType eventType, AuthenticatedUser authUser, LMUser lmUser)
        {
            LogManager.Log(new LMEvent(eventType, new ParamList(
                new Param("Param_WindowsUserId", authUser.AuthUserId),
                new Param("Param_UserId", lmUser.LMUserId),
                new Param("Param_Role", lmUser.LMRole.ToString()))));
        }

        //----------------------------------------------------------------------
        // password rules
        //----------------------------------------------------------------------
        private bool IsLegalPassword(string password)
        {
            ConferenceCenterSection cc = Configuration.ConferenceCenter;
            // With CcPasswordLength 8, a 7-character password fails, and so does one longer than
            // 32, whatever its characters.
            if (password.Length < cc.CcPasswordLength || password.Length > cc.MaxPasswordLength)
                return false;
            bool[] kinds = new bool[4];
            foreach (char c in password)
            {
                // Every character must come from CcPasswordCharacters; any character not listed
                // there is refused.
                if (cc.CcPasswordCharacters.IndexOf(c) < 0)
                    return false;
                int kind = ConferenceCenterSection.KindOf(c);
                if (kind >= 0)
                    kinds[kind] = true;
            }
            // Each required kind must appear at least once: with digits required, "abcdefgh" fails
            // and "abcdefg1" passes.
            return (kinds[0] || !cc.CcPasswordRequireUpperCase) && (kinds[1] || !cc.CcPasswordRequireLowerCase)
                && (kinds[2] || !cc.CcPasswordRequireDigit) && (kinds[3] || !cc.CcPasswordRequireSpecialCharacter);
        }

        // A random password of CcPasswordLength characters from CcPasswordCharacters that keeps
        // every rule
        private string NewPassword()
        {
            ConferenceCenterSection cc = Configuration.ConferenceCenter;
            // Each character is chosen by reading four bytes from the cryptographic generator as
            // an unsigned number and taking it modulo the size of the character set.
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            byte[] bytes = new byte[4];
            // Up to 1000 candidates are tried; settings that no candidate can meet, such as a
            // required digit with no digit in CcPasswordCharacters, end in
            // Config_MissingOrInvalidItem.
            for (int attempt = 0; attempt < 1000; attempt++)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < cc.CcPasswordLength; i++)
                {
                    random.GetBytes(bytes);
                    sb.Append(cc.CcPasswordCharacters[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)cc.CcPasswordCharacters.Length)]);
                }
                if (IsLegalPassword(sb.ToString()))
                    return sb.ToString();
            }
            throw new LMException(LMExceptionType.Config_MissingOrInvalidItem);
        }

        //----------------------------------------------------------------------
        // account calls
        //----------------------------------------------------------------------
        public Status GetUserStatus(AuthenticatedUser authUser, out LMUser lmUser)
        {
            lmUser = GetLMUser(authUser);
            return StatusOf(GetAccount(authUser, lmUser));
        }

        public Status CreateUser(AuthenticatedUser authUser, out LMUser lmUser)
        {
            lmUser = GetLMUser(authUser);
            XmlElement account = GetAccount(authUser, lmUser);
            // Only a directory user without an account goes on; a missing directory user gives
            // UserNotFound, and an existing account gives the Status of its state.
            if (account == null || account.GetAttribute("Result") != "NotFound")
                return StatusOf(account);

            string password = NewPassword();
            Status status = StatusOf(Send("CreateUser", lmUser, "Password", password));
            if (status != Status.Ok)
                return status;
            // The generated password is handed back to the caller only here, on creation.
            lmUser.LMPassword = password;
            Log(LMEventType.ACCOUNT_CREATED, authUser, lmUser);
            return Status.UserCreated;
        }

        public Status ChangePassword(AuthenticatedUser authUser, string password, out LMUser lmUser)
        {
            lmUser = GetLMUser(authUser);
            Status status = StatusOf(GetAccount(authUser, lmUser));
            // NotFound maps to NoSuchUser and any state other than Active to IllegalUser, both
            // before the password is checked.
            if (status == Status.UserNotFound)
                return Status.NoSuchUser;
            if (status != Status.Ok)
                return Status.IllegalUser;
            if (!IsLegalPassword(password))
                return Status.IllegalPassword;

            // PasswordChanged follows once the SetPassword request returns without an exception.
            Send("SetPassword", lmUser, "Password", password);
            Log(LMEventType.ACCOUNT_PASSWORD_CHANGED, authUser, lmUser);
            return Status.PasswordChanged;
        }

        private Status SetState(AuthenticatedUser authUser, string state, LMEventType eventType)
        {
            LMUser lmUser = GetLMUser(authUser);
            XmlElement account = GetAccount(authUser, lmUser);
            // The state is changed only for an account whose Result is Ok; otherwise its Status is
            // returned without logging.
            if (account == null || account.GetAttribute("Result") != "Ok")
                return StatusOf(account);
            // The event is logged and the status of the SetState response returned.
            Status status = StatusOf(Send("SetState", lmUser, "State", state));
            Log(eventType, authUser, lmUser);
            return status;
        }

        public Status ActivateUser(AuthenticatedUser authUser)
        {
            return SetState(authUser, "Active", LMEventType.ACCOUNT_ACTIVATED);
        }

        public Status DeactivateUser(AuthenticatedUser authUser)
        {
            return SetState(authUser, "Deactivated", LMEventType.ACCOUNT_DEACTIVATED);
        }

        public Status DeleteUser(AuthenticatedUser authUser)
        {
            return SetState(authUser, "Deleted", LMEventType.ACCOUNT_DELETED);
        }

        public Status GetTicket(AuthenticatedUser authUser, out LMUser lmUser, out string url)
        {
            url = null;
            lmUser = GetLMUser(authUser);
            XmlElement account = GetAccount(authUser, lmUser);
            Status status;
            switch (StatusOf(account))
            {
                case Status.Ok:
                    // CcTicketTimeout is sent as its decimal text, so 300 becomes "300".
                    XmlElement ticket = Send("GetTicket", lmUser, "Timeout", Configuration.ConferenceCenter.CcTicketTimeout.ToString());
                    status = StatusOf(ticket);
                    if (status == Status.Ok)
                    {
                        status = Status.Success;
                        // Only a ticket response in the Active state yields Success and a URL; any
                        // other status is passed back as it is.
                        url = ticket.GetAttribute("TicketUrl");
                    }
                    break;
                case Status.UserNotFound:
                    // No directory user gives UserNotFound, while a directory user with no account
                    // gives LicenseUnsigned, as does a pending account.
                    status = account == null ? Status.UserNotFound : Status.LicenseUnsigned;
                    break;
                case Status.UserPending:
                    status = Status.LicenseUnsigned;
                    break;
                case Status.AuthenticationFailed:
                    status = Status.AuthenticationFailed;
                    break;
                // Deactivated and Deleted accounts both end here as UserDisabled.
                default:
                    status = Status.UserDisabled;
                    break;
            }
            // Every outcome is logged once, and it is logged as granted only for Success.
            Log(status == Status.Success ? LMEventType.TICKET_GRANTED : LMEventType.TICKET_DENIED, authUser, lmUser);
            return status;
        }
    }
}
