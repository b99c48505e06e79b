<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ListadoComprasTupay_YW" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ListadoComprasTupay_YW</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
