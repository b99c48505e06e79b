<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.SistemaEducativo" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SistemaEducativo</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
