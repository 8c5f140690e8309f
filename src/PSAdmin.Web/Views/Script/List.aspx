<%@ Page Title="Scripts" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.PagedList<PSAdmin.Core.Domain.PSScript>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Scripts</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Scripts</h2>
    <% bool admin = Page.User.IsInRole("Administrators"); %>
    <% if (admin) { %><p><%= Html.ActionLink("Create a script", "Create") %></p><% } %>
    <table>
    <% foreach (var script in Model) { %>
        <tr>
            <td><%= Html.Encode(script.Name) %></td>
            <td><%= Html.ActionLink("Run", "Details", new { id = script.Id }) %></td>
            <% if (admin) { %>
            <td><%= Html.ActionLink("Edit", "Edit", new { id = script.Id }) %></td>
            <td><% using (Html.BeginForm("Delete", "Script", new { id = script.Id })) { %><input type="submit" value="Delete" /><% } %></td>
            <% } %>
        </tr>
    <% } %>
    </table>
    <p><%= Html.PageLinks(Model.PageIndex, Model.TotalPages, i => Url.Action("List", new { page = i })) %></p>
</asp:Content>
