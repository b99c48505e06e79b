<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PedidoCallCenter" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PedidoCallCenter</title></head>
<body>
    <form id="form1" runat="server">
        <button id="btnFiltrar" runat="server"></button>
        <button id="btnModals" runat="server"></button>
        <asp:Label ID="txtTotPagar" runat="server" />
        <asp:Label ID="txtFecha" runat="server" />
        <select id="cboProductoCall" runat="server"></select>
        <select id="cboYW" runat="server"></select>
        <asp:Label ID="lblTicket" runat="server" />
        <select id="cboTipoPago" runat="server"></select>
        <select id="cboTipoDoc" runat="server"></select>
        <select id="cboComprobante" runat="server"></select>
    </form>
</body>
</html>
