<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Archivos_Recaudo" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Archivos_Recaudo</title></head>
<body>
    <form id="form1" runat="server">
        <select id="cboBanco" runat="server"></select>
        <asp:FileUpload ID="archivoExcel" runat="server" />
    </form>
</body>
</html>
