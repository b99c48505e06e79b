<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ResumenVentas" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ResumenVentas</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
