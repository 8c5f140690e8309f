<%@ Page Title="Run" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.Domain.PSScript>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Run</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Run <%= Html.Encode(Model.Name) %></h2>
    <%= Html.ValidationSummary() %>
    <% using (Html.BeginForm()) { %>
        <% int i = 0; foreach (var variable in Model.Variables) { %>
        <p>
            <%= Html.Hidden("variables[" + i + "].Key", variable.Id) %>
            <label><%= Html.Encode(variable.Name) %></label>
            <%= Html.TextBox("variables[" + i++ + "].Value", variable.Value) %>
            <%= Html.Encode(variable.Description) %>
        </p>
        <% } %>
        <input type="submit" value="Run" />
    <% } %>
</asp:Content>
