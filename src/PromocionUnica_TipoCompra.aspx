<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PromocionUnica_TipoCompra" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PromocionUnica_TipoCompra</title></head>
<body>
    <form id="form1" runat="server">
        <select id="cboPais" runat="server"></select>
        <asp:DropDownList ID="cboProducto" runat="server" />
        <asp:TextBox ID="txtMaxUnidades" runat="server" />
    </form>
</body>
</html>
