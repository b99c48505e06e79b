<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.AgregarComprobante" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>AgregarComprobante</title></head>
<body>
    <form id="form1" runat="server">
        <asp:FileUpload ID="archivo" runat="server" />
    </form>
</body>
</html>
