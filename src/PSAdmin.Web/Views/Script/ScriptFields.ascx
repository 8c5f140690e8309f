<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<PSAdmin.Core.Domain.PSScript>" %>
<p>Name <%= Html.TextBox("Name", Model.Name) %></p>
<p>Script<br /><%= Html.TextArea("CommandText", Model.CommandText, 10, 100, null) %></p>
<p><%= Html.CheckBox("Impersonate", Model.Impersonate) %> Run as
    user <%= Html.TextBox("Username", Model.Username) %>
    password <%= Html.Password("Password") %>
    domain <%= Html.TextBox("Domain", Model.Domain) %></p>
