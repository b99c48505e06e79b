<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ListaSociosFacturacionPendiente" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ListaSociosFacturacionPendiente</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboPeriodo" runat="server" />
    </form>
</body>
</html>
