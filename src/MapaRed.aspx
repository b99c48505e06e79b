<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.MapaDeRed" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>MapaRed</title></head>
<body>
    <form id="form1" runat="server">
        <div id="Div1" runat="server"></div>
        <asp:Label ID="Label1" runat="server" />
        <asp:DropDownList ID="cboPeriodo" runat="server" />
    </form>
</body>
</html>
