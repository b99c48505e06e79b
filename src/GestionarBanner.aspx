<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarBanner" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarBanner</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:FileUpload ID="archivoBanner" runat="server" />
    </form>
</body>
</html>
