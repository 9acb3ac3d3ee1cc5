/*
 * Exposes SOAP web methods that create, activate, deactivate, delete and query accounts named by
 * authName, change their passwords, and issue a login ticket for the caller. Every method first
 * builds an AuthenticatedUser from the request identity and throws if the caller is not
 * authenticated. It then creates a Services object for the application path and checks a
 * configuration switch. The account methods also require the WebMethodCaller role, while GetTicket
 * needs only CcAccountLogin. Gate failures come back as status strings, results come back as
 * Status enum names, and any exception is logged through LogManager and rethrown to the SOAP
 * layer.
 */
namespace CydeNix
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Services;
    using System.Resources;
    using System.Globalization;
    using Microsoft.LiveMeeting;

    [WebService(Namespace="http://www.microsoft.com/livemeeting/")]
    public class LMWebService : System.Web.Services.WebService
    {
        private static readonly CultureInfo Invc = CultureInfo.InvariantCulture;

        /// <summary>
        /// Returned in place of a Status name when a gate stops the call, so clients must compare
        /// results against these three strings as well as the Status names.
        /// </summary>
        private const string Status_WebMethodCallsDisabled = "WebMethodCallsDisabled";
        private const string Status_LoginDisabled = "LoginDisabled";
        private const string Status_Unauthorized = "Unauthorized";

        public LMWebService()
        {
            //CODEGEN: This call is required by the ASP.NET Web Services Designer
            InitializeComponent();
        }

        #region Component Designer generated code
        
        // Required by the Web Services Designer 
        private IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {        
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The base Dispose runs whether or not the container exists, so base cleanup never
            // depends on components having been created.
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion

        /// <summary>
        /// CacheDuration = 0 turns off output caching, so every call reaches this method and
        /// repeated activations are never answered from an old response.
        /// </summary>
        [WebMethod (Description = "Activates a Live Meeting user account", CacheDuration = 0)]
        public string ActivateAccount(string authName)
        {
            try
            {
                // This is the caller's own identity, used only for the authentication and role
                // gates; the account being changed comes from authName.
                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                // The enable switch is checked before the role, so when calls are disabled even a
                // caller without the role gets WebMethodCallsDisabled rather than Unauthorized.
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }

                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                // The target account is built from the supplied name on the same request, so
                // whatever activation does is applied to authName and not to the caller.
                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                // The Status value is returned by its enum name, e.g. a successful activation
                // produces whatever name ActivateUser's Status has, such as "Ok".
                return liveMeetingService.ActivateUser(modifyAuthenticatedUser).ToString();
            }
            catch (Exception exception)
            {
                // The bare throw keeps the original stack trace, so the fault the client receives
                // matches what was logged.
                LogManager.Log(exception);
                throw;
            }
        }

        [WebMethod (Description = "Changes the password for a Live Meeting user account", CacheDuration = 0)]
        public string ChangePassword(string authName, string password, out string lmUserId, out string name, out string role)
        {
            try
            {
                // Out parameters are cleared first because the gate checks return early; a
                // disabled or unauthorized call therefore leaves all three null.
                lmUserId = null;
                name = null;
                role = null;

                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }

                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                LMUser myLMUser;
                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                // The new password goes to Services together with the target account; the updated
                // user record comes back through myLMUser.
                Status status = liveMeetingService.ChangePassword(modifyAuthenticatedUser, password, out myLMUser);

                // The user details are copied out whatever Status was returned, so callers get the
                // ID, name and role even when the status is not a success.
                lmUserId = myLMUser.LMUserId;
                name = myLMUser.Name;
                role = myLMUser.LMRole.ToString();
                
                return status.ToString();
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }

        [WebMethod (Description = "Creates a new Live Meeting user account", CacheDuration = 0)]
        public string CreateAccount(string authName, out string lmUserId, out string name, out string role, out string password, out string welcomePageUrl)
        {
            try
            {
                // All five outputs start as null so that every early return leaves them defined.
                lmUserId = null;
                name = null;
                role = null;
                password = null;
                welcomePageUrl = null;
                
                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }

                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                LMUser myLMUser;
                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                // CreateUser decides the outcome; the returned Status chooses which branch below
                // runs.
                Status status = liveMeetingService.CreateUser(modifyAuthenticatedUser, out myLMUser);

                lmUserId = myLMUser.LMUserId;
                name = myLMUser.Name;
                role = myLMUser.LMRole.ToString();
                // The password generated for the new account is handed back to the calling client.
                password = myLMUser.LMPassword;

                switch (status)
                {
                    // Only a newly created account gets a welcome page, chosen from its role; for
                    // example, an Organizer gets "WelcomeOrganizer.htm".
                    case Status.UserCreated:
                        switch (myLMUser.LMRole)
                        {
                            case LMRoleType.Administrator:
                                welcomePageUrl = "WelcomeAdministrator.htm";
                                break;
                            case LMRoleType.Organizer:
                                welcomePageUrl = "WelcomeOrganizer.htm";
                                break;
                            case LMRoleType.Member:
                                welcomePageUrl = "WelcomeMember.htm";
                                break;
                            default:
                                // A created account whose role is not one of the three known roles
                                // ends the call with an exception, so the client never receives
                                // its details.
                                throw new LMException(LMExceptionType.CreateRoleInvalid, new ParamList(new Param("Param_Role", myLMUser.LMRole.ToString())));
                        }
                        return status.ToString();
                    // Accounts that already exist in these states, or an Ok status, are reported
                    // with no welcome page.
                    case Status.UserDeleted:
                    case Status.UserDeactivated:
                    case Status.UserPending:
                    case Status.Ok:
                        welcomePageUrl = null;
                        return status.ToString();
                    default:
                        // Any other status becomes a CreateStatusInvalid exception carrying the
                        // status name, which is logged and rethrown.
                        throw new LMException(LMExceptionType.CreateStatusInvalid, new ParamList(new Param("Param_Status", status.ToString())));
                }
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }

        /// <summary>
        /// The same three gates are used as in ActivateAccount, in the same order, before the
        /// target account is deactivated.
        /// </summary>
        [WebMethod (Description = "Deactivates a Live Meeting user account", CacheDuration = 0)]
        public string DeactivateAccount(string authName)
        {
            try
            {
                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }

                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                // The result is DeactivateUser's Status name; nothing else is returned.
                return liveMeetingService.DeactivateUser(modifyAuthenticatedUser).ToString();
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }

        /// <summary>
        /// Deletion is gated like the other account methods and returns only the Status name from
        /// DeleteUser.
        /// </summary>
        [WebMethod (Description = "Deletes a Live Meeting user account", CacheDuration = 0)]
        public string DeleteAccount(string authName)
        {
            try
            {
                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }

                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                return liveMeetingService.DeleteUser(modifyAuthenticatedUser).ToString();
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }

        /// <summary>
        /// Read-only lookup for the account named by authName, still gated by the enable switch and
        /// the WebMethodCaller role.
        /// </summary>
        [WebMethod (Description = "Retrieves the status of a Live Meeting user", CacheDuration = 0)]
        public string GetAccountStatus(string authName, out string lmUserId, out string name, out string role)
        {
            try
            {
                lmUserId = null;
                name = null;
                role = null;

                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                if (!liveMeetingService.Configuration.ConferenceCenter.CcWebMethodCalls)
                {
                    return Status_WebMethodCallsDisabled;
                }
                
                if (!authenticatedUser.IsInRole(LMRoleType.WebMethodCaller))
                {
                    return Status_Unauthorized;
                }

                LMUser myLMUser;
                AuthenticatedUser modifyAuthenticatedUser = new AuthenticatedUser(authName, HttpContext.Current.Request);
                // The returned status describes the target account, and myLMUser supplies the ID,
                // name and role copied out below.
                Status status = liveMeetingService.GetUserStatus(modifyAuthenticatedUser, out myLMUser);

                lmUserId = myLMUser.LMUserId;
                name = myLMUser.Name;
                role = myLMUser.LMRole.ToString();
                
                return status.ToString();
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }

        /// <summary>
        /// Acts only on the caller's own identity and takes no account name, so each caller can
        /// fetch a ticket only for itself.
        /// </summary>
        [WebMethod (Description = "Retrieves a Live Meeting login ticket", CacheDuration = 0)]
        public string GetTicket(out string lmUserId, out string name, out string role, out string ticket)
        {
            try
            {
                lmUserId = null;
                name = null;
                role = null;
                ticket = null;

                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                // Ticket issue is gated by the CcAccountLogin switch instead of CcWebMethodCalls,
                // and no role check follows.
                if (!liveMeetingService.Configuration.ConferenceCenter.CcAccountLogin)
                {
                    return Status_LoginDisabled;
                }

                LMUser myLMUser;
                // Services fills both the user record and the ticket string, overwriting the null
                // set above.
                Status status = liveMeetingService.GetTicket(authenticatedUser, out myLMUser, out ticket);

                lmUserId = myLMUser.LMUserId;
                name = myLMUser.Name;
                role = myLMUser.LMRole.ToString();
                
                return status.ToString();
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                throw;
            }
        }
    }
}
