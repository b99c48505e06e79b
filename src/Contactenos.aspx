<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.Contactenos" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Contactenos</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
