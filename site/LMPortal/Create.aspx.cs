/*
 * Lets a signed-in user create their own account. On every request Page_Load localizes the labels
 * from the "Resources" assembly in the browser's first language, hides the action controls and
 * reads the exception-display switches. On the first load it also checks the caller's status. A
 * missing account reveals Create and Cancel buttons, an Ok account goes to Default.aspx, and
 * deactivated, deleted or pending accounts go to Denied.htm. CreateButton_Click creates the
 * account and then either shows the generated password with a Next button or redirects to the
 * role's welcome page. NextButton_Click checks the status again and redirects by role.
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

    public class Create : System.Web.UI.Page
    {
        private readonly CultureInfo Invc = CultureInfo.InvariantCulture;

        protected System.Web.UI.WebControls.Label results;
        protected System.Web.UI.WebControls.Label UserIdLabel;
        protected System.Web.UI.WebControls.Label UserId;
        protected System.Web.UI.WebControls.Label Role;
        protected System.Web.UI.WebControls.Label RoleLabel;
        protected System.Web.UI.WebControls.Label PasswordLabel;
        protected System.Web.UI.WebControls.Label Password;
        protected System.Web.UI.WebControls.Button CancelButton;
        protected System.Web.UI.WebControls.Button NextButton;
        protected System.Web.UI.WebControls.Label CreateAccountLabel;
        protected System.Web.UI.WebControls.Button CreateAccountButton;
        protected System.Web.UI.WebControls.HyperLink HelpUrl;
        protected System.Web.UI.WebControls.HyperLink HomeUrl;

        /// <summary>
        /// These stay false until Page_Load reads them from configuration, so an error raised
        /// before that point is rendered without inner exceptions or stack trace.
        /// </summary>
        private bool exceptionInnerExceptions = false;
        private bool exceptionStackTrace = false;

        /// <summary>
        /// Runs before the button handlers on a postback, so the resets and settings here are in
        /// place when a click handler runs.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // ServerAndNoCache lets the server cache the output but tells clients and proxies
                // not to, so a page showing a password is not kept by the browser.
                Response.Cache.SetCacheability(HttpCacheability.ServerAndNoCache);

                AuthenticatedUser authenticatedUser = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
                if (!authenticatedUser.IsAuthenticated)
                {
                    throw new LMException(LMExceptionType.NotAuthenticated);
                }

                Assembly myAssembly = Assembly.Load("Resources");
                ResourceManager myResourceManager = new ResourceManager("Resources", myAssembly);
                // The first Accept-Language entry picks the culture; CreateSpecificCulture turns a
                // neutral tag like "fr" into a specific one such as "fr-FR". With no header, the
                // thread keeps its current culture.
                if (Request.UserLanguages != null)
                {
                    Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
                }
                // ResourceManager.GetString looks up strings by the UI culture, so it must follow
                // the culture chosen above before any label is filled.
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

                CreateAccountLabel.Text = myResourceManager.GetString("Label_CreateAccount");
                UserIdLabel.Text = myResourceManager.GetString("Label_UserId");
                RoleLabel.Text = myResourceManager.GetString("Label_Role");
                PasswordLabel.Text = myResourceManager.GetString("Label_Password");
                CreateAccountButton.Text = myResourceManager.GetString("Button_CreateAccount");
                CreateAccountButton.ToolTip = myResourceManager.GetString("ToolTip_CreateAccount");
                CancelButton.Text = myResourceManager.GetString("Button_Cancel");
                CancelButton.ToolTip = myResourceManager.GetString("ToolTip_CancelCreateAccount");
                NextButton.Text = myResourceManager.GetString("Button_Next");
                NextButton.ToolTip = myResourceManager.GetString("ToolTip_GoWelcome");
                HelpUrl.Text = myResourceManager.GetString("Url_Help");
                HelpUrl.ToolTip = myResourceManager.GetString("ToolTip_Help");
                HomeUrl.Text = myResourceManager.GetString("Url_Home");
                HomeUrl.ToolTip = myResourceManager.GetString("ToolTip_Home");

                // These are reset on every request, including postbacks, so a control is shown
                // only when a branch below or a click handler turns it on again.
                CreateAccountButton.Visible = false;
                CancelButton.Visible = false;
                NextButton.Visible = false;
                PasswordLabel.Visible = false;
                Password.Text = "";
                // Because results is cleared here first, the += lines in CreateButton_Click start
                // from an empty string on each postback.
                results.Text = "";

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                this.exceptionInnerExceptions = liveMeetingService.Configuration.ConferenceCenter.CcExceptionInnerExceptions;
                this.exceptionStackTrace = liveMeetingService.Configuration.ConferenceCenter.CcExceptionStackTrace;

                // The status check and redirects run only on the first GET; on a postback, the
                // click handler decides what happens.
                if (!IsPostBack)
                {
                    if (!liveMeetingService.Configuration.ConferenceCenter.CcAccountCreate)
                    {
                        results.Text = myResourceManager.GetString("Info_4006");
                    }
                    else
                    {
                        LMUser myLMUser;
                        Status status = liveMeetingService.GetUserStatus(authenticatedUser, out myLMUser);
                        switch (status)
                        {
                            case Status.UserNotFound:
                                // CcAccountCreate is known to be true in this branch, so the
                                // Create button is shown.
                                CreateAccountButton.Visible = liveMeetingService.Configuration.ConferenceCenter.CcAccountCreate;
                                CancelButton.Visible = true;
                                // The ID and role come from the user record that GetUserStatus
                                // returned for the not-found account.
                                UserId.Text = myLMUser.LMUserId;
                                Role.Text = myLMUser.LMRole.ToString();
                                break;
                            case Status.Ok:
                                // Response.Redirect ends the request by throwing
                                // ThreadAbortException, which the empty catch below absorbs so
                                // that it is not logged or shown as an error.
                                Response.Redirect("Default.aspx");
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
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                // Errors are turned into HTML in the results label, with detail controlled by the
                // two configuration switches.
                results.Text = LMException.ToHtml(exception, this.exceptionInnerExceptions, this.exceptionStackTrace);
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run before base.OnInit so that the Load and Click handlers are
        /// attached before the page raises those events.
        /// </summary>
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
            this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
            this.CreateAccountButton.Click += new System.EventHandler(this.CreateButton_Click);
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        /// <summary>
        /// Creates the account for the signed-in caller, not for a name taken from the form.
        /// </summary>
        private void CreateButton_Click(object sender, System.EventArgs e)
        {
            try
            {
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
                
                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                LMUser myLMUser;
                Status status = liveMeetingService.CreateUser(authenticatedUser, out myLMUser);
                switch (status)
                {
                    case Status.UserCreated:
                        // With CcPasswordDisplay on, the page stays put and shows the ID, role and
                        // generated password along with two info lines and a Next button;
                        // otherwise it redirects straight to the role's welcome page.
                        if (liveMeetingService.Configuration.ConferenceCenter.CcPasswordDisplay)
                        {
                            UserId.Text = myLMUser.LMUserId;
                            Role.Text = myLMUser.LMRole.ToString();
                            PasswordLabel.Visible = true;
                            Password.Text = myLMUser.LMPassword;
                            NextButton.Visible = true;
                            results.Text += myResourceManager.GetString("Info_4007") + "<br>";
                            results.Text += myResourceManager.GetString("Info_4008");
                        }
                        else
                        {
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
                                    // A role outside the three known ones raises
                                    // CreateRoleInvalid, which the general catch renders into
                                    // results.
                                    throw new LMException(LMExceptionType.CreateRoleInvalid, new ParamList(new Param("Param_Role", myLMUser.LMRole.ToString())));
                            }
                        }
                        break;
                    case Status.UserDeleted:
                    case Status.UserDeactivated:
                    case Status.UserPending:
                        // An account that already exists in a blocked state is sent to the denial
                        // page instead of being shown.
                        Response.Redirect("Denied.htm");
                        break;
                    default:
                        throw new LMException(LMExceptionType.CreateStatusInvalid, new ParamList(new Param("Param_Status", status.ToString())));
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

        /// <summary>
        /// No redirect happens here, so there is no ThreadAbortException catch. The buttons hidden
        /// by Page_Load stay hidden, and only the cancel message is shown.
        /// </summary>
        private void CancelButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                Assembly myAssembly = Assembly.Load("Resources");
                ResourceManager myResourceManager = new ResourceManager("Resources", myAssembly);
                if (Request.UserLanguages != null)
                {
                    Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
                }
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

                results.Text = myResourceManager.GetString("Info_4001");
            }
            catch (Exception exception)
            {
                LogManager.Log(exception);
                results.Text = LMException.ToHtml(exception, this.exceptionInnerExceptions, this.exceptionStackTrace);
            }
        }

        /// <summary>
        /// Reached only after the password display; it checks the status again rather than trusting
        /// the earlier page state.
        /// </summary>
        private void NextButton_Click(object sender, System.EventArgs e)
        {
            try
            {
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

                Services liveMeetingService = new Services(HttpContext.Current.Request.ApplicationPath);
                LMUser myLMUser;
                Status status = liveMeetingService.GetUserStatus(authenticatedUser, out myLMUser);
                // Only Ok leads on to a welcome page; any other status, including UserCreated,
                // raises GetStatusInvalid.
                switch (status)
                {
                    case Status.Ok:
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
                    default:
                        throw new LMException(LMExceptionType.GetStatusInvalid, new ParamList(new Param("Param_Status", status.ToString())));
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
    }
}
