<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarPedidosQR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarPedidosQR</title></head>
<body>
    <form id="form1" runat="server">
        <button id="btnFiltrar" runat="server"></button>
        <asp:Label ID="lblTicket" runat="server" />
        <select id="cboTipoPago" runat="server"></select>
        <select id="cboComprobante" runat="server"></select>
    </form>
</body>
</html>
