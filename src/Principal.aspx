<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.Principal" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Principal</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
