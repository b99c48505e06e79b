<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.AgregarComprobanteCanje_CDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>AgregarComprobanteCanje_CDR</title></head>
<body>
    <form id="form1" runat="server">
        <asp:FileUpload ID="archivo" runat="server" />
    </form>
</body>
</html>
