<%@ Page Language="C#" %><%--
  Stand-in for the vendor's "what is my IP" page (webapi/myip.aspx): answers the caller's address as the server sees it.
--%><%= Request.UserHostAddress %>