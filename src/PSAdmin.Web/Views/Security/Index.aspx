<%@ Page Title="Security" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<ICollection<PSAdmin.Core.Security.UserRole>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Security</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Roles</h2>
    <p><%= Html.ActionLink("Create a role", "CreateRole") %></p>
    <table>
    <% foreach (var role in Model) { %>
        <tr>
            <td><%= Html.ActionLink(role.Name, "EditRole", new { id = role.Id }) %></td>
            <td><% using (Html.BeginForm("DeleteRole", "Security", new { id = role.Id })) { %><input type="submit" value="Delete" /><% } %></td>
        </tr>
    <% } %>
    </table>
</asp:Content>
