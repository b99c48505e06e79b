<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.CrearCuenta" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>CrearCuenta</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
