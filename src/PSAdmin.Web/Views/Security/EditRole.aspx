<%@ Page Title="Role" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.Security.UserRole>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Role</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Role <%= Html.Encode(Model.Name) %></h2>
    <% using (Html.BeginForm("EditRole", "Security", new { id = Model.Id })) { %>
        <p>Name <%= Html.TextBox("Name", Model.Name) %> <input type="submit" value="Save" /></p>
    <% } %>
    <h3>Users</h3>
    <script>
        function removeUser(url, row) {
            var request = new XMLHttpRequest();
            request.open("POST", url);
            request.onload = function () { if (request.responseText == "true") document.getElementById(row).remove(); };
            request.send();
        }
    </script>
    <table>
    <% foreach (var user in Model.Users) { %>
        <tr id="user<%= user.Id %>">
            <td><%= Html.Encode(user.Username) %></td>
            <td><a href="#" onclick="removeUser('<%= Url.Action("RemoveUserFromRole", new { id = Model.Id, userId = user.Id }) %>', 'user<%= user.Id %>'); return false;">Remove</a></td>
        </tr>
    <% } %>
    </table>
    <% using (Html.BeginForm("AddUserToRole", "Security", new { id = Model.Id })) { %>
        <p>User <%= Html.TextBox("username", "") %> <input type="submit" value="Add" /></p>
    <% } %>
</asp:Content>
