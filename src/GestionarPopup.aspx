<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarPopup" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarPopup</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:FileUpload ID="archivoPopup" runat="server" />
    </form>
</body>
</html>
