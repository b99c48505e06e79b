<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionSerieCDR" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionSerieCDR</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtDNICDR" runat="server" />
        <asp:TextBox ID="txtApodoCDR" runat="server" />
        <asp:TextBox ID="txtSerie" runat="server" />
    </form>
</body>
</html>
