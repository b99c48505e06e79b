<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarPremios" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarPremios</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:TextBox ID="txtVigencia" runat="server" />
        <asp:FileUpload ID="archivoPDF" runat="server" />
    </form>
</body>
</html>
