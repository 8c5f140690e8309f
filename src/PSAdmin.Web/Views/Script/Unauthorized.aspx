<%@ Page Title="Unauthorized" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Unauthorized</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Unauthorized</h2>
    <p>None of your roles may run this script.</p>
</asp:Content>
