<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionMonedero" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionMonedero</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
