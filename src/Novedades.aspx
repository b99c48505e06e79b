<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.Novedades1" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Novedades</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtTitulo" runat="server" />
        <asp:TextBox ID="txtMensaje" runat="server" />
        <asp:TextBox ID="txtEnlace" runat="server" />
        <asp:FileUpload ID="imgNove" runat="server" />
    </form>
</body>
</html>
