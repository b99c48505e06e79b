<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.DetalleProducto" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>DetalleProducto</title></head>
<body>
    <form id="form1" runat="server">
        <select id="cboTCompra" runat="server"></select>
        <select id="cboTiendaS" runat="server"></select>
        <select id="cboMPago" runat="server"></select>
        <asp:Label ID="txtMonto" runat="server" />
        <asp:Label ID="txtPuntos" runat="server" />
        <asp:Label ID="txtPuntosPromo" runat="server" />
    </form>
</body>
</html>
