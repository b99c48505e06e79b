<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PromocionUnica" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PromocionUnica</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombreProducto" runat="server" />
        <asp:TextBox ID="txtCantidad" runat="server" />
    </form>
</body>
</html>
