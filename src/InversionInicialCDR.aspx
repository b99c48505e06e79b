<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.InversionInicialCDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>InversionInicialCDR</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
