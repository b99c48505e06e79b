<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.HistorialFacturas1" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>HistorialFacturas1</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboPais" runat="server" />
        <asp:DropDownList ID="cboPeriodo" runat="server" />
    </form>
</body>
</html>
