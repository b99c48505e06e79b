<%@ Control Language="C#" AutoEventWireup="true" Inherits="MelroNia.ViewSwitcher" %>
<div id="viewSwitcher">
    <%= CurrentView %> view | <a href="<%= SwitchUrl %>">Switch to <%= AlternateView %></a>
</div>
