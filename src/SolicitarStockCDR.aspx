<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.SolicitarStockCDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SolicitarStockCDR</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblNameCDR" runat="server" />
        <asp:Label ID="txtLineaCredito" runat="server" />
        <asp:Label ID="txtSaldoComision" runat="server" />
        <asp:Label ID="txtTotPagar" runat="server" />
        <asp:Label ID="txtFecha" runat="server" />
        <asp:Label ID="SD" runat="server" />
        <asp:Label ID="lblMontoTo" runat="server" />
        <asp:DropDownList ID="cboTipoPago" runat="server" />
        <select id="cboProductoCDR" runat="server"></select>
        <button id="btnModals" runat="server"></button>
    </form>
</body>
</html>
