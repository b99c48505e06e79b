<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PaginaError" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PaginaError</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
