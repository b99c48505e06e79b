<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Seguros" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Seguros</title></head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hf_IdCliente" runat="server" />
    </form>
</body>
</html>
