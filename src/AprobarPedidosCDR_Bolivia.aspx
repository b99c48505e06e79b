<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.AprobarPedidosCDR_Bolivia" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>AprobarPedidosCDR_Bolivia</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnFiltrar" runat="server" Text="Filtrar" />
        <asp:TextBox ID="txtCDRDetalle" runat="server" />
    </form>
</body>
</html>
