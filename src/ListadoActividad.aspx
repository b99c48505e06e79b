<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ListadoActividad" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ListadoActividad</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
