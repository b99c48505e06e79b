<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ListadoComprasPECDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ListadoComprasPECDR</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
