<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.MapaDePatrocinio" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>MapaPatrocinio</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboPeriodo" runat="server" />
    </form>
</body>
</html>
