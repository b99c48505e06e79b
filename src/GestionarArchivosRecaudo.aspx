<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarArchivosRecaudo" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarArchivosRecaudo</title></head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
