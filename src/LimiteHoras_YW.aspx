<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.LimiteHoras_YW" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>LimiteHoras_YW</title></head>
<body>
    <form id="form1" runat="server">
        <button id="btnModals" runat="server"></button>
        <select id="cboYachaiWasi" runat="server"></select>
        <asp:TextBox ID="txtHoras" runat="server" />
    </form>
</body>
</html>
