<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.TablaLoremIpsum" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TablaLoremIpsum</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
