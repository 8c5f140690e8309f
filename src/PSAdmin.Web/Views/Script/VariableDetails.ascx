<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<PSAdmin.Core.Domain.PSScriptVariable>" %>
<% using (Html.BeginForm("SaveVariable", "Script")) { %>
    <%= Html.Hidden("Id", Model.Id) %>
    <%= Html.Hidden("Script.Id", Model.Script.Id) %>
    <p>Name <%= Html.TextBox("Name", Model.Name) %>
        description <%= Html.TextBox("Description", Model.Description) %>
        token <%= Html.TextBox("Token", Model.Token) %>
        <input type="submit" value="Save" /></p>
<% } %>
