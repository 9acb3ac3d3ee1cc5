/*
 * Entry page that routes a signed-in user by account status. On the first load, UserNotFound goes
 * to Create.aspx, and an Ok account goes to the welcome page for its role. Deactivated, deleted or
 * pending accounts go to Denied.htm, and any other status or role raises an LMException. Labels
 * are localized from the "Resources" assembly in the browser's first language. Errors are logged
 * and shown as HTML in results, with detail set by two configuration switches.
 */
namespace LMPortal
{
    using System;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Reflection;
    using System.Resources;
    using System.Threading;
    using System.Globalization;
    using Microsoft.LiveMeeting;

    public class _Default : System.Web.UI.Page
    {
        private readonly CultureInfo Invc = CultureInfo.InvariantCulture;

        protected System.Web.UI.WebControls.HyperLink HelpUrl;
        protected System.Web.UI.WebControls.Label results;
        protected System.Web.UI.WebControls.HyperLink HomeUrl;

        /// <summary>
        /// These stay false unless Page_Load reaches the configuration read, so earlier errors are
        /// rendered with minimal detail.
        /// </summary>
        private bool exceptionInnerExceptions = false;
        private bool exceptionStackTrace = false;

        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // The no-cache setting keeps browsers from reusing an old redirect decision after
                // the account status changes.
                Response.Cache.SetCacheability(HttpCacheability.ServerAndNoCache);

                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Assembly myAssembly = Assembly.Load("Resources");
                ResourceManager myResourceManager = new ResourceManager("Resources", myAssembly);
                if (Request.UserLanguages != null)
                {
                    Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
                }
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

                HelpUrl.Text = myResourceManager.GetString("Url_Help");
                HelpUrl.ToolTip = myResourceManager.GetString("ToolTip_Help");
                HomeUrl.Text = myResourceManager.GetString("Url_Home");
                HomeUrl.ToolTip = myResourceManager.GetString("ToolTip_Home");

                results.Text = "";
                
                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                this.exceptionInnerExceptions = liveMeetingService.Configuration.ConferenceCenter.CcExceptionInnerExceptions;
                this.exceptionStackTrace = liveMeetingService.Configuration.ConferenceCenter.CcExceptionStackTrace;

                // Routing happens only on the first GET; a postback just refreshes the localized
                // labels.
                if (!IsPostBack)
                {
                    LMUser myLMUser;
                    Status status = liveMeetingService.GetUserStatus(authenticatedUser, out myLMUser);
                    switch (status)
                    {
                        case Status.UserNotFound:
                            Response.Redirect("Create.aspx");
                            break;
                        case Status.Ok:
                            // The role picks the page; for example, a Member goes to
                            // "WelcomeMember.htm", and a role outside the three known ones raises
                            // GetStatusInvalidRole.
                            switch (myLMUser.LMRole)
                            {
                                case LMRoleType.Administrator:
                                    Response.Redirect("WelcomeAdministrator.htm");
                                    break;
                                case LMRoleType.Organizer:
                                    Response.Redirect("WelcomeOrganizer.htm");
                                    break;
                                case LMRoleType.Member:
                                    Response.Redirect("WelcomeMember.htm");
                                    break;
                                default:
                                    throw new LMException(LMExceptionType.GetStatusInvalidRole, new ParamList(new Param("Param_Role", myLMUser.LMRole.ToString())));
                            }
                            break;
                        case Status.UserDeactivated:
                        case Status.UserDeleted:
                        case Status.UserPending:
                            Response.Redirect("Denied.htm");
                            break;
                        default:
                            throw new LMException(LMExceptionType.GetStatusInvalid, new ParamList(new Param("Param_Status", status.ToString())));
                    }                
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                results.Text = LMException.ToHtml(exception, this.exceptionInnerExceptions, this.exceptionStackTrace);
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }
        
        /// <summary>
        ///    Required method for Designer support - do not modify
        ///    the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
