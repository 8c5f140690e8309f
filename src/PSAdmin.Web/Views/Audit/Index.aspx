<%@ Page Title="Audit" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.PagedList<PSAdmin.Core.Domain.UserEvent>>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Audit</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Audit log</h2>
    <table>
        <tr><th>Date</th><th>User</th><th>Host</th><th>IP</th><th>Behaviour</th><th>Script</th><th>Variables</th></tr>
    <% foreach (var userEvent in Model) { %>
        <tr>
            <td><%= userEvent.DateCreated %></td>
            <td><%= Html.Encode(userEvent.Username) %></td>
            <td><%= Html.Encode(userEvent.HostName) %></td>
            <td><%= Html.Encode(userEvent.IP) %></td>
            <td><%= userEvent.Behaviour %></td>
            <td><%= Html.Encode(userEvent.ScriptName) %></td>
            <td><%= Html.Encode(userEvent.ScriptVariables) %></td>
        </tr>
    <% } %>
    </table>
    <p><%= Html.PageLinks(Model.PageIndex, Model.TotalPages, i => Url.Action("Index", new { page = i })) %></p>
</asp:Content>
