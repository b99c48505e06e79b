<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Login" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Login</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtUsuario" runat="server" />
        <asp:TextBox ID="txtClave" runat="server" TextMode="Password" />
        <asp:Button ID="btnIngresar" runat="server" Text="Ingresar" OnClick="btnIngresar_Click" />
        <asp:Label ID="lblMensaje" runat="server" />
    </form>
</body>
</html>
