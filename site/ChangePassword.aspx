<%@ Page Language="c#" Inherits="LMPortal.ChangePassword" AutoEventWireup="false" %>
<html><head><title>Change password</title></head><body>
<form id="ChangePasswordForm" method="post" runat="server">
<h2><asp:Label id="ChangePassswordLabel" runat="server" /></h2>
<p><asp:Label id="UserIdLabel" runat="server" />: <asp:Label id="UserId" runat="server" /></p>
<p><asp:Label id="RoleLabel" runat="server" />: <asp:Label id="Role" runat="server" /></p>
<p><asp:Label id="PasswordLabel" runat="server" />: <asp:TextBox id="Password" runat="server" TextMode="Password" /></p>
<p><asp:Label id="PasswordConfirmLabel" runat="server" />: <asp:TextBox id="PasswordConfirm" runat="server" TextMode="Password" /></p>
<p><asp:Button id="ChangePasswordButton" runat="server" /> <asp:Button id="CancelButton" runat="server" /></p>
<p><asp:Label id="results" runat="server" /></p>
<p><asp:HyperLink id="HomeUrl" runat="server" NavigateUrl="Default.aspx" /> <asp:HyperLink id="HelpUrl" runat="server" /></p>
</form>
</body></html>
