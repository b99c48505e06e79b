<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PremioSocios" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PremioSocios</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="ddlPeriodo" runat="server" />
    </form>
</body>
</html>
