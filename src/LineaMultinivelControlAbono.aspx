<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.LineaMultinivelControlAbono" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>LineaMultinivelControlAbono</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
