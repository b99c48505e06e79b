<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.SustraccionInversion" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SustraccionInversion</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboCDR" runat="server" />
        <button id="btnModals" runat="server"></button>
        <asp:TextBox ID="txtCDR" runat="server" />
    </form>
</body>
</html>
