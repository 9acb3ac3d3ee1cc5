<%@ Page Language="c#" Inherits="LMPortal._Default" AutoEventWireup="false" %>
<html><head><title>Portal</title></head><body>
<p><asp:Label id="results" runat="server" /></p>
<p><asp:HyperLink id="HomeUrl" runat="server" NavigateUrl="Default.aspx" /> <asp:HyperLink id="HelpUrl" runat="server" /></p>
</body></html>
