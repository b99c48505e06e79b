<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Términos_y_Condiciones" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>T_rminos_y_Condiciones</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
