<%@ Application Codebehind="Global.asax.cs" Inherits="PSAdmin.Web.Global" Language="C#" %>
