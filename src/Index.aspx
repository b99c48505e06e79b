<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Index" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Index</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
