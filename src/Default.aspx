<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia._Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Default</title></head>
<body>
    <form id="form1" runat="server">
        <% foreach (var p in listaProductos) { %><div data-codigo="<%= p.Codigo %>"><%= p.NombreProducto %></div><% } %>
        <% foreach (var p in listaProductos2) { %><div data-codigo="<%= p.Codigo %>"><%= p.NombreProducto %></div><% } %>
    </form>
</body>
</html>
