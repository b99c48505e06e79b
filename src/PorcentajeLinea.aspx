<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PorcentajeLinea" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PorcentajeLinea</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
