<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.CompletarPregistro" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>CompletarPregistro</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtNombre" runat="server" />
        <select id="ddlTC" runat="server"></select>
        <select id="ddlUpline" runat="server"></select>
    </form>
</body>
</html>
