<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.FacturacionComisiones" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>FacturacionComisiones</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboPeriodo" runat="server" />
        <asp:DropDownList ID="ddlPeriodoCanje" runat="server" />
        <asp:DropDownList ID="ddlEstadoSaldo" runat="server" />
        <asp:DropDownList ID="ddlCorrecion" runat="server" />
        <asp:DropDownList ID="ddlSolicitaCanje" runat="server" />
        <asp:TextBox ID="txtMontoCanje" runat="server" />
        <asp:DropDownList ID="ddlEstadoCanje" runat="server" />
        <asp:TextBox ID="txtTickets" runat="server" />
        <asp:TextBox ID="txtObservacion" runat="server" />
    </form>
</body>
</html>
