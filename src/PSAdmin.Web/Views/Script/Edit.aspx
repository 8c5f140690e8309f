<%@ Page Title="Edit" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Web.Models.PSScriptEditViewModel>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Edit</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Edit <%= Html.Encode(Model.Script.Name) %></h2>
    <% using (Html.BeginForm("Edit", "Script")) { %>
        <%= Html.Hidden("Id", Model.Script.Id) %>
        <% Html.RenderPartial("ScriptFields", Model.Script); %>
        <p>Roles that may run it</p>
        <%= Html.CheckBoxList("scriptRoles", Model.AvailableRoles, Model.SelectedRoles) %>
        <input type="submit" value="Save" />
    <% } %>
    <h3>Variables</h3>
    <script>
        function post(url, done) {
            var request = new XMLHttpRequest();
            request.open("POST", url);
            request.onload = function () { done(request.responseText); };
            request.send();
        }
    </script>
    <table>
    <% foreach (var variable in Model.Script.Variables) { %>
        <tr id="variable<%= variable.Id %>">
            <td><%= Html.Encode(variable.Name) %></td>
            <td><%= Html.Encode(variable.Token) %></td>
            <td><a href="#" onclick="post('<%= Url.Action("GetVariable", new { id = variable.Id, scriptId = Model.Script.Id }) %>', function (html) { document.getElementById('variableDetails').innerHTML = html; }); return false;">Show</a></td>
            <td><a href="#" onclick="post('<%= Url.Action("DeleteVariable", new { id = variable.Id, scriptId = Model.Script.Id }) %>', function (deleted) { if (deleted == 'true') document.getElementById('variable<%= variable.Id %>').remove(); }); return false;">Delete</a></td>
        </tr>
    <% } %>
    </table>
    <div id="variableDetails"></div>
    <% using (Html.BeginForm("CreateVariable", "Script", new { scriptId = Model.Script.Id })) { %>
        <p>New variable: name <%= Html.TextBox("NewVariableName") %>
            description <%= Html.TextBox("NewVariableDescription") %>
            token <%= Html.TextBox("NewVariableToken") %>
            <input type="submit" value="Add" /></p>
    <% } %>
</asp:Content>
