<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.CompraVisaNet" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>CompraVisaNet</title></head>
<body>
    <form id="form1" runat="server">
        <div id="errorDespacho" runat="server"></div>
        <asp:Label ID="txtDespacho" runat="server" />
        <div id="errorTelefono" runat="server"></div>
        <asp:Label ID="txtTelefono" runat="server" />
        <div id="errorDireccion" runat="server"></div>
        <asp:Label ID="txtDireccion" runat="server" />
        <asp:Label ID="txtPedido" runat="server" />
        <asp:Label ID="txtTarjeta" runat="server" />
        <asp:Label ID="txtFechaHora" runat="server" />
        <asp:Label ID="txtImporte" runat="server" />
        <asp:Label ID="txtNombres" runat="server" />
        <asp:Label ID="txtCodigoAccion" runat="server" />
        <%= nameProductos %><% foreach (var p in productos) { %><div><%= p.Descripcion %></div><% } %>
    </form>
</body>
</html>
