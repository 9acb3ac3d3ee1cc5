<%@ WebService Language="c#" Class="CydeNix.LMWebService" %>
