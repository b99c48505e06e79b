<%@ Page Language="C#" AutoEventWireup="true" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>InicioAdmin</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
