<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarDocumentosMarketing" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarDocumentosMarketing</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:TextBox ID="txtUrl" runat="server" />
        <asp:FileUpload ID="archivoDoc" runat="server" />
    </form>
</body>
</html>
