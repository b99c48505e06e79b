<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.AprobarPedidosCDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>AprobarPedidosCDR</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnFiltrar" runat="server" Text="Filtrar" />
        <asp:TextBox ID="txtCDRDetalle" runat="server" />
    </form>
</body>
</html>
