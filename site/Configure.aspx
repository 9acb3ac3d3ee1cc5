<%@ Page Language="c#" Inherits="LMPortal.Configure" AutoEventWireup="false" %>
<html><head><title>Configuration</title></head><body>
<form id="ConfigureForm" method="post" runat="server">
<h2><asp:Label id="WebPortalConfigurationLabel" runat="server" /></h2>
<p><asp:Button id="SettingsButton" runat="server" /> <asp:Button id="RolesButton" runat="server" /> <asp:Button id="SecurityButton" runat="server" /> <asp:Button id="ProxyButton" runat="server" /> <asp:Button id="EventsButton" runat="server" /></p>
<asp:Panel id="SettingsPanel" runat="server">
<h3><asp:Label id="ccConferenceCenterAdministratorLabel" runat="server" /></h3><table>
<tr><td><asp:Label id="ccUrlLabel" runat="server" /></td><td><asp:TextBox id="ccUrl" runat="server" /></td></tr>
<tr><td><asp:Label id="ccAdminUserIdLabel" runat="server" /></td><td><asp:TextBox id="ccAdminUserId" runat="server" /></td></tr>
<tr><td><asp:Label id="ccAdminPasswordLabel" runat="server" /></td><td><asp:TextBox id="ccAdminPassword" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="ccAdminPasswordConfirmLabel" runat="server" /></td><td><asp:TextBox id="ccAdminPasswordConfirm" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="ccTicketTimeoutLabel" runat="server" /></td><td><asp:TextBox id="ccTicketTimeout" runat="server" /> <asp:Label id="ccTicketTimeoutSecondsLabel" runat="server" /></td></tr>
<tr><td><asp:Label id="ccDirectoryServiceParametersLabel" runat="server" /></td><td><asp:TextBox id="ccDirectoryServiceParameters" runat="server" /></td></tr>
</table>
<h3><asp:Label id="ccEnabledPortalServicesLabel" runat="server" /></h3>
<asp:CheckBox id="ccAccountCreate" runat="server" /><br>
<asp:CheckBox id="ccAccountLogin" runat="server" /><br>
<asp:CheckBox id="ccAccountUpdate" runat="server" /><br>
<asp:CheckBox id="ccPasswordChange" runat="server" /><br>
<asp:CheckBox id="ccPasswordDisplay" runat="server" /><br>
<asp:CheckBox id="ccWebMethodCalls" runat="server" /><br>
<h3><asp:Label id="DiagnosticsLabel" runat="server" /></h3>
<asp:CheckBox id="ccExceptionInnerExceptions" runat="server" /><br>
<asp:CheckBox id="ccExceptionStackTrace" runat="server" /><br>
<asp:CheckBox id="ccTraceXml" runat="server" /><br>
</asp:Panel>
<asp:Panel id="RolesPanel" runat="server">
<p><asp:Label id="AdmininstratorsLabel" runat="server" /><br><asp:ListBox id="administratorDirGroups" runat="server" SelectionMode="Multiple" Rows="4" /> <asp:Button id="administratorDirGroupDeleteButton" runat="server" /><br><asp:TextBox id="administratorDirGroupName" runat="server" /> <asp:Button id="administratorDirGroupAddButton" runat="server" /></p>
<p><asp:Label id="OrganizersLabel" runat="server" /><br><asp:ListBox id="organizerDirGroups" runat="server" SelectionMode="Multiple" Rows="4" /> <asp:Button id="organizerDirGroupDeleteButton" runat="server" /><br><asp:TextBox id="organizerDirGroupName" runat="server" /> <asp:Button id="organizerDirGroupAddButton" runat="server" /></p>
<p><asp:Label id="MembersLabel" runat="server" /><br><asp:ListBox id="memberDirGroups" runat="server" SelectionMode="Multiple" Rows="4" /> <asp:Button id="memberDirGroupDeleteButton" runat="server" /><br><asp:TextBox id="memberDirGroupName" runat="server" /> <asp:Button id="memberDirGroupAddButton" runat="server" /></p>
</asp:Panel>
<asp:Panel id="SecurityPanel" runat="server">
<p><asp:Label id="portalAdminDirGroupsLabel" runat="server" /><br><asp:ListBox id="portalAdminDirGroups" runat="server" SelectionMode="Multiple" Rows="4" /> <asp:Button id="portalAdminDirGroupDeleteButton" runat="server" /><br><asp:TextBox id="portalAdminDirGroupName" runat="server" /> <asp:Button id="portalAdminDirGroupAddButton" runat="server" /></p>
<p><asp:Label id="webMethodCallersDirGroupsLabel" runat="server" /><br><asp:ListBox id="webMethodCallersDirGroups" runat="server" SelectionMode="Multiple" Rows="4" /> <asp:Button id="webMethodCallersDirGroupDeleteButton" runat="server" /><br><asp:TextBox id="webMethodCallersDirGroupName" runat="server" /> <asp:Button id="webMethodCallersDirGroupAddButton" runat="server" /></p>
<h3><asp:Label id="ccPasswordRulesLabel" runat="server" /></h3><table>
<tr><td><asp:Label id="ccPasswordLengthLabel" runat="server" /></td><td><asp:TextBox id="ccPasswordLength" runat="server" /></td></tr>
<tr><td><asp:Label id="ccPasswordCharacterSetLabel" runat="server" /></td><td><asp:TextBox id="ccPasswordCharacters" runat="server" /></td></tr>
</table>
<p><asp:Label id="ccPasswordMustContainLabel" runat="server" /><br>
<asp:CheckBox id="ccPasswordRequireUpperCase" runat="server" /><br>
<asp:CheckBox id="ccPasswordRequireLowerCase" runat="server" /><br>
<asp:CheckBox id="ccPasswordRequireDigit" runat="server" /><br>
<asp:CheckBox id="ccPasswordRequireSpecialCharacter" runat="server" /><br>
</p>
</asp:Panel>
<asp:Panel id="ProxyPanel" runat="server"><h3><asp:Label id="ProxyServerLabel" runat="server" /></h3><table>
<tr><td><asp:Label id="ProxyAddressLabel" runat="server" /></td><td><asp:TextBox id="ProxyAddress" runat="server" /></td></tr>
<tr><td><asp:Label id="ProxyUserNameLabel" runat="server" /></td><td><asp:TextBox id="ProxyUserName" runat="server" /></td></tr>
<tr><td><asp:Label id="ProxyPasswordLabel" runat="server" /></td><td><asp:TextBox id="ProxyPassword" runat="server" TextMode="Password" /></td></tr>
<tr><td><asp:Label id="ProxyPasswordConfirmLabel" runat="server" /></td><td><asp:TextBox id="ProxyPasswordConfirm" runat="server" TextMode="Password" /></td></tr>
</table></asp:Panel>
<asp:Panel id="EventsPanel" runat="server"><h3><asp:Label id="SystemEventLogLabel" runat="server" /></h3>
<asp:CheckBox id="systemEventLogger_PortalExceptions" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountActivated" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountCreated" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountDeactivated" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountDeleted" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountPasswordChanged" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_AccountUpdated" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_TicketDenied" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_TicketGranted" runat="server" /><br>
<asp:CheckBox id="systemEventLogger_PortalConfigurationUpdated" runat="server" /><br>
<h3><asp:Label id="FileEventLogLabel" runat="server" /></h3>
<asp:CheckBox id="fileEventLogger_PortalExceptions" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountActivated" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountCreated" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountDeactivated" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountDeleted" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountPasswordChanged" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_AccountUpdated" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_TicketDenied" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_TicketGranted" runat="server" /><br>
<asp:CheckBox id="fileEventLogger_PortalConfigurationUpdated" runat="server" /><br>
<p><asp:Label id="fileEventLogger_logNameLabel" runat="server" /> <asp:TextBox id="fileEventLogger_logDirectoryName" runat="server" /></p></asp:Panel>
<asp:Panel id="PlaceHolderPanel" runat="server" />
<p><asp:Button id="SaveButton" runat="server" /> <asp:Button id="CancelButton" runat="server" /> <asp:Button id="ExportButton" runat="server" /> <asp:Button id="ImportButton" runat="server" /></p>
<p><asp:Label id="results" runat="server" /></p>
<p><asp:HyperLink id="HomeUrl" runat="server" NavigateUrl="Default.aspx" /></p>
</form>
</body></html>
