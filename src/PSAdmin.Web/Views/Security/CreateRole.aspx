<%@ Page Title="Create a role" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.Security.UserRole>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Create a role</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Create a role</h2>
    <% using (Html.BeginForm()) { %>
        <p>Name <%= Html.TextBox("Name") %> <input type="submit" value="Create" /></p>
    <% } %>
</asp:Content>
