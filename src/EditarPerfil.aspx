<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.EditarPerfil" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>EditarPerfil</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtClave" runat="server" TextMode="Password" />
        <asp:TextBox ID="txtPregunta" runat="server" />
        <asp:TextBox ID="txtRespuesta" runat="server" />
        <asp:Button ID="btnGuardar" runat="server" Text="Guardar" OnClick="btnGuardar_Click" />
        <asp:Label ID="lblMensaje" runat="server" />
    </form>
</body>
</html>
