<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ReporteProdMasVend_YW" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ReporteProdMasVend_YW</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboPeriodo" runat="server" />
        <button id="btnFiltrar" runat="server"></button>
    </form>
</body>
</html>
