<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.CobroComision" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>CobroComision</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
