<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.TablaDeCalificacion" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TablaDeCalificacion</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
