<%@ Page Language="c#" Inherits="LMPortal.Login" AutoEventWireup="false" %>
<html><head><title>Login</title></head><body>
<p><asp:Label id="LoginLabel" runat="server" /></p>
<p><asp:Label id="results" runat="server" /></p>
<p><asp:HyperLink id="HomeUrl" runat="server" NavigateUrl="Default.aspx" /> <asp:HyperLink id="HelpUrl" runat="server" /></p>
</body></html>
