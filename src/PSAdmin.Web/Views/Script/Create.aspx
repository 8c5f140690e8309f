<%@ Page Title="Create a script" Language="C#" MasterPageFile="~/Views/Shared/Site.Master" Inherits="System.Web.Mvc.ViewPage<PSAdmin.Core.Domain.PSScript>" %>
<asp:Content ContentPlaceHolderID="TitleContent" runat="server">Create a script</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Create a script</h2>
    <% using (Html.BeginForm()) { %>
        <% Html.RenderPartial("ScriptFields", Model ?? new PSAdmin.Core.Domain.PSScript()); %>
        <input type="submit" value="Create" />
    <% } %>
</asp:Content>
