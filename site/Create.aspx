<%@ Page Language="c#" Inherits="LMPortal.Create" AutoEventWireup="false" %>
<html><head><title>Create account</title></head><body>
<form id="CreateForm" method="post" runat="server">
<h2><asp:Label id="CreateAccountLabel" runat="server" /></h2>
<p><asp:Label id="UserIdLabel" runat="server" />: <asp:Label id="UserId" runat="server" /></p>
<p><asp:Label id="RoleLabel" runat="server" />: <asp:Label id="Role" runat="server" /></p>
<p><asp:Label id="PasswordLabel" runat="server" />: <asp:Label id="Password" runat="server" /></p>
<p><asp:Button id="CreateAccountButton" runat="server" /> <asp:Button id="CancelButton" runat="server" /> <asp:Button id="NextButton" runat="server" /></p>
<p><asp:Label id="results" runat="server" /></p>
<p><asp:HyperLink id="HomeUrl" runat="server" NavigateUrl="Default.aspx" /> <asp:HyperLink id="HelpUrl" runat="server" /></p>
</form>
</body></html>
