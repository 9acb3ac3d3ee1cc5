/*
 * Runs an ASP.NET page where an authenticated user sets a new password, with all visible text
 * taken from a "Resources" assembly in the browser's first language. Page_Load runs on every
 * request: it localizes the controls, resets their visibility and reads the exception-display
 * flags into fields. Only on the first request does it check that password changes are enabled and
 * look up the user's status. ASP.NET raises Load before button click events, so the click handlers
 * see the flags Page_Load set. The change button compares the two entries and then calls the
 * services layer, while cancel only locks the form.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;
using Microsoft.LiveMeeting;

namespace LMPortal {
	public class ChangePassword : System.Web.UI.Page {
		protected System.Web.UI.WebControls.Label results;
		protected System.Web.UI.WebControls.HyperLink HelpUrl;
		protected System.Web.UI.WebControls.Label Role;
		protected System.Web.UI.WebControls.Label UserId;
		protected System.Web.UI.WebControls.Label RoleLabel;
		protected System.Web.UI.WebControls.Label PasswordLabel;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.WebControls.Button ChangePasswordButton;
		protected System.Web.UI.WebControls.Label ChangePassswordLabel;
		protected System.Web.UI.WebControls.TextBox Password;
		protected System.Web.UI.WebControls.TextBox PasswordConfirm;
		protected System.Web.UI.WebControls.Label PasswordConfirmLabel;
		protected System.Web.UI.WebControls.Label UserIdLabel;
		protected System.Web.UI.WebControls.HyperLink HomeUrl;

		// For invariant strings in the UI
		private readonly CultureInfo Invc = CultureInfo.InvariantCulture;
		/// <summary>
		/// Read in Page_Load and passed to LMException.ToHtml by every catch to decide how much
		/// exception detail appears in results; if Page_Load fails before reading them, both stay
		/// false.
		/// </summary>
		private bool exceptionInnerExceptions = false;
		private bool exceptionStackTrace = false;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
			this.ChangePasswordButton.Click += new System.EventHandler(this.ChangePasswordButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Builds an HTML fragment that always starts with the configured password length line,
		/// then adds one line per required character class listing its allowed characters, each
		/// ending in "&lt;br&gt;"; with only upper case and digits required, the result has three
		/// lines.
		/// </summary>
		private string PasswordRules() {
			string results;
			Services services = new Microsoft.LiveMeeting.Services(HttpContext.Current.Request.ApplicationPath);
			Assembly a = Assembly.Load("Resources");
			ResourceManager rm = new ResourceManager("Resources", a);

			results = rm.GetString("Info_4014") + " " + services.Configuration.ConferenceCenter.CcPasswordLength.ToString() + "<br>";
			if (services.Configuration.ConferenceCenter.CcPasswordRequireUpperCase) {
				results = results + rm.GetString("Info_4015") + " " + 
					services.Configuration.ConferenceCenter.CcPasswordUpperCaseCharacters + "<br>";
			}
			if (services.Configuration.ConferenceCenter.CcPasswordRequireLowerCase) {
				results = results + rm.GetString("Info_4016") + " " + 
					services.Configuration.ConferenceCenter.CcPasswordLowerCaseCharacters + "<br>";
			}
			if (services.Configuration.ConferenceCenter.CcPasswordRequireDigit) {
				results = results + rm.GetString("Info_4017") + " " + 
					services.Configuration.ConferenceCenter.CcPasswordDigitCharacters + "<br>";
			}
			if (services.Configuration.ConferenceCenter.CcPasswordRequireSpecialCharacter) {
				results = results + rm.GetString("Info_4018") + " " + 
					services.Configuration.ConferenceCenter.CcPasswordSpecialCharacters + "<br>";
			}

			return results;
		}

		private void Page_Load(object sender, System.EventArgs e) {
			try {
				// Stops browsers and proxies from serving a stored copy of the page.
				Response.Cache.SetCacheability(HttpCacheability.NoCache);

				// The Application Provider has already performed the authentication
				// and configured the roles principal.
                AuthenticatedUser user = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
				// Thrown to the generic catch below, which logs it and shows it in results instead
				// of the form data.
				if (!user.IsAuthenticated) throw new LMException(LMExceptionType.NotAuthenticated);

				// Load all language sensitive information
				Assembly a = Assembly.Load("Resources");
				ResourceManager rm = new ResourceManager("Resources", a);
				// Establish the clients language from their browser.
				if (Request.UserLanguages != null) {
					// Uses only the first browser language; CreateSpecificCulture turns a neutral
					// name such as "fr" into a specific culture, and a name it cannot parse throws
					// into the catch below.
					Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				}
				// Establish the clients language from their browser.
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				//Localization
				ChangePassswordLabel.Text = rm.GetString("Label_ChangePassword");
				UserIdLabel.Text = rm.GetString("Label_UserId");
				RoleLabel.Text = rm.GetString("Label_Role");
				PasswordLabel.Text = rm.GetString("Label_Password");
				PasswordConfirmLabel.Text = rm.GetString("Label_PasswordConfirm");
				Password.ToolTip = rm.GetString("ToolTip_Password");
				PasswordConfirm.ToolTip = rm.GetString("ToolTip_PasswordConfirm");
				ChangePasswordButton.Text = rm.GetString("Button_ChangePassword");
				ChangePasswordButton.ToolTip = rm.GetString("ToolTip_ChangePassword");
				CancelButton.Text = rm.GetString("Button_Cancel");
				CancelButton.ToolTip = rm.GetString("ToolTip_CancelChangePassword");
				HelpUrl.Text = rm.GetString("Url_Help");
				HelpUrl.ToolTip = rm.GetString("ToolTip_Help");
				HomeUrl.Text = rm.GetString("Url_Home");
				HomeUrl.ToolTip = rm.GetString("ToolTip_Home");

				// Restored on every request; the disabled branch below and a successful change
				// hide them again for that response only.
				ChangePasswordButton.Visible = true;
				CancelButton.Visible = true;
				results.Text = "";

				Services services = new Microsoft.LiveMeeting.Services(HttpContext.Current.Request.ApplicationPath);
				this.exceptionInnerExceptions = services.Configuration.ConferenceCenter.CcExceptionInnerExceptions;
				this.exceptionStackTrace = services.Configuration.ConferenceCenter.CcExceptionStackTrace;

				// Postbacks skip the status lookup, leaving the click handlers to act on the user.
				if (!IsPostBack) {
					// With changes switched off, the message is shown and the inputs are locked;
					// the return leaves the try block, so no user lookup happens.
					if (!services.Configuration.ConferenceCenter.CcPasswordChange) {
						results.Text = rm.GetString("Info_4000");
						Password.Enabled = false;
						PasswordConfirm.Enabled = false;
						ChangePasswordButton.Visible = false;
						CancelButton.Visible = false;
						return;
					}
					LMUser lmUser;
					switch (services.GetUserStatus(user, out lmUser)) {
						case Status.UserNotFound:
							// Response.Redirect ends the response by throwing
							// ThreadAbortException, which the first catch swallows so it is
							// neither logged nor shown.
							Response.Redirect("Create.aspx");
							break;
						case Status.Ok:
							UserId.Text = lmUser.LMUserId;
							Role.Text = lmUser.LMRole.ToString();
							Password.Text = "";
							PasswordConfirm.Text = "";
							// Appends to the empty text set above, so only the rules are
							// displayed.
							results.Text += PasswordRules();
							break;

						// The following should never happens because
						// the Application has already checked these conditions.
						case Status.NoSuchUser:
						case Status.IllegalUser:
						case Status.RedirectUser:
						// Any status not listed also sends the user to the denial page.
						default:
							Response.Redirect("Denied.htm");
							break;
					}
				}
			} catch (ThreadAbortException) {
				// Ignore - occurs because does a redirect
			} catch (Exception ex) {
				// Replaces results entirely, dropping any text built earlier in this request.
				LogManager.Log(ex);
				results.Text = LMException.ToHtml(ex, exceptionInnerExceptions, exceptionStackTrace);
			}
		}

		/// <summary>
		/// Repeats the authentication and culture setup because each postback is a new request and
		/// a new page instance.
		/// </summary>
		private void ChangePasswordButton_Click(object sender, System.EventArgs e) {
			try {
				// The Application Provider has already performed the authentication
				// and configured the roles principal.
				AuthenticatedUser user = new AuthenticatedUser(User.Identity, HttpContext.Current.Request);
				if (!user.IsAuthenticated) throw new LMException(LMExceptionType.NotAuthenticated);

				// Load all language sensitive information
				Assembly a = Assembly.Load("Resources");
				ResourceManager rm = new ResourceManager("Resources", a);
				// Establish the clients language from their browser.
				if (Request.UserLanguages != null) {
					Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				}
				// Establish the clients language from their browser.
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				Services services = new Microsoft.LiveMeeting.Services(HttpContext.Current.Request.ApplicationPath);

				// Trimming means leading and trailing spaces never reach the password. The boxes
				// are cleared straight away so the entered values are not written back into the
				// response.
				string password = Password.Text.Trim();
				string passwordConfirm = PasswordConfirm.Text.Trim();
				Password.Text = "";
				PasswordConfirm.Text = "";

				// Case-sensitive comparison under the invariant culture: "Abc1" and "abc1" count
				// as different, so the mismatch message and rules are shown and ChangePassword is
				// never called.
				if (string.Compare(password, passwordConfirm, false, Invc) != 0) {
					results.Text += rm.GetString("Info_4004") + "<br>";
					results.Text += rm.GetString("Error_2023") + "<br><br>";
					results.Text += PasswordRules();
					return;
				}

				LMUser lmUser;
				// A status not named in this switch adds nothing to results.
				switch (services.ChangePassword(user, password, out lmUser)) {
					case Status.PasswordChanged:
						results.Text += rm.GetString("Info_4002") + "<br>";
						results.Text += rm.GetString("Info_4005");
						// Locks the form after success so this response offers no further submit.
						Password.Enabled = false;
						PasswordConfirm.Enabled = false;
						ChangePasswordButton.Visible = false;
						CancelButton.Visible = false;
						break;

					case Status.IllegalPassword:
						results.Text += rm.GetString("Info_4004") + "<br>";
						results.Text += rm.GetString("Info_4003") + "<br><br>";
						results.Text += PasswordRules();
						break;

					// The following should never happens because
					// the Application has already checked these conditions.
					case Status.NoSuchUser:
					case Status.IllegalUser:
					case Status.RedirectUser:
						Response.Redirect("Denied.htm");
						break;
				}
			} catch (ThreadAbortException) {
				// Ignore - occurs because does a redirect
			} catch (Exception ex) {
				LogManager.Log(ex);
				results.Text = LMException.ToHtml(ex, exceptionInnerExceptions, exceptionStackTrace);
			}
		}

		/// <summary>
		/// Needs no authentication or services call; it only clears and locks the form, and its
		/// catch has no ThreadAbortException case because it never redirects.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e) {
			try {
				// Load all language sensitive information
				Assembly a = Assembly.Load("Resources");
				ResourceManager rm = new ResourceManager("Resources", a);
				// Establish the clients language from their browser.
				if (Request.UserLanguages != null) {
					Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				}
				// Establish the clients language from their browser.
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				Password.Text = "";
				PasswordConfirm.Text = "";

				results.Text += rm.GetString("Info_4004") + "<br>";
				results.Text += rm.GetString("Info_4005");
				Password.Enabled = false;
				PasswordConfirm.Enabled = false;
				ChangePasswordButton.Visible = false;
				CancelButton.Visible = false;
			} catch (Exception ex) {
				LogManager.Log(ex);
				// Uses the flags Page_Load stored earlier in this same request.
				results.Text = LMException.ToHtml(ex, exceptionInnerExceptions, exceptionStackTrace);
			}
		}
	}
}
