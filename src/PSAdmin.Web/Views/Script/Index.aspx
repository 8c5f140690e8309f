<%@ Page Title="Console" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Console</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Console</h2>
    <div class="console" id="console"><%= Html.CRToHtml((string)ViewData["console"]) %></div>
    <% using (Html.BeginForm("Execute", "Script")) { %>
        <p><%= Html.TextArea("command", "", 5, 100, null) %></p>
        <p>
            <input type="submit" name="submitButton" value="Execute" />
            <input type="submit" name="submitButton" value="Clear" />
            <%= Html.ActionLink("Download", "Download") %>
        </p>
    <% } %>
</asp:Content>
