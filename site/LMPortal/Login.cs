namespace LMPortal
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Microsoft.LiveMeeting;

    public class Login : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HyperLink HelpUrl;
        protected System.Web.UI.WebControls.Label results;
        protected System.Web.UI.WebControls.HyperLink HomeUrl;
        protected System.Web.UI.WebControls.Label LoginLabel;
        private readonly System.Globalization.CultureInfo Invc = System.Globalization.CultureInfo.InvariantCulture;

        // flags to control appearance of exceptions
        private bool exceptionInnerExceptions = false;
        /// <summary>
        /// Both flags stay false until configuration is read, so errors raised before that point
        /// are shown without inner exceptions or stack traces.
        /// </summary>
        private bool exceptionStackTrace = false;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Response.Redirect ends the request by throwing ThreadAbortException; the empty
            // handler below catches it so a normal redirect is neither logged nor shown as an
            // error.
            try
            {
                // This is set first so that even the error output is not kept by browsers or
                // proxies.
                Response.Cache.SetCacheability(HttpCacheability.ServerAndNoCache);
                
                AuthenticatedUser user = new AuthenticatedUser( User.Identity, System.Web.HttpContext.Current.Request );

                // if the user is not authenticated through integrated login then
                // process has gotten here through a mistake - abort - no cache
                if ( !user.IsAuthenticated )
                {
                    throw new LMException( LMExceptionType.WebPortal );
                }

                // get resource file
                System.Reflection.Assembly assembly = System.Reflection.Assembly.Load( "Resources" );
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager( "Resources", assembly );
                
				// if there are any requests, get the language.
				if (Request.UserLanguages != null)
					// There might be users that have no language setting on their IE, in which case no search for optimal culture will be done. 
					// If there are best language found, use it.
					System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
					// the UI culture follows the current culture.
					System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;

                // GetString looks up the current UI culture, so the labels follow the browser's
                // first listed language.
                LoginLabel.Text = resources.GetString( "Label_Login" );

                // Process help url
                HelpUrl.Text = resources.GetString( "Url_Help" );
                HelpUrl.ToolTip = resources.GetString( "ToolTip_Help" );

                // Process home url
                HomeUrl.Text = resources.GetString( "Url_Home" );
                HomeUrl.ToolTip = resources.GetString( "ToolTip_Home" );
                
                // if account login is disabled show a message (4009) to notify the partner
                Services services = new Services( Request.ApplicationPath );
                // The flags are read before the account-login check and the ticket request, so
                // every later error is shown the configured way.
                exceptionInnerExceptions = services.Configuration.ConferenceCenter.CcExceptionInnerExceptions;
                exceptionStackTrace = services.Configuration.ConferenceCenter.CcExceptionStackTrace;
                if ( !services.Configuration.ConferenceCenter.CcAccountLogin )
                {
                    results.Text = resources.GetString( "Info_4009" );
                    return;
                }

                LMUser lmUser;
                string url;
                // The url is used only on Success.
                Status status = services.GetTicket( user, out lmUser, out url );
                switch( status )
                {
                    case Status.Success:
                        // if login is done, navigate to asp page
                        Response.Redirect( url );
                        break;
                    // These three statuses all go to the same access-denied page.
                    case Status.AuthenticationFailed:
                    case Status.UserNotFound:
                    case Status.UserDisabled:
                        // redirect to error page
                        Response.Redirect( "Denied.htm" );
                        break;
                    case Status.LicenseUnsigned:
                        // redirect to create page
                        Response.Redirect( "Create.aspx" );
                        break;
                    // Any other status becomes an exception carrying the status name, which the
                    // handler below logs and writes into the results label.
                    default:
                        // should never go here since we handle all valid cases of policy response
                        throw new LMException(
                            LMExceptionType.WebPortal_PolicyResponse,
                            new ParamList( new Param( "Param_Status", status.ToString() ) ) );
                }
            }

            // we need to catch thread abort exception else we will end in a
            // recursive loop which will kick us out in 30 secs
            catch ( System.Threading.ThreadAbortException )
            {
            }
             
            catch (Exception ex)
            {
                LogManager.Log(ex);
                results.Text = LMException.ToHtml(ex, exceptionInnerExceptions, exceptionStackTrace);
            }
        }

        #region Web Form Designer generated code
        
        /// <summary>
        /// InitializeComponent attaches Page_Load, so it must run before any page events are
        /// raised.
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
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
