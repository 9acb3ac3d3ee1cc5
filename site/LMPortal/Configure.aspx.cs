/*
 * An ASP.NET page that lets a portal super administrator view, edit, import and export the portal
 * configuration. Page_Load sets the culture from the browser's first language and localizes every
 * caption through a ResourceManager. It checks the caller's role and fills the controls from
 * ConfigurationManager.LoadCopy only on the first request. The tab buttons switch which of five
 * panels is visible. SaveButton_Click validates every field, collecting localized messages in the
 * results label, and writes the values back and calls SaveCopy only when no error was found. The
 * group add and delete handlers change the loaded configuration's group lists directly, and
 * SaveButton_Click reads those lists from the configuration, not from the list boxes.
 */
namespace LMPortal
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;

	using System.Reflection;
	using System.Resources;
	using System.Threading;
	using System.Globalization;
	using System.Security.Principal;
	using System.Text.RegularExpressions;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using System.IO;

	using Microsoft.LiveMeeting;


	public class Configure : System.Web.UI.Page
	{
		/// <summary>
		/// Control fields declared here are bound by ID to the page markup, so their names must
		/// match the control IDs there. Page_Load sets their captions and tooltips, and
		/// PopulateControls and SaveButton_Click carry their values to and from the configuration.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox ccWebMethodCalls;
		protected System.Web.UI.WebControls.Label ccPasswordLengthLabel;
		protected System.Web.UI.WebControls.TextBox ccPasswordLength;
		protected System.Web.UI.WebControls.CheckBox ccPasswordDisplay;
		protected System.Web.UI.WebControls.CheckBox ccPasswordChange;
		protected System.Web.UI.WebControls.CheckBox ccAccountUpdate;
		protected System.Web.UI.WebControls.CheckBox ccAccountLogin;
		protected System.Web.UI.WebControls.CheckBox ccAccountCreate;
		protected System.Web.UI.WebControls.Label ccUrlLabel;
		protected System.Web.UI.WebControls.Label ccAdminUserIdLabel;
		protected System.Web.UI.WebControls.Label ccAdminPasswordLabel;
		protected System.Web.UI.WebControls.Label ccAdminPasswordConfirmLabel;
		/// <summary>
		/// The four conference center administrator fields: the URL and user id are required on
		/// save, while the two password boxes are always shown empty and are only compared with
		/// each other.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox ccUrl;
		protected System.Web.UI.WebControls.TextBox ccAdminUserId;
		protected System.Web.UI.WebControls.TextBox ccAdminPassword;
		protected System.Web.UI.WebControls.TextBox ccAdminPasswordConfirm;
		protected System.Web.UI.WebControls.Label ccTicketTimeoutLabel;
		protected System.Web.UI.WebControls.TextBox ccTicketTimeout;
		protected System.Web.UI.WebControls.Label ccDirectoryServiceParametersLabel;
		protected System.Web.UI.WebControls.TextBox ccDirectoryServiceParameters;
		protected System.Web.UI.WebControls.Label AdmininstratorsLabel;
		protected System.Web.UI.WebControls.Label OrganizersLabel;
		protected System.Web.UI.WebControls.Label MembersLabel;
		/// <summary>
		/// Each role has the same four controls: a list box bound to that role's group list, a
		/// delete button acting on the selected items, a name text box and an add button.
		/// InitializeComponent wires both buttons.
		/// </summary>
		protected System.Web.UI.WebControls.ListBox administratorDirGroups;
		protected System.Web.UI.WebControls.Button administratorDirGroupDeleteButton;
		protected System.Web.UI.WebControls.TextBox administratorDirGroupName;
		protected System.Web.UI.WebControls.Button administratorDirGroupAddButton;
		protected System.Web.UI.WebControls.ListBox organizerDirGroups;
		protected System.Web.UI.WebControls.Button organizerDirGroupDeleteButton;
		protected System.Web.UI.WebControls.TextBox organizerDirGroupName;
		protected System.Web.UI.WebControls.Button organizerDirGroupAddButton;
		protected System.Web.UI.WebControls.ListBox memberDirGroups;
		protected System.Web.UI.WebControls.Button memberDirGroupDeleteButton;
		protected System.Web.UI.WebControls.TextBox memberDirGroupName;
		protected System.Web.UI.WebControls.Button memberDirGroupAddButton;
		protected System.Web.UI.WebControls.Label portalAdminDirGroupsLabel;
		protected System.Web.UI.WebControls.Label webMethodCallersDirGroupsLabel;
		/// <summary>
		/// The portal administrator and web method caller lists, unlike the three roles above,
		/// never accept the "*" wildcard, because their add handlers pass false to NameIsValid.
		/// </summary>
		protected System.Web.UI.WebControls.ListBox portalAdminDirGroups;
		protected System.Web.UI.WebControls.Button portalAdminDirGroupDeleteButton;
		protected System.Web.UI.WebControls.TextBox portalAdminDirGroupName;
		protected System.Web.UI.WebControls.Button portalAdminDirGroupAddButton;
		protected System.Web.UI.WebControls.ListBox webMethodCallersDirGroups;
		protected System.Web.UI.WebControls.Button webMethodCallersDirGroupDeleteButton;
		protected System.Web.UI.WebControls.TextBox webMethodCallersDirGroupName;
		protected System.Web.UI.WebControls.Button webMethodCallersDirGroupAddButton;
		/// <summary>
		/// The proxy password and its confirmation are always shown empty and are only compared
		/// with each other. A blank password on save keeps the stored one unless the address and
		/// user name are blank as well.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox ProxyPasswordConfirm;
		protected System.Web.UI.WebControls.Label ProxyPasswordConfirmLabel;
		protected System.Web.UI.WebControls.TextBox ProxyPassword;
		protected System.Web.UI.WebControls.Label ProxyPasswordLabel;
		protected System.Web.UI.WebControls.Label ProxyUserNameLabel;
		protected System.Web.UI.WebControls.TextBox ProxyAddress;
		protected System.Web.UI.WebControls.Label ProxyAddressLabel;
		protected System.Web.UI.WebControls.TextBox ProxyUserName;
		/// <summary>
		/// Each fileEventLogger_ and systemEventLogger_ check box stands for one EventTypes flag.
		/// PopulateControls ticks it when the flag is set, and SaveButton_Click ORs the flags of
		/// ticked boxes back together, so a new box must be added in both places.
		/// </summary>
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountDeleted;
		protected System.Web.UI.WebControls.Label SystemEventLogLabel;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_PortalExceptions;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountActivated;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountCreated;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountDeactivated;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountPasswordChanged;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountUpdated;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_TicketDenied;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_TicketGranted;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_PortalConfigurationUpdated;
		protected System.Web.UI.WebControls.Label FileEventLogLabel;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_PortalExceptions;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountActivated;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountCreated;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountDeactivated;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountPasswordChanged;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_AccountUpdated;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_TicketDenied;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_TicketGranted;
		protected System.Web.UI.WebControls.CheckBox fileEventLogger_PortalConfigurationUpdated;
		protected System.Web.UI.WebControls.Label fileEventLogger_logNameLabel;
		/// <summary>
		/// Holds the log directory. SaveButton_Click requires it to be rooted and without an
		/// extension, and requires it whenever any file event type or XML tracing is enabled.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox fileEventLogger_logDirectoryName;
		protected System.Web.UI.WebControls.CheckBox systemEventLogger_AccountDeleted;
		protected System.Web.UI.WebControls.Label WebPortalConfigurationLabel;
		/// <summary>
		/// Collects every message the page shows. Handlers append with +=, while catch blocks and
		/// two of the add handlers replace its text outright.
		/// </summary>
		protected System.Web.UI.WebControls.Label results;
		protected System.Web.UI.WebControls.Button ImportButton;
		protected System.Web.UI.WebControls.Button ExportButton;
		protected System.Web.UI.WebControls.Button SaveButton;
		protected System.Web.UI.WebControls.Button CancelButton;
		protected System.Web.UI.WebControls.Button SettingsButton;
		protected System.Web.UI.WebControls.Button RolesButton;
		protected System.Web.UI.WebControls.Button SecurityButton;
		/// <summary>
		/// Five content panels plus a placeholder. Each tab handler shows exactly one content panel
		/// and hides all the others, including the placeholder.
		/// </summary>
		protected System.Web.UI.WebControls.Panel SettingsPanel;
		protected System.Web.UI.WebControls.Panel RolesPanel;
		protected System.Web.UI.WebControls.Panel SecurityPanel;
		protected System.Web.UI.WebControls.Panel EventsPanel;
		protected System.Web.UI.WebControls.Panel PlaceHolderPanel;
		/// <summary>
		/// Holds the allowed password characters. SaveButton_Click removes spaces and repeated
		/// characters from it before checking size, prohibited characters and the required
		/// character classes.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox ccPasswordCharacters;
		protected System.Web.UI.WebControls.Button ProxyButton;
		protected System.Web.UI.WebControls.Button EventsButton;
		protected System.Web.UI.WebControls.Panel ProxyPanel;
		protected System.Web.UI.WebControls.CheckBox ccPasswordRequireUpperCase;
		protected System.Web.UI.WebControls.CheckBox ccPasswordRequireLowerCase;
		protected System.Web.UI.WebControls.CheckBox ccPasswordRequireDigit;
		protected System.Web.UI.WebControls.CheckBox ccPasswordRequireSpecialCharacter;
		protected System.Web.UI.WebControls.Label ccEnabledPortalServicesLabel;
		protected System.Web.UI.WebControls.Label ccPasswordCharacterSetLabel;
		protected System.Web.UI.WebControls.Label ccPasswordRulesLabel;
		protected System.Web.UI.WebControls.Label ccPasswordMustContainLabel;
		protected System.Web.UI.WebControls.Label ProxyServerLabel;
		protected System.Web.UI.WebControls.Label ConferenceCenterAdministratorLabel;
		protected System.Web.UI.WebControls.Label ccTicketTimeoutSecondsLabel;
		protected System.Web.UI.WebControls.Label ccConferenceCenterAdministratorLabel;
		protected System.Web.UI.WebControls.Label DiagnosticsLabel;
		protected System.Web.UI.WebControls.CheckBox ccExceptionStackTrace;
		protected System.Web.UI.WebControls.CheckBox ccExceptionInnerExceptions;
		protected System.Web.UI.WebControls.CheckBox ccTraceXml;
		protected System.Web.UI.WebControls.HyperLink HomeUrl;

		/// <summary>
		/// Every string.Compare in SaveButton_Click uses the invariant culture, so the https prefix
		/// and password confirmation checks do not change with the browser language set on the
		/// thread.
		/// </summary>
		private readonly CultureInfo	Invc						= CultureInfo.InvariantCulture;
		/// <summary>
		/// These two flags decide how much exception detail LMException.ToHtml renders in each
		/// catch block. Page_Load sets them from the conference center configuration before any
		/// click handler runs. If Page_Load fails earlier, they stay false for the rest of the
		/// request.
		/// </summary>
		private bool			exceptionInnerExceptions	= false;
		private bool			exceptionStackTrace			= false;

		/// <summary>
		/// Runs on every request, including postbacks, before the button handlers. It localizes
		/// every caption, checks the caller's role and fills the controls on the first request
		/// only.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Retrieve the localized strings
			try
			{
				// Server cacheability keeps the output cached only at the origin server and sends
				// no-cache to clients, so browsers and proxies do not keep copies of this
				// configuration page.
				Response.Cache.SetCacheability(HttpCacheability.Server);

				// read the default locale from the "en-US" resource file.
				Assembly assembly		= Assembly.Load("Resources");
				// The ResourceManager reads the "Resources" base name from the assembly of the
				// same name. GetString looks up strings in the current UI culture, so setting the
				// culture below still takes effect, because it happens before the first GetString
				// call.
				ResourceManager resMgr	= new ResourceManager("Resources", assembly);

				// UserLanguages is null when the request has no Accept-Language header, and then
				// the thread keeps its existing culture. If the first tag is not a culture
				// CreateSpecificCulture knows, it throws and the catch block reports the error.
				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				// The UI culture is copied from the specific culture so resource lookups and
				// number formatting follow the same language.
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// Only the first request picks the Settings panel. On postbacks the visibility the
				// page restores is left alone, so Save, Add and the other buttons do not jump back
				// to the Settings tab.
				if(!IsPostBack)
				{
					PlaceHolderPanel.Visible	= false;
					SettingsPanel.Visible		= true;
					RolesPanel.Visible			= false;
					SecurityPanel.Visible		= false;
					ProxyPanel.Visible			= false;
					EventsPanel.Visible			= false;
				}

				// The label keeps its text across postbacks, so it is cleared here. Otherwise
				// messages from earlier clicks would pile up under the ones the current handler
				// appends.
				results.Text							= "";

				// labels
				WebPortalConfigurationLabel.Text		= resMgr.GetString("Label_WebPortalConfiguration");
				ccConferenceCenterAdministratorLabel.Text	= resMgr.GetString("Label_ConferenceCenterAdministrator");
				ccUrlLabel.Text							= resMgr.GetString("Label_ConferenceCenterUrl");
				ccAdminUserIdLabel.Text					= resMgr.GetString("Label_AdmininistratorUserId");
				ccAdminPasswordLabel.Text				= resMgr.GetString("Label_AdmininistratorPassword");
				ccAdminPasswordConfirmLabel.Text		= resMgr.GetString("Label_ConfirmAdmininistratorPassword");
				ccEnabledPortalServicesLabel.Text		= resMgr.GetString("Label_EnabledPortalServices");
				ccTicketTimeoutLabel.Text				= resMgr.GetString("Label_TicketTimeout");
				ccTicketTimeoutSecondsLabel.Text		= resMgr.GetString("Label_TicketTimeoutSeconds");
				ccDirectoryServiceParametersLabel.Text	= resMgr.GetString("Label_DirectoryServiceParameters");
				portalAdminDirGroupsLabel.Text			= resMgr.GetString("Label_PortalAdministrators");
				webMethodCallersDirGroupsLabel.Text		= resMgr.GetString("Label_WebMethodCallers");
				ccPasswordRulesLabel.Text				= resMgr.GetString("Label_PasswordRules");
				ccPasswordLengthLabel.Text				= resMgr.GetString("Label_PasswordLength");
				ccPasswordCharacterSetLabel.Text		= resMgr.GetString("Label_PasswordCharacterSet");
				ccPasswordMustContainLabel.Text			= resMgr.GetString("Label_PasswordMustContain");
				AdmininstratorsLabel.Text				= resMgr.GetString("Label_LiveMeetingAdministrators");
				OrganizersLabel.Text					= resMgr.GetString("Label_LiveMeetingOrganizers");
				MembersLabel.Text						= resMgr.GetString("Label_LiveMeetingMembers");
				ProxyServerLabel.Text					= resMgr.GetString("Label_ProxyServer");
				ProxyAddressLabel.Text					= resMgr.GetString("Label_ProxyAddress");
				ProxyUserNameLabel.Text					= resMgr.GetString("Label_ProxyUserName");
				ProxyPasswordLabel.Text					= resMgr.GetString("Label_ProxyPassword");
				ProxyPasswordConfirmLabel.Text			= resMgr.GetString("Label_ConfirmProxyPassword");
				SystemEventLogLabel.Text				= resMgr.GetString("Label_SystemEventLog");
				FileEventLogLabel.Text					= resMgr.GetString("Label_FileEventLog");
				fileEventLogger_logNameLabel.Text		= resMgr.GetString("Label_LogDirectoryName");
				DiagnosticsLabel.Text					= resMgr.GetString("Label_Diagnostics");

				// checkboxes
				ccAccountCreate.Text					= resMgr.GetString("CheckBox_AccountCreate");
				ccAccountLogin.Text						= resMgr.GetString("CheckBox_AccountLogin");
				ccAccountUpdate.Text					= resMgr.GetString("CheckBox_AccountUpdate");
				ccPasswordChange.Text					= resMgr.GetString("CheckBox_PasswordChange");
				ccPasswordDisplay.Text					= resMgr.GetString("CheckBox_PasswordDisplay");
				ccWebMethodCalls.Text					= resMgr.GetString("CheckBox_WebMethodCalls");
				ccPasswordRequireUpperCase.Text			= resMgr.GetString("CheckBox_PasswordRequireUpperCase");
				ccPasswordRequireLowerCase.Text			= resMgr.GetString("CheckBox_PasswordRequireLowerCase");
				ccPasswordRequireDigit.Text				= resMgr.GetString("CheckBox_PasswordRequireDigit");
				ccPasswordRequireSpecialCharacter.Text	= resMgr.GetString("CheckBox_PasswordRequireSpecialCharacter");
				systemEventLogger_PortalExceptions.Text				= resMgr.GetString("CheckBox_PortalExceptions");
				systemEventLogger_AccountActivated.Text				= resMgr.GetString("CheckBox_AccountActivated");
				systemEventLogger_AccountCreated.Text				= resMgr.GetString("CheckBox_AccountCreated");
				systemEventLogger_AccountDeactivated.Text			= resMgr.GetString("CheckBox_AccountDeactivated");
				systemEventLogger_AccountDeleted.Text				= resMgr.GetString("CheckBox_AccountDeleted");
				systemEventLogger_AccountPasswordChanged.Text		= resMgr.GetString("CheckBox_AccountPasswordChanged");
				systemEventLogger_AccountUpdated.Text				= resMgr.GetString("CheckBox_AccountUpdated");
				systemEventLogger_TicketDenied.Text					= resMgr.GetString("CheckBox_TicketDenied");
				systemEventLogger_TicketGranted.Text				= resMgr.GetString("CheckBox_TicketGranted");
				systemEventLogger_PortalConfigurationUpdated.Text	= resMgr.GetString("CheckBox_PortalConfigurationUpdated");
				fileEventLogger_PortalExceptions.Text				= resMgr.GetString("CheckBox_PortalExceptions");
				fileEventLogger_AccountActivated.Text				= resMgr.GetString("CheckBox_AccountActivated");
				fileEventLogger_AccountCreated.Text					= resMgr.GetString("CheckBox_AccountCreated");
				fileEventLogger_AccountDeactivated.Text				= resMgr.GetString("CheckBox_AccountDeactivated");
				fileEventLogger_AccountDeleted.Text					= resMgr.GetString("CheckBox_AccountDeleted");
				fileEventLogger_AccountPasswordChanged.Text			= resMgr.GetString("CheckBox_AccountPasswordChanged");
				fileEventLogger_AccountUpdated.Text					= resMgr.GetString("CheckBox_AccountUpdated");
				fileEventLogger_TicketDenied.Text					= resMgr.GetString("CheckBox_TicketDenied");
				fileEventLogger_TicketGranted.Text					= resMgr.GetString("CheckBox_TicketGranted");
				fileEventLogger_PortalConfigurationUpdated.Text		= resMgr.GetString("CheckBox_PortalConfigurationUpdated");
				ccExceptionStackTrace.Text							= resMgr.GetString("CheckBox_ExceptionStackTrace");
				ccExceptionInnerExceptions.Text						= resMgr.GetString("CheckBox_ExceptionInnerExceptions");
				ccTraceXml.Text										= resMgr.GetString("CheckBox_TraceXml");
			
				// buttons
				SettingsButton.Text						= resMgr.GetString("Button_Settings");
				RolesButton.Text						= resMgr.GetString("Button_Roles");
				SecurityButton.Text						= resMgr.GetString("Button_Security");
				ProxyButton.Text						= resMgr.GetString("Button_Proxy");
				EventsButton.Text						= resMgr.GetString("Button_Events");
				SaveButton.Text							= resMgr.GetString("Button_Save");
				CancelButton.Text						= resMgr.GetString("Button_Cancel");
				ExportButton.Text						= resMgr.GetString("Button_Export");
				ImportButton.Text						= resMgr.GetString("Button_Import");
				// All five delete buttons share one resource key, and so do all five add buttons.
				// Only their tooltips differ per role.
				administratorDirGroupDeleteButton.Text	= resMgr.GetString("Button_Delete");
				administratorDirGroupAddButton.Text		= resMgr.GetString("Button_Add");
				organizerDirGroupDeleteButton.Text		= resMgr.GetString("Button_Delete");
				organizerDirGroupAddButton.Text			= resMgr.GetString("Button_Add");
				memberDirGroupDeleteButton.Text			= resMgr.GetString("Button_Delete");
				memberDirGroupAddButton.Text			= resMgr.GetString("Button_Add");
				portalAdminDirGroupDeleteButton.Text	= resMgr.GetString("Button_Delete");
				portalAdminDirGroupAddButton.Text		= resMgr.GetString("Button_Add");
				webMethodCallersDirGroupDeleteButton.Text= resMgr.GetString("Button_Delete");
				webMethodCallersDirGroupAddButton.Text	= resMgr.GetString("Button_Add");

				// links
				HomeUrl.Text							= resMgr.GetString("Url_Home");

				// toolTips
				ccAdminUserId.ToolTip					= resMgr.GetString("ToolTip_AdmininistratorUserId");
				ccUrl.ToolTip							= resMgr.GetString("ToolTip_ConferenceCenterUrl");
				ccAdminPassword.ToolTip					= resMgr.GetString("ToolTip_AdmininistratorPassword");
				ccAdminPasswordConfirm.ToolTip			= resMgr.GetString("ToolTip_ConfirmAdmininistratorPassword");
				ccAccountCreate.ToolTip					= resMgr.GetString("ToolTip_AccountCreate");
				ccAccountLogin.ToolTip					= resMgr.GetString("ToolTip_AccountLogin");
				ccAccountUpdate.ToolTip					= resMgr.GetString("ToolTip_AccountUpdate");
				ccPasswordChange.ToolTip				= resMgr.GetString("ToolTip_PasswordChange");
				ccPasswordDisplay.ToolTip				= resMgr.GetString("ToolTip_PasswordDisplay");
				ccWebMethodCalls.ToolTip				= resMgr.GetString("ToolTip_WebMethodCalls");
				ccTicketTimeout.ToolTip					= resMgr.GetString("ToolTip_TicketTimeout");
				ccDirectoryServiceParameters.ToolTip	= resMgr.GetString("ToolTip_DirectoryServiceParameters");
				portalAdminDirGroupName.ToolTip			= resMgr.GetString("ToolTip_GroupNameForPortalAdmins");
				portalAdminDirGroupDeleteButton.ToolTip	= resMgr.GetString("ToolTip_DeletePortalAdminDirGroup");
				portalAdminDirGroupAddButton.ToolTip	= resMgr.GetString("ToolTip_AddPortalAdminDirGroup");
				webMethodCallersDirGroupName.ToolTip	= resMgr.GetString("ToolTip_GroupNameForWebMethodCallers");
				webMethodCallersDirGroupDeleteButton.ToolTip	
														= resMgr.GetString("ToolTip_DeleteWebMethodCallersDirGroup");
				webMethodCallersDirGroupAddButton.ToolTip	
														= resMgr.GetString("ToolTip_AddWebMethodCallersDirGroup");
				ccPasswordLength.ToolTip				= resMgr.GetString("ToolTip_PasswordLength");
				ccPasswordCharacters.ToolTip			= resMgr.GetString("ToolTip_PasswordCharacterSet");
				ccPasswordRequireUpperCase.ToolTip		= resMgr.GetString("ToolTip_PasswordRequireUpperCase");
				ccPasswordRequireLowerCase.ToolTip		= resMgr.GetString("ToolTip_PasswordRequireLowerCase");
				ccPasswordRequireDigit.ToolTip			= resMgr.GetString("ToolTip_PasswordRequireDigit");
				ccPasswordRequireSpecialCharacter.ToolTip	
														= resMgr.GetString("ToolTip_PasswordRequireSpecialCharacter");
				administratorDirGroupName.ToolTip		= resMgr.GetString("ToolTip_GroupNameForAdministrators");
				administratorDirGroupDeleteButton.ToolTip	
														= resMgr.GetString("ToolTip_DeleteAdministratorDirGroup");
				administratorDirGroupAddButton.ToolTip	= resMgr.GetString("ToolTip_AddAdministratorDirGroup");
				organizerDirGroupName.ToolTip			= resMgr.GetString("ToolTip_GroupNameForOrganizers");
				organizerDirGroupDeleteButton.ToolTip	= resMgr.GetString("ToolTip_DeleteOrganizerDirGroup");
				organizerDirGroupAddButton.ToolTip		= resMgr.GetString("ToolTip_AddOrganizerDirGroup");
				memberDirGroupName.ToolTip				= resMgr.GetString("ToolTip_GroupNameForMembers");
				memberDirGroupDeleteButton.ToolTip		= resMgr.GetString("ToolTip_DeleteMemberDirGroup");
				memberDirGroupAddButton.ToolTip			= resMgr.GetString("ToolTip_AddMemberDirGroup");
				ProxyAddress.ToolTip					= resMgr.GetString("ToolTip_ProxyAddress");
				ProxyUserName.ToolTip					= resMgr.GetString("ToolTip_ProxyUserName");
				ProxyPassword.ToolTip					= resMgr.GetString("ToolTip_ProxyPassword");
				ProxyPasswordConfirm.ToolTip			= resMgr.GetString("ToolTip_ConfirmProxyPassword");
				systemEventLogger_PortalExceptions.ToolTip				
														= resMgr.GetString("ToolTip_PortalExceptions");
				systemEventLogger_AccountActivated.ToolTip				
														= resMgr.GetString("ToolTip_AccountActivated");
				systemEventLogger_AccountCreated.ToolTip				
														= resMgr.GetString("ToolTip_AccountCreated");
				systemEventLogger_AccountDeactivated.ToolTip			
														= resMgr.GetString("ToolTip_AccountDeactivated");
				systemEventLogger_AccountDeleted.ToolTip				
														= resMgr.GetString("ToolTip_AccountDeleted");
				systemEventLogger_AccountPasswordChanged.ToolTip		
														= resMgr.GetString("ToolTip_AccountPasswordChanged");
				systemEventLogger_AccountUpdated.ToolTip				
														= resMgr.GetString("ToolTip_AccountUpdated");
				systemEventLogger_TicketDenied.ToolTip					
														= resMgr.GetString("ToolTip_TicketDenied");
				systemEventLogger_TicketGranted.ToolTip					
														= resMgr.GetString("ToolTip_TicketGranted");
				systemEventLogger_PortalConfigurationUpdated.ToolTip	
														= resMgr.GetString("ToolTip_PortalConfigurationUpdated");
				fileEventLogger_PortalExceptions.ToolTip				
														= resMgr.GetString("ToolTip_PortalExceptions");
				fileEventLogger_AccountActivated.ToolTip				
														= resMgr.GetString("ToolTip_AccountActivated");
				fileEventLogger_AccountCreated.ToolTip					
														= resMgr.GetString("ToolTip_AccountCreated");
				fileEventLogger_AccountDeactivated.ToolTip				
														= resMgr.GetString("ToolTip_AccountDeactivated");
				fileEventLogger_AccountDeleted.ToolTip					
														= resMgr.GetString("ToolTip_AccountDeleted");
				fileEventLogger_AccountPasswordChanged.ToolTip			
														= resMgr.GetString("ToolTip_AccountPasswordChanged");
				fileEventLogger_AccountUpdated.ToolTip					
														= resMgr.GetString("ToolTip_AccountUpdated");
				fileEventLogger_TicketDenied.ToolTip					
														= resMgr.GetString("ToolTip_TicketDenied");
				fileEventLogger_TicketGranted.ToolTip					
														= resMgr.GetString("ToolTip_TicketGranted");
				fileEventLogger_PortalConfigurationUpdated.ToolTip		
														= resMgr.GetString("ToolTip_PortalConfigurationUpdated");
				fileEventLogger_logDirectoryName.ToolTip				
														= resMgr.GetString("ToolTip_LogDirectoryName");
				ccExceptionInnerExceptions.ToolTip						
														= resMgr.GetString("ToolTip_ExceptionInnerExceptions");
				ccExceptionStackTrace.ToolTip							
														= resMgr.GetString("ToolTip_ExceptionStackTrace");
				ccTraceXml.ToolTip										= resMgr.GetString("ToolTip_TraceXml");
				SettingsButton.ToolTip					= resMgr.GetString("ToolTip_Settings");
				RolesButton.ToolTip						= resMgr.GetString("ToolTip_Roles");
				SecurityButton.ToolTip					= resMgr.GetString("ToolTip_Security");
				ProxyButton.ToolTip						= resMgr.GetString("ToolTip_Proxy");
				EventsButton.ToolTip					= resMgr.GetString("ToolTip_Events");
				SaveButton.ToolTip						= resMgr.GetString("ToolTip_SaveConfiguration");
				CancelButton.ToolTip					= resMgr.GetString("ToolTip_DiscardConfiguration");
				ExportButton.ToolTip					= resMgr.GetString("ToolTip_ExportConfiguration");
				ImportButton.ToolTip					= resMgr.GetString("ToolTip_ImportConfiguration");
				HomeUrl.ToolTip							= resMgr.GetString("ToolTip_Home");

				// Get the ExceptionTraceMode setting
				Microsoft.LiveMeeting.Services conferenceCenter	= new Microsoft.LiveMeeting.Services
															(
																HttpContext.Current.Request.ApplicationPath
															);
				
				exceptionInnerExceptions				= conferenceCenter.Configuration.ConferenceCenter.CcExceptionInnerExceptions;
				exceptionStackTrace						= conferenceCenter.Configuration.ConferenceCenter.CcExceptionStackTrace;
				AuthenticatedUser authUser				= new AuthenticatedUser
															(
																User.Identity,
																HttpContext.Current.Request
															);
				// An unauthenticated caller raises an exception rather than returning. The catch
				// block then logs it and renders it into results.
				if (!authUser.IsAuthenticated)
					throw new LMException(LMExceptionType.NotAuthenticated);

				// A caller without the PortalSuperAdministrator role sees Error_2021 and the
				// controls stay unfilled. Every button handler below repeats this role check on
				// its own before acting.
				if (!authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
				{
					results.Text				+= resMgr.GetString("Error_2021") + "<br>";
					return;
				}
			
				// LoadCopy runs on every request, but its result is used here only on the first
				// one.
				Configuration configuration		= ConfigurationManager.LoadCopy();

				// Filling the controls only on the first request keeps the values the user typed.
				// Repopulating on a postback would overwrite them before SaveButton_Click, which
				// runs after Page_Load, reads them.
				if(!IsPostBack)
					PopulateControls(configuration);
			}
			catch (Exception exception)
			{
				// Any failure in loading resources, building the culture, authenticating or
				// loading the configuration ends here. The exception is logged, and results is
				// replaced rather than appended to.
				LogManager.Log(exception);
				results.Text					= LMException.ToHtml(exception,
																	 exceptionInnerExceptions,
																	 exceptionStackTrace);
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches Page_Load and every click handler before base.OnInit runs.
		/// Without it Page_Load would never run and no button would do anything.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.SettingsButton.Click							+= new System.EventHandler(this.SettingsButton_Click);
			this.RolesButton.Click								+= new System.EventHandler(this.RolesButton_Click);
			this.SecurityButton.Click							+= new System.EventHandler(this.SecurityButton_Click);
			this.ProxyButton.Click								+= new System.EventHandler(this.ProxyButton_Click);
			this.EventsButton.Click								+= new System.EventHandler(this.EventsButton_Click);
			this.SaveButton.Click								+= new System.EventHandler(this.SaveButton_Click);
			this.CancelButton.Click								+= new System.EventHandler(this.CancelButton_Click);
			this.ExportButton.Click								+= new System.EventHandler(this.ExportButton_Click);
			this.ImportButton.Click								+= new System.EventHandler(this.ImportButton_Click);
			this.administratorDirGroupDeleteButton.Click		+= new System.EventHandler(this.administratorDirGroupDeleteButton_Click);
			this.administratorDirGroupAddButton.Click			+= new System.EventHandler(this.administratorDirGroupAddButton_Click);
			this.organizerDirGroupDeleteButton.Click			+= new System.EventHandler(this.organizerDirGroupDeleteButton_Click);
			this.organizerDirGroupAddButton.Click				+= new System.EventHandler(this.organizerDirGroupAddButton_Click);
			this.memberDirGroupDeleteButton.Click				+= new System.EventHandler(this.memberDirGroupDeleteButton_Click);
			this.memberDirGroupAddButton.Click					+= new System.EventHandler(this.memberDirGroupAddButton_Click);
			this.portalAdminDirGroupDeleteButton.Click			+= new System.EventHandler(this.portalAdminDirGroupDeleteButton_Click);
			this.portalAdminDirGroupAddButton.Click				+= new System.EventHandler(this.portalAdminDirGroupAddButton_Click);
			this.webMethodCallersDirGroupDeleteButton.Click		+= new System.EventHandler(this.webMethodCallersDirGroupDeleteButton_Click);
			this.webMethodCallersDirGroupAddButton.Click		+= new System.EventHandler(this.webMethodCallersDirGroupAddButton_Click);
			this.Load											+= new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		/// <summary>
		/// Copies one configuration object into the form. It is used on first load, after Cancel
		/// reloads and after Import, so the form always reflects whichever copy was just obtained.
		/// </summary>
		private void PopulateControls(Configuration configuration)
		{
			ccUrl.Text									= configuration.ConferenceCenter.CcUrl;
			ccAdminUserId.Text							= configuration.ConferenceCenter.CcAdminUserId;
			// Stored passwords are never written to the page. Both boxes start empty, and
			// SaveButton_Click treats an empty password as keeping the stored one.
			ccAdminPassword.Text						= "";
			ccAdminPasswordConfirm.Text					= "";
			ccAccountCreate.Checked						= configuration.ConferenceCenter.CcAccountCreate;
			ccAccountLogin.Checked						= configuration.ConferenceCenter.CcAccountLogin;
			ccAccountUpdate.Checked						= configuration.ConferenceCenter.CcAccountUpdate;
			ccPasswordChange.Checked					= configuration.ConferenceCenter.CcPasswordChange;
			ccPasswordDisplay.Checked					= configuration.ConferenceCenter.CcPasswordDisplay;
			ccWebMethodCalls.Checked					= configuration.ConferenceCenter.CcWebMethodCalls;
			// The timeout and, below, the password length are shown as plain integers, and
			// SaveButton_Click only accepts plain digit strings when it parses them back.
			ccTicketTimeout.Text						= configuration.ConferenceCenter.CcTicketTimeout.ToString();
			ccDirectoryServiceParameters.Text			= configuration.ConferenceCenter.CcDirectoryServiceParameters;

			// Each list box binds directly to the configuration's group list, so what it shows is
			// whatever that list holds at bind time, including changes made by the add and delete
			// handlers.
			administratorDirGroups.DataSource			= configuration.Administrator.DirGroups;
			administratorDirGroups.DataBind();
			organizerDirGroups.DataSource				= configuration.Organizer.DirGroups;
			organizerDirGroups.DataBind();
			memberDirGroups.DataSource					= configuration.Member.DirGroups;
			memberDirGroups.DataBind();
			
			ccPasswordLength.Text						= configuration.ConferenceCenter.CcPasswordLength.ToString();
			ccPasswordCharacters.Text					= configuration.ConferenceCenter.CcPasswordCharacters;
			ccPasswordRequireUpperCase.Checked			= configuration.ConferenceCenter.CcPasswordRequireUpperCase;
			ccPasswordRequireLowerCase.Checked			= configuration.ConferenceCenter.CcPasswordRequireLowerCase;
			ccPasswordRequireDigit.Checked				= configuration.ConferenceCenter.CcPasswordRequireDigit;
			ccPasswordRequireSpecialCharacter.Checked	= configuration.ConferenceCenter.CcPasswordRequireSpecialCharacter;
			
			portalAdminDirGroups.DataSource				= configuration.Portal.PortalAdminDirGroups;
			portalAdminDirGroups.DataBind();
			webMethodCallersDirGroups.DataSource		= configuration.Portal.WebMethodCallersDirGroups;
			webMethodCallersDirGroups.DataBind();
			ProxyAddress.Text							= configuration.Portal.ProxyAddress;
			ProxyUserName.Text							= configuration.Portal.ProxyUserName;
			ProxyPassword.Text							= "";
			ProxyPasswordConfirm.Text					= "";
			
			// A box is ticked when its flag's bit is set in the logger's mask. For example, a mask
			// of TICKET_DENIED | TICKET_GRANTED ticks only those two boxes in this group. The
			// "PortalExceptions" box maps to EventCritical.
			systemEventLogger_PortalExceptions.Checked				= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.EventCritical) == 0);
			systemEventLogger_AccountActivated.Checked				= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_ACTIVATED) == 0);
			systemEventLogger_AccountCreated.Checked				= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_CREATED) == 0);
			systemEventLogger_AccountDeactivated.Checked			= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_DEACTIVATED) == 0);
			systemEventLogger_AccountDeleted.Checked				= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_DELETED) == 0);
			systemEventLogger_AccountPasswordChanged.Checked		= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_PASSWORD_CHANGED) == 0);
			systemEventLogger_AccountUpdated.Checked				= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_UPDATED) == 0);
			systemEventLogger_TicketDenied.Checked					= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.TICKET_DENIED) == 0);
			systemEventLogger_TicketGranted.Checked					= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.TICKET_GRANTED) == 0);
			systemEventLogger_PortalConfigurationUpdated.Checked	= !((configuration.SystemEventLogger.EnabledEventTypes & EventTypes.PORTAL_CONFIGURATION_UPDATED) == 0);

			// The file logger uses the same box-to-flag mapping as the system logger, but reads
			// from its own mask.
			fileEventLogger_PortalExceptions.Checked				= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.EventCritical) == 0);
			fileEventLogger_AccountActivated.Checked				= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_ACTIVATED) == 0);
			fileEventLogger_AccountCreated.Checked					= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_CREATED) == 0);
			fileEventLogger_AccountDeactivated.Checked				= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_DEACTIVATED) == 0);
			fileEventLogger_AccountDeleted.Checked					= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_DELETED) == 0);
			fileEventLogger_AccountPasswordChanged.Checked			= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_PASSWORD_CHANGED) == 0);
			fileEventLogger_AccountUpdated.Checked					= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.ACCOUNT_UPDATED) == 0);
			fileEventLogger_TicketDenied.Checked					= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.TICKET_DENIED) == 0);
			fileEventLogger_TicketGranted.Checked					= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.TICKET_GRANTED) == 0);
			fileEventLogger_PortalConfigurationUpdated.Checked		= !((configuration.FileEventLogger.EnabledEventTypes & EventTypes.PORTAL_CONFIGURATION_UPDATED) == 0);
			// The stored log name is the normalized directory that SaveButton_Click wrote, without
			// a trailing separator.
			fileEventLogger_logDirectoryName.Text					= configuration.FileEventLogger.LogName;

			// These boxes show the stored exception display flags. A change takes effect in the
			// catch blocks only on the next request, because Page_Load reads the flags from a
			// separate Services object.
			ccExceptionInnerExceptions.Checked						= configuration.ConferenceCenter.CcExceptionInnerExceptions;
			ccExceptionStackTrace.Checked							= configuration.ConferenceCenter.CcExceptionStackTrace;
			ccTraceXml.Checked										= configuration.ConferenceCenter.CcTraceXml;
		}

		/// <summary>
		/// The tab handlers differ only in which panel they make visible. They run after Page_Load,
		/// so their choice wins over the first-request default.
		/// </summary>
		private void SettingsButton_Click(object sender, System.EventArgs e)
		{
			PlaceHolderPanel.Visible		= false;
			SettingsPanel.Visible			= true;
			RolesPanel.Visible				= false;
			SecurityPanel.Visible			= false;
			ProxyPanel.Visible				= false;
			EventsPanel.Visible				= false;
		}

		/// <summary>
		/// Shows only the Roles panel, which holds the three role group lists.
		/// </summary>
		private void RolesButton_Click(object sender, System.EventArgs e)
		{
			PlaceHolderPanel.Visible		= false;
			SettingsPanel.Visible			= false;
			RolesPanel.Visible				= true;
			SecurityPanel.Visible			= false;
			ProxyPanel.Visible				= false;
			EventsPanel.Visible				= false;
		}

		/// <summary>
		/// Shows only the Security panel.
		/// </summary>
		private void SecurityButton_Click(object sender, System.EventArgs e)
		{
			PlaceHolderPanel.Visible		= false;
			SettingsPanel.Visible			= false;
			RolesPanel.Visible				= false;
			SecurityPanel.Visible			= true;
			ProxyPanel.Visible				= false;
			EventsPanel.Visible				= false;
		}

		/// <summary>
		/// Shows only the Proxy panel.
		/// </summary>
		private void ProxyButton_Click(object sender, System.EventArgs e)
		{
			PlaceHolderPanel.Visible		= false;
			SettingsPanel.Visible			= false;
			RolesPanel.Visible				= false;
			SecurityPanel.Visible			= false;
			ProxyPanel.Visible				= true;
			EventsPanel.Visible				= false;
		}

		/// <summary>
		/// Shows only the Events panel, which holds both logger check box groups and the log
		/// directory.
		/// </summary>
		private void EventsButton_Click(object sender, System.EventArgs e)
		{
			PlaceHolderPanel.Visible		= false;
			SettingsPanel.Visible			= false;
			RolesPanel.Visible				= false;
			SecurityPanel.Visible			= false;
			ProxyPanel.Visible				= false;
			EventsPanel.Visible				= true;
		}

		/// <summary>
		/// SaveButton_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveButton_Click(object sender, System.EventArgs e)
		{
			// Validates every field, normalizing the text boxes in place as it goes so the user
			// sees the trimmed values. If no error was found, it copies the values into the loaded
			// configuration, saves it, logs the change and reports success, or success with
			// warnings.
			try
			{
				// The role is checked again because any postback can reach this handler. An
				// unauthorized caller gets no message and nothing changes.
				AuthenticatedUser authUser			= new AuthenticatedUser
															(
																User.Identity,
																HttpContext.Current.Request
															);
				if
				(
					!authUser.IsAuthenticated
					||
					!authUser.IsInRole(LMRoleType.PortalSuperAdministrator)
				)
					return;	// should never happen

				// Retrieve the localized strings
				Assembly		assembly	= Assembly.Load("Resources");
				ResourceManager resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture	= Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				// error processing
				bool errorsFound				= false;
				bool warningsFound				= false;
			
				ccUrl.Text						= ccUrl.Text.Trim().TrimEnd('/');
				if (ccUrl.Text == "")
				{
					results.Text				+= resMgr.GetString("Error_2005") + "<br>";
					errorsFound					= true;
				}
				if 
				(
					string.Compare
					(
						ccUrl.Text, 0,
						"https", 0, 5,
						true,
						Invc
					)
					!= 0
				)
				{
					results.Text				+= resMgr.GetString("Warning_3002") + "<br>";
					warningsFound				= true;
				}
			
				ccAdminUserId.Text				= ccAdminUserId.Text.Trim();
				if (ccAdminUserId.Text == "")
				{
					results.Text				+= resMgr.GetString("Error_2006") + "<br>";
					errorsFound					= true;
				}
			
				// The comparison is case-sensitive because ignoreCase is false. Two blank boxes
				// match and pass, which keeps the stored administrator password.
				ccAdminPassword.Text			= ccAdminPassword.Text.Trim();
				ccAdminPasswordConfirm.Text		= ccAdminPasswordConfirm.Text.Trim();
				if
				(
					string.Compare
					(
						ccAdminPassword.Text,
						ccAdminPasswordConfirm.Text,
						false,
						Invc
					)
					!= 0
				)
				{
					results.Text				+= resMgr.GetString("Error_2007") + "<br>";
					errorsFound					= true;
				}
			
				// A blank timeout is accepted. Any non-digit, including a minus sign or decimal
				// point, gives Error_2017. Otherwise the value must be from 1 to 300: "45" passes,
				// while "0" and "301" give Error_2018. A digit string too long for Int32 makes
				// Int32.Parse throw, which lands in the catch block.
				ccTicketTimeout.Text			= ccTicketTimeout.Text.Trim();
				if (ccTicketTimeout.Text == "")
				{
					//OK
				}
				else if ((new Regex(@"\D")).Match(ccTicketTimeout.Text).Success)
				{
					results.Text				+= resMgr.GetString("Error_2017") + "<br>";
					errorsFound					= true;
				}
				else
				{
					int ticketTimeout			= Int32.Parse(ccTicketTimeout.Text);
					if (ticketTimeout < 1 || ticketTimeout > 300)
					{
						results.Text			+= resMgr.GetString("Error_2018") + "<br>";
						errorsFound				= true;
					}
				}
			
				// The directory service parameters are only trimmed. Nothing else about them is
				// checked.
				ccDirectoryServiceParameters.Text		= ccDirectoryServiceParameters.Text.Trim();
				// These role checks read the group lists from the loaded configuration, which the
				// add and delete handlers modify, not from the list boxes. An Administrator list
				// holding only "*" together with any Organizer or Member group gives Error_2009.
				if (configuration.Administrator.DirGroups.Count == 1 && configuration.Administrator.DirGroups[0].ToString() == "*")
					if (configuration.Organizer.DirGroups.Count > 0 || configuration.Member.DirGroups.Count > 0)
					{
						results.Text				+= resMgr.GetString("Error_2009") + "<br>";
						errorsFound					= true;
					}
				// An Organizer list holding only "*" together with any Member group gives
				// Error_2010.
				if (configuration.Organizer.DirGroups.Count == 1 && configuration.Organizer.DirGroups[0].ToString() == "*" && configuration.Member.DirGroups.Count > 0)
				{
					results.Text				+= resMgr.GetString("Error_2010") + "<br>";
					errorsFound					= true;
				}
				// All three role lists being empty is only a warning. The non-short-circuit &
				// evaluates each count, which has no effect here beyond the result.
				if
				(
					configuration.Administrator.DirGroups.Count == 0
					&
					configuration.Organizer.DirGroups.Count == 0
					&
					configuration.Member.DirGroups.Count == 0
				)
				{
					results.Text				+= resMgr.GetString("Warning_3000") + "<br>";
					warningsFound				= true;
				}

				// The password length is required and must be digits only. It must lie within the
				// configuration's MinPasswordLength and MaxPasswordLength. An overly long digit
				// string throws in Int32.Parse, just as the timeout does.
				ccPasswordLength.Text			= ccPasswordLength.Text.Trim();
				if (ccPasswordLength.Text == "")
				{
					results.Text				+= resMgr.GetString("Error_2002") + "<br>";
					errorsFound					= true;
				}
				else if ((new Regex(@"\D")).Match(ccPasswordLength.Text).Success)
				{
					results.Text				+= resMgr.GetString("Error_2001") + "<br>";
					errorsFound					= true;
				}
				else
				{
					int passwordLength			= Int32.Parse(ccPasswordLength.Text);
					if (passwordLength < configuration.ConferenceCenter.MinPasswordLength || passwordLength > configuration.ConferenceCenter.MaxPasswordLength)
					{
						results.Text			+= resMgr.GetString("Error_2008") + "<br>";
						errorsFound				= true;
					}
				}
			
				// Spaces are removed, then the loop repeatedly keeps the first character and
				// deletes every copy of it. For example, "aab cbA" becomes "aabcbA", then "bcbA",
				// "cA", "A" and finally empty, leaving "abcA". Replace is case-sensitive, so 'a'
				// and 'A' both survive, and first-appearance order is kept.
				string str						= ccPasswordCharacters.Text.Trim();
				string newStr					= "";
				str								= str.Replace(" ", "");
				while (str.Length > 0)
				{
					newStr						+= str.Substring(0, 1);
					str							= str.Replace(str.Substring(0, 1), "");
				}
				ccPasswordCharacters.Text		= newStr;
				// The size check counts distinct characters after deduplication, so repeating a
				// character does not help reach MinPasswordCharacterSetSize.
				if (ccPasswordCharacters.Text.Length < configuration.ConferenceCenter.MinPasswordCharacterSetSize)
				{
					results.Text				+= resMgr.GetString("Error_2020") + "<br>";
					errorsFound					= true;
				}

			
				// Any single character from the configuration's prohibited set anywhere in the set
				// gives Error_2028.
				if (ccPasswordCharacters.Text.IndexOfAny(configuration.ConferenceCenter.ProhibitedPasswordCharacters) > -1)
				{
					results.Text				+= resMgr.GetString("Error_2028") + "<br>";
					errorsFound					= true;
				}
			
				
				// If lowercasing the set leaves it unchanged, it has no uppercase letter. For
				// example, "abc123" gives Error_2024 when uppercase is required, while "abC"
				// passes. The lowercase check below is the mirror of this one.
				if
				(
					ccPasswordRequireUpperCase.Checked
					&
					string.Compare
					(
						ccPasswordCharacters.Text.ToLower(),
						ccPasswordCharacters.Text,
						false,
						Invc
					)
					== 0
				)
				{
					results.Text				+= resMgr.GetString("Error_2024") + "<br>";
					errorsFound					= true;
				}
			
				if
				(
					ccPasswordRequireLowerCase.Checked
					&
					string.Compare
					(
						ccPasswordCharacters.Text.ToUpper(),
						ccPasswordCharacters.Text,
						false,
						Invc
					)
					== 0
				)
				{
					results.Text				+= resMgr.GetString("Error_2025") + "<br>";
					errorsFound					= true;
				}
			
				// \d matches any digit character. The special character check below uses \W, which
				// excludes letters, digits and underscore, so "_" alone does not count as a
				// special character.
				if
				(
					ccPasswordRequireDigit.Checked
					&
					!((new Regex(@"\d")).Match(ccPasswordCharacters.Text).Success)
				)
				{
					results.Text				+= resMgr.GetString("Error_2026") + "<br>";
					errorsFound					= true;
				}
			
				if
				(
					ccPasswordRequireSpecialCharacter.Checked
					&
					!((new Regex(@"\W")).Match(ccPasswordCharacters.Text).Success)
				)
				{
					results.Text				+= resMgr.GetString("Error_2027") + "<br>";
					errorsFound					= true;
				}
			
				// These are trimmed and compared case-sensitively, like the administrator
				// passwords. Two blanks match.
				ProxyPassword.Text				= ProxyPassword.Text.Trim();
				ProxyPasswordConfirm.Text		= ProxyPasswordConfirm.Text.Trim();
				if
				(
					string.Compare
					(
						ProxyPassword.Text,
						ProxyPasswordConfirm.Text,
						false,
						Invc
					)
					!= 0
				)
				{
					results.Text				+= resMgr.GetString("Error_2000") + "<br>";
					errorsFound					= true;
				}

				// The proxy address and user name are only trimmed, not validated.
				ProxyAddress.Text				= ProxyAddress.Text.Trim();
				ProxyUserName.Text				= ProxyUserName.Text.Trim();

				// Both flag sets are built before the error check because the log directory check
				// below needs to know whether any file event type is enabled.
				EventTypes	systemEnabledEventTypes	= 0;
				EventTypes	fileEnabledEventTypes	= 0;

				if(systemEventLogger_PortalExceptions.Checked)				systemEnabledEventTypes |= EventTypes.EventCritical;
				if(systemEventLogger_AccountActivated.Checked)				systemEnabledEventTypes |= EventTypes.ACCOUNT_ACTIVATED;
				if(systemEventLogger_AccountCreated.Checked)				systemEnabledEventTypes |= EventTypes.ACCOUNT_CREATED;
				if(systemEventLogger_AccountDeactivated.Checked)			systemEnabledEventTypes |= EventTypes.ACCOUNT_DEACTIVATED;
				if(systemEventLogger_AccountDeleted.Checked)				systemEnabledEventTypes |= EventTypes.ACCOUNT_DELETED;
				if(systemEventLogger_AccountPasswordChanged.Checked)		systemEnabledEventTypes |= EventTypes.ACCOUNT_PASSWORD_CHANGED;
				if(systemEventLogger_AccountUpdated.Checked)				systemEnabledEventTypes |= EventTypes.ACCOUNT_UPDATED;
				if(systemEventLogger_TicketDenied.Checked)					systemEnabledEventTypes |= EventTypes.TICKET_DENIED;
				if(systemEventLogger_TicketGranted.Checked)					systemEnabledEventTypes |= EventTypes.TICKET_GRANTED;
				if(systemEventLogger_PortalConfigurationUpdated.Checked)	systemEnabledEventTypes |= EventTypes.PORTAL_CONFIGURATION_UPDATED;

				if(fileEventLogger_PortalExceptions.Checked)				fileEnabledEventTypes |= EventTypes.EventCritical;
				if(fileEventLogger_AccountActivated.Checked)				fileEnabledEventTypes |= EventTypes.ACCOUNT_ACTIVATED;
				if(fileEventLogger_AccountCreated.Checked)					fileEnabledEventTypes |= EventTypes.ACCOUNT_CREATED;
				if(fileEventLogger_AccountDeactivated.Checked)				fileEnabledEventTypes |= EventTypes.ACCOUNT_DEACTIVATED;
				if(fileEventLogger_AccountDeleted.Checked)					fileEnabledEventTypes |= EventTypes.ACCOUNT_DELETED;
				if(fileEventLogger_AccountPasswordChanged.Checked)			fileEnabledEventTypes |= EventTypes.ACCOUNT_PASSWORD_CHANGED;
				if(fileEventLogger_AccountUpdated.Checked)					fileEnabledEventTypes |= EventTypes.ACCOUNT_UPDATED;
				if(fileEventLogger_TicketDenied.Checked)					fileEnabledEventTypes |= EventTypes.TICKET_DENIED;
				if(fileEventLogger_TicketGranted.Checked)					fileEnabledEventTypes |= EventTypes.TICKET_GRANTED;
				if(fileEventLogger_PortalConfigurationUpdated.Checked)		fileEnabledEventTypes |= EventTypes.PORTAL_CONFIGURATION_UPDATED;

				// Construct the full fileEventLogger_logDirectoryName
				string logDirectoryName			= fileEventLogger_logDirectoryName.Text.Trim();
				if (logDirectoryName != "")
				{
					if (Path.HasExtension(logDirectoryName) | !Path.IsPathRooted(logDirectoryName))
					{
						results.Text			+= resMgr.GetString("Error_2029") + "<br>";
						errorsFound				= true;
					}
					
					// A trailing separator is removed through GetDirectoryName. "C:\Logs\" becomes
					// "C:\Logs".
					if (logDirectoryName.EndsWith(Path.DirectorySeparatorChar.ToString()))
						logDirectoryName		= Path.GetDirectoryName(logDirectoryName);
				} // if (logDirectoryName != "")
				// The normalized name is written back to the box, so it is what the user sees and
				// what is saved later in this method.
				fileEventLogger_logDirectoryName.Text	= logDirectoryName;
				// Enabling any file event type requires a log directory.
				if (fileEnabledEventTypes != 0 & fileEventLogger_logDirectoryName.Text == "")
				{
					results.Text				+= resMgr.GetString("Error_2019") + "<br>";
					errorsFound					= true;
				}

				// XML tracing also requires the log directory, even when no file event type is
				// enabled.
				if (ccTraceXml.Checked & fileEventLogger_logDirectoryName.Text == "")
				{
					results.Text				+= resMgr.GetString("Error_2033") + "<br>";
					errorsFound					= true;
				}

				// On error only Error_2011 is appended after the individual messages, and no
				// configuration field is touched.
				if (errorsFound)
					results.Text				+= resMgr.GetString("Error_2011");
				else
				{
					configuration.ConferenceCenter.CcUrl						= ccUrl.Text;
					configuration.ConferenceCenter.CcAdminUserId				= ccAdminUserId.Text;
					// A blank administrator password keeps the stored one. Because
					// PopulateControls always blanks the box, saving without retyping it never
					// clears the password.
					if (ccAdminPassword.Text != "")
						configuration.ConferenceCenter.CcAdminPassword			= ccAdminPassword.Text;
					configuration.ConferenceCenter.CcAccountCreate				= ccAccountCreate.Checked;
					configuration.ConferenceCenter.CcAccountLogin				= ccAccountLogin.Checked;
					configuration.ConferenceCenter.CcAccountUpdate				= ccAccountUpdate.Checked;
					configuration.ConferenceCenter.CcPasswordChange				= ccPasswordChange.Checked;
					configuration.ConferenceCenter.CcPasswordDisplay			= ccPasswordDisplay.Checked;
					configuration.ConferenceCenter.CcWebMethodCalls				= ccWebMethodCalls.Checked;
					// A blank ticket timeout, accepted above, keeps the stored one.
					if (ccTicketTimeout.Text != "")
						configuration.ConferenceCenter.CcTicketTimeout			= Int32.Parse(ccTicketTimeout.Text);
					configuration.ConferenceCenter.CcDirectoryServiceParameters	= ccDirectoryServiceParameters.Text;
					configuration.ConferenceCenter.CcPasswordRequireUpperCase	= ccPasswordRequireUpperCase.Checked;
					configuration.ConferenceCenter.CcPasswordRequireLowerCase	= ccPasswordRequireLowerCase.Checked;
					configuration.ConferenceCenter.CcPasswordRequireDigit		= ccPasswordRequireDigit.Checked;
					configuration.ConferenceCenter.CcPasswordRequireSpecialCharacter
																				= ccPasswordRequireSpecialCharacter.Checked;
					// Parsing here cannot fail on format, because the error branch above already
					// rejected a blank or non-digit length.
					configuration.ConferenceCenter.CcPasswordLength				= Int32.Parse(ccPasswordLength.Text);
					configuration.ConferenceCenter.CcPasswordCharacters			= ccPasswordCharacters.Text;
					configuration.Portal.ProxyAddress							= ProxyAddress.Text;
					configuration.Portal.ProxyUserName							= ProxyUserName.Text;
					// With the address, user and password boxes all blank, the stored proxy
					// password is cleared. With a non-blank password it is replaced. With a blank
					// password but an address or user set, the stored one is kept.
					if(ProxyAddress.Text == "" && ProxyUserName.Text == "" && ProxyPassword.Text == "")
						configuration.Portal.ProxyPassword						= "";
					if (ProxyPassword.Text != "")
						configuration.Portal.ProxyPassword						= ProxyPassword.Text;
					// These replace the whole masks, so a box unticked on the page clears its flag
					// in the stored configuration.
					configuration.SystemEventLogger.EnabledEventTypes			= systemEnabledEventTypes;
					configuration.FileEventLogger.EnabledEventTypes				= fileEnabledEventTypes;
					configuration.FileEventLogger.LogName						= fileEventLogger_logDirectoryName.Text;
					configuration.ConferenceCenter.CcExceptionInnerExceptions	= ccExceptionInnerExceptions.Checked;
					configuration.ConferenceCenter.CcExceptionStackTrace		= ccExceptionStackTrace.Checked;
					configuration.ConferenceCenter.CcTraceXml					= ccTraceXml.Checked;
			
					// SaveCopy takes no argument. The values above were written into the object
					// that LoadCopy returned at the start of this handler.
					ConfigurationManager.SaveCopy();

					// Log the configuration change
					LogManager.Log
					(
						new LMEvent
						(
							LMEventType.PORTAL_CONFIGURATION_UPDATED,
							new ParamList
							(
								new Param
								(
									"Param_WindowsUserId",
									authUser.AuthUserId
								)
							)
						)
					);

					// Messages for the warnings were appended earlier, and this picks only the
					// closing line.
					if (warningsFound)
						results.Text				+= resMgr.GetString("Warning_3001");
					else
						results.Text				+= resMgr.GetString("Info_4010");

				} // if (errorsFound) else
			}
			catch (Exception exception)
			{
				// A failure anywhere, including the Int32.Parse overflow cases above, replaces all
				// collected messages with the rendered exception.
				LogManager.Log(exception);
				results.Text					= LMException.ToHtml(exception,
																	 exceptionInnerExceptions,
																	 exceptionStackTrace);
			}

		} // SaveButton_Click

		/// <summary>
		/// Discards unsaved edits by reloading the configuration and refilling every control. It
		/// uses ReloadCopy, while the other handlers use LoadCopy.
		/// </summary>
		private void CancelButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				// Same silent role check as the other handlers.
				if 
				(
					!authUser.IsAuthenticated
					||
					!authUser.IsInRole(LMRoleType.PortalSuperAdministrator)
				)
					return;	// should never happen
				
				// Retrieve the localized strings
				Assembly		assembly	= Assembly.Load("Resources");
				ResourceManager resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration	= ConfigurationManager.ReloadCopy();

				// Refilling also blanks both password boxes and rebinds all five group lists from
				// the reloaded copy.
				PopulateControls(configuration);
				
				results.Text				+= resMgr.GetString("Info_4011");
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text				= LMException.ToHtml(exception,
																 exceptionInnerExceptions,
																 exceptionStackTrace);
			}

		} // CancelButton_Click

		/// <summary>
		/// ExportButton_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ExportButton_Click(object sender, System.EventArgs e)
		{
			// Exports the configuration with both stored passwords blanked for the duration of the
			// export. It then reports Info_4012 only if ExportCopy returned normally.
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly		assembly	= Assembly.Load("Resources");
				ResourceManager resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				// Both stored passwords are blanked only around ExportCopy, so the export is made
				// while neither is set. They are then put back on the loaded configuration so
				// later work with it still has them, also when the export fails.
				string	tempCCadminPassword		= configuration.ConferenceCenter.CcAdminPassword;
				string	tempProxyPassword		= configuration.Portal.ProxyPassword;
				configuration.ConferenceCenter.CcAdminPassword	= "";
				configuration.Portal.ProxyPassword				= "";
				
				try
				{
					// If ExportCopy throws, the finally block restores both passwords first, and
					// then the outer catch reports the failure, so Info_4012 is not shown.
					ConfigurationManager.ExportCopy();
				}
				finally
				{
					configuration.ConferenceCenter.CcAdminPassword	= tempCCadminPassword;
					configuration.Portal.ProxyPassword				= tempProxyPassword;
				}

				results.Text				+= resMgr.GetString("Info_4012");
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text			= LMException.ToHtml(exception,
															 exceptionInnerExceptions,
															 exceptionStackTrace);
			}

		} // ExportButton_Click

		/// <summary>
		/// ImportButton_Click
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ImportButton_Click(object sender, System.EventArgs e)
		{
			// Obtains a configuration from ImportCopy and shows it in the form. This handler does
			// not call SaveCopy, so what is stored depends on ImportCopy and later saves.
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly		assembly	= Assembly.Load("Resources");
				ResourceManager resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture	= Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration				= ConfigurationManager.ImportCopy();

				// PopulateControls blanks both password boxes here as well, so on a later save
				// blank boxes keep whatever passwords the imported copy holds.
				PopulateControls(configuration);
				
				results.Text							+= resMgr.GetString("Info_4013");
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text							= LMException.ToHtml(exception,
																			 exceptionInnerExceptions,
																			 exceptionStackTrace);
			}

		} // ImportButton_Click

		/// <summary>
		/// Validates a dir group name string.
		/// </summary>
		/// <param name="nameIn">The name to be validated.</param>
		/// <param name="dirGroups">The list of valid dir group names.</param>
		/// <param name="wildcardAllowed">If true, nameIn can be set to "*" (all).</param>
		/// <param name="nameOut">The name stripped of leading slash (or domain name backslash).</param>
		/// <param name="results">The contents of <see cref="results"/>.</param>
		/// <returns>True if no errors found.</returns>
		private bool NameIsValid(string nameIn, ArrayList dirGroups, bool wildcardAllowed, out string nameOut, out string results)
		{
			// Both out parameters are set first so every return path has assigned them. On return,
			// results holds one "<br>"-terminated message per problem found.
			nameOut						= null;
			results						= "";

			// Retrieve the localized strings
			Assembly		assembly	= Assembly.Load("Resources");
			ResourceManager resMgr		= new ResourceManager("Resources", assembly);

			if (Request.UserLanguages != null)
				Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
			Thread.CurrentThread.CurrentUICulture	= Thread.CurrentThread.CurrentCulture;

			// Trimming means " * " is handled as the wildcard, and a name with surrounding spaces
			// is validated without them.
			nameIn						= nameIn.Trim();
			// The wildcard must be allowed and must be the only entry. It fails with Error_2022
			// where not allowed and with Error_2016 when the list already has any entry, and both
			// messages can appear together. Example: "*" with wildcardAllowed true and an empty
			// list is valid, with nameOut "*".
			if (nameIn == "*")
			{
				if (!wildcardAllowed)
					results				+= resMgr.GetString("Error_2022") + "<br>";
				if (dirGroups.Count > 0)
					results				+= resMgr.GetString("Error_2016") + "<br>";
				nameOut					= "*";
			}
			else
			{
				// ValidateName both checks the name and produces nameOut, which is the form stored
				// and compared from here on. Each failure result adds its own message.
				switch (Microsoft.LiveMeeting.DirectoryService.ValidateName(nameIn, out nameOut))
				{
					case ValidateResult.Valid:
					{
						break;
					}
					case ValidateResult.Invalid :
					{
						results			+= resMgr.GetString("Error_2012") + "<br>";
						break;
					}
					case ValidateResult.NotFound :
					{
						results			+= resMgr.GetString("Error_2013") + "<br>";
						break;
					}
					case ValidateResult.Ambiguous :
					{
						results			+= resMgr.GetString("Error_2014") + "<br>";
						break;
					}
				} // switch (domainAndGroup)
				// The duplicate check uses the produced nameOut, so two inputs that ValidateName
				// turns into the same name count as duplicates. ArrayList.Contains compares
				// strings by Equals, so the match is case-sensitive.
				if (dirGroups.Contains(nameOut))
					results				+= resMgr.GetString("Error_2015") + "<br>";
				// Once a list holds "*", no specific group can be added to it.
				if (dirGroups.Contains("*"))
					results				+= resMgr.GetString("Error_2004") + "<br>";
			}

			// Valid only when no message was added, so any single problem fails the whole name.
			return results == "";

		} // NameIsValid

		/// <summary>
		/// Adds one group to the Administrator list after NameIsValid passes. A name already listed
		/// under Organizer or Member is refused, so a group belongs to at most one of the three
		/// roles. The change goes into the loaded configuration and is not saved here.
		/// </summary>
		private void administratorDirGroupAddButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool errorsFound				= false;
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly			assembly	= Assembly.Load("Resources");
				ResourceManager		resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				string nameOut					= null;
				string validateResults			= null;
				// The wildcard is allowed for this role. Any validation messages are appended to
				// results.
				if (!NameIsValid(administratorDirGroupName.Text, configuration.Administrator.DirGroups, true, out nameOut, out validateResults))
				{
					results.Text				+= validateResults + "<br>";
					errorsFound					= true;
				}

				// The !errorsFound test with the non-short-circuit & means Contains still runs
				// after a failure, but no second message is added. A name already in the Organizer
				// list gives Error_2031.
				if
				(
					!errorsFound
					&
					configuration.Organizer.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2031") + "<br>";
					errorsFound					= true;
				}

				// A name already in the Member list gives Error_2032.
				if
				(
					!errorsFound
					&
					configuration.Member.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2032") + "<br>";
					errorsFound					= true;
				}

				// Error_2003 follows the specific messages. Only a fully valid name reaches
				// AddDirGroup.
				if (errorsFound)
				{
					results.Text				+= resMgr.GetString("Error_2003") + "<br>";
				}
				else
				{
					configuration.Administrator.AddDirGroup(nameOut);
				}

				// The box is cleared and the list rebound whether or not the add succeeded, so the
				// list box shows the configuration's current list.
				administratorDirGroupName.Text	= "";

				administratorDirGroups.DataSource	= configuration.Administrator.DirGroups;
				administratorDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text			= LMException.ToHtml(exception,
															 exceptionInnerExceptions,
															 exceptionStackTrace);
				// The name box is cleared on failure too, so a thrown exception does not leave the
				// rejected name in place.
				administratorDirGroupName.Text	= "";
			}

		} // administratorDirGroupAddButton_Click

		/// <summary>
		/// Removes every selected list box entry from the Administrator list by its text. The list
		/// box is then rebound from the configuration, so the removed entries disappear. The change
		/// is not saved here.
		/// </summary>
		private void administratorDirGroupDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// read the existing configuration
				Configuration configuration			= ConfigurationManager.LoadCopy();

				// The loop walks the posted list box items while removing from the configuration's
				// list, which is a different collection, so the iteration is not disturbed.
				foreach (ListItem item in administratorDirGroups.Items)
					if (item.Selected)
						configuration.Administrator.RemoveDirGroup(item.Text);

				administratorDirGroups.DataSource	= configuration.Administrator.DirGroups;
				administratorDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text						= LMException.ToHtml(exception,
																		 exceptionInnerExceptions,
																		 exceptionStackTrace);
			}

		} // administratorDirGroupDeleteButton_Click

		/// <summary>
		/// Same as the administrator add, but for Organizer. A name already under Administrator
		/// gives Error_2030, and one under Member gives Error_2032.
		/// </summary>
		private void organizerDirGroupAddButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool errorsFound				= false;
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly			assembly	= Assembly.Load("Resources");
				ResourceManager		resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				string nameOut					= null;
				string validateResults			= null;
				// Validated against the Organizer list with the wildcard allowed.
				if (!NameIsValid(organizerDirGroupName.Text, configuration.Organizer.DirGroups, true, out nameOut, out validateResults))
				{
					results.Text				+= validateResults + "<br>";
					errorsFound					= true;
				}

				// Here the cross-role messages are Error_2030 for Administrator and Error_2032 for
				// Member.
				if
				(
					!errorsFound
					&
					configuration.Administrator.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2030") + "<br>";
					errorsFound					= true;
				}

				if
				(
					!errorsFound
					&
					configuration.Member.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2032") + "<br>";
					errorsFound					= true;
				}

				if (errorsFound)
				{
					results.Text				+= resMgr.GetString("Error_2003") + "<br>";
				}
				else
				{
					configuration.Organizer.AddDirGroup(nameOut);
				}

				organizerDirGroupName.Text	= "";

				organizerDirGroups.DataSource   = configuration.Organizer.DirGroups;
				organizerDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text			= LMException.ToHtml(exception,
															 exceptionInnerExceptions,
															 exceptionStackTrace);
				organizerDirGroupName.Text	= "";
			}

		} // organizerDirGroupAddButton_Click

		/// <summary>
		/// Removes the selected Organizer entries by text and rebinds the list box. Nothing is
		/// saved here.
		/// </summary>
		private void organizerDirGroupDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// read the existing configuration
				Configuration configuration			= ConfigurationManager.LoadCopy();

				foreach (ListItem item in organizerDirGroups.Items)
					if (item.Selected)
						configuration.Organizer.RemoveDirGroup(item.Text);

				organizerDirGroups.DataSource   = configuration.Organizer.DirGroups;
				organizerDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text						= LMException.ToHtml(exception,
																		 exceptionInnerExceptions,
																		 exceptionStackTrace);
			}

		} // organizerDirGroupDeleteButton_Click

		/// <summary>
		/// Same as the other role adds, but for Member. A name already under Administrator gives
		/// Error_2030, and one under Organizer gives Error_2031.
		/// </summary>
		private void memberDirGroupAddButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				bool errorsFound				= false;
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly			assembly	= Assembly.Load("Resources");
				ResourceManager		resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				string nameOut					= null;
				string validateResults			= null;
				// Validated against the Member list with the wildcard allowed.
				if (!NameIsValid(memberDirGroupName.Text, configuration.Member.DirGroups, true, out nameOut, out validateResults))
				{
					results.Text				+= validateResults + "<br>";
					errorsFound					= true;
				}

				if
				(
					!errorsFound
					&
					configuration.Administrator.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2030") + "<br>";
					errorsFound					= true;
				}

				if
				(
					!errorsFound
					&
					configuration.Organizer.DirGroups.Contains(nameOut)
				)
				{
					results.Text				+= resMgr.GetString("Error_2031") + "<br>";
					errorsFound					= true;
				}

				if (errorsFound)
				{
					results.Text				+= resMgr.GetString("Error_2003") + "<br>";
				}
				else
				{
					configuration.Member.AddDirGroup(nameOut);
				}

				memberDirGroupName.Text			= "";
                
				memberDirGroups.DataSource		= configuration.Member.DirGroups;
				memberDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text			= LMException.ToHtml(exception,
															 exceptionInnerExceptions,
															 exceptionStackTrace);
				memberDirGroupName.Text	= "";
			}

		} // memberDirGroupAddButton_Click

		/// <summary>
		/// Removes the selected Member entries by text and rebinds the list box. Nothing is saved
		/// here.
		/// </summary>
		private void memberDirGroupDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				foreach (ListItem item in memberDirGroups.Items)
					if (item.Selected)
						configuration.Member.RemoveDirGroup(item.Text);

				memberDirGroups.DataSource   = configuration.Member.DirGroups;
				memberDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text						= LMException.ToHtml(exception,
																		 exceptionInnerExceptions,
																		 exceptionStackTrace);
			}

		} // memberDirGroupDeleteButton_Click

		/// <summary>
		/// Adds a portal administrator group. The wildcard is refused and there is no cross-role
		/// check. On failure results is replaced, not appended to, with the validation messages
		/// followed by Error_2003.
		/// </summary>
		private void portalAdminDirGroupAddButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly			assembly	= Assembly.Load("Resources");
				ResourceManager		resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				string nameOut					= null;
				string validateResults			= null;
				// wildcardAllowed is false, so "*" fails with Error_2022 and the group is not
				// added.
				if (NameIsValid(portalAdminDirGroupName.Text, configuration.Portal.PortalAdminDirGroups, false, out nameOut, out validateResults))
				{
					configuration.Portal.AddPortalAdminDirGroup(nameOut);
				}
				else
				{
					results.Text				= validateResults + resMgr.GetString("Error_2003") + "<br>";
				}

				portalAdminDirGroupName.Text	= "";

				portalAdminDirGroups.DataSource		= configuration.Portal.PortalAdminDirGroups;
				portalAdminDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text				= LMException.ToHtml(exception,
																 exceptionInnerExceptions,
																 exceptionStackTrace);
				portalAdminDirGroupName.Text	= "";
			}

		} // portalAdminDirGroupAddButton_Click

		/// <summary>
		/// Removes the selected portal administrator entries by text and rebinds the list box.
		/// Nothing is saved here.
		/// </summary>
		private void portalAdminDirGroupDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// read the existing configuration
				Configuration configuration	= ConfigurationManager.LoadCopy();

				foreach (ListItem item in portalAdminDirGroups.Items)
					if (item.Selected)
						configuration.Portal.RemovePortalAdminDirGroup(item.Text);

				portalAdminDirGroups.DataSource   = configuration.Portal.PortalAdminDirGroups;
				portalAdminDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text				= LMException.ToHtml(exception,
																 exceptionInnerExceptions,
																 exceptionStackTrace);
			}

		} // portalAdminDirGroupDeleteButton_Click

		/// <summary>
		/// Adds a web method caller group under the same rules as the portal administrator add: no
		/// wildcard, no cross-role check, and results replaced on failure.
		/// </summary>
		private void webMethodCallersDirGroupAddButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return;	// should never happen

				// Retrieve the localized strings
				Assembly		assembly	= Assembly.Load("Resources");
				ResourceManager resMgr		= new ResourceManager("Resources", assembly);

				if (Request.UserLanguages != null)
					Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Request.UserLanguages[0]);
				Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

				// read the existing configuration
				Configuration configuration		= ConfigurationManager.LoadCopy();

				string nameOut					= null;
				string validateResults			= null;
				// The name is checked only against the web method caller list itself, so the same
				// group may also appear in any other list.
				if (NameIsValid(webMethodCallersDirGroupName.Text, configuration.Portal.WebMethodCallersDirGroups, false, out nameOut, out validateResults))
				{
					configuration.Portal.AddWebMethodCallersDirGroup(nameOut);
				}
				else
				{
					results.Text				= validateResults + resMgr.GetString("Error_2003") + "<br>";
				}

				webMethodCallersDirGroupName.Text	= "";

				webMethodCallersDirGroups.DataSource		= configuration.Portal.WebMethodCallersDirGroups;
				webMethodCallersDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text				= LMException.ToHtml(exception,
																 exceptionInnerExceptions,
																 exceptionStackTrace);
				webMethodCallersDirGroupName.Text	= "";
			}

		} // webMethodCallersDirGroupAddButton_Click

		/// <summary>
		/// Removes the selected web method caller entries by text and rebinds the list box. Nothing
		/// is saved here.
		/// </summary>
		private void webMethodCallersDirGroupDeleteButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				AuthenticatedUser authUser	= new AuthenticatedUser
												(
													User.Identity,
													HttpContext.Current.Request
												);
				if (!authUser.IsAuthenticated || !authUser.IsInRole(LMRoleType.PortalSuperAdministrator))
					return; // should never happen

				// read the existing configuration
				Configuration configuration	= ConfigurationManager.LoadCopy();

				foreach (ListItem item in webMethodCallersDirGroups.Items)
					if (item.Selected)
						configuration.Portal.RemoveWebMethodCallersDirGroup(item.Text);

				webMethodCallersDirGroups.DataSource   = configuration.Portal.WebMethodCallersDirGroups;
				webMethodCallersDirGroups.DataBind();
			}
			catch (Exception exception)
			{
				LogManager.Log(exception);
				results.Text				= LMException.ToHtml(exception,
																 exceptionInnerExceptions,
																 exceptionStackTrace);
			}

		} // webMethodCallersDirGroupDeleteButton_Click
	}
}
