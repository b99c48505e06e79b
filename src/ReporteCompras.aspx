<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.ReporteCompras" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ReporteCompras</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnGenerar" runat="server" Text="Generar" />
        <asp:TextBox ID="txtTicket" runat="server" />
        <asp:TextBox ID="txtMontoPagar" runat="server" />
        <asp:TextBox ID="txtMontoComision" runat="server" />
        <asp:TextBox ID="txtPuntosTotal" runat="server" />
        <asp:TextBox ID="txtMontoTotal" runat="server" />
        <asp:TextBox ID="txtCanProductos" runat="server" />
        <asp:DropDownList ID="cboEstado" runat="server" />
        <asp:DropDownList ID="cboTipoPago" runat="server" />
        <asp:TextBox ID="txtIDOP" runat="server" />
        <asp:DropDownList ID="cboTipoCompra" runat="server" />
        <asp:DropDownList ID="cboDespacho" runat="server" />
    </form>
</body>
</html>
