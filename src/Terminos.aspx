<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Terminos" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Terminos</title></head>
<body>
    <form id="form1" runat="server">
        <ul>
        <% foreach (var promocion in Lista) { %>
            <li><a href="promociones/<%= promocion.Archivo %>"><%= promocion.Nombre %></a> <%= promocion.Vigencia %></li>
        <% } %>
        </ul>
        <ul>
        <% foreach (var premio in ListaPremios) { %>
            <li><a href="premios/<%= premio.Archivo %>"><%= premio.Nombre %></a> <%= premio.Vigencia %></li>
        <% } %>
        </ul>
    </form>
</body>
</html>
