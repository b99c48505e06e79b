<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarDocumentosInformacion" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarDocumentosInformacion</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:FileUpload ID="archivoDoc" runat="server" />
    </form>
</body>
</html>
