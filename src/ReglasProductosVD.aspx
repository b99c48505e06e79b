<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.ReglasProductosVD" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ReglasProductosVD</title></head>
<body>
    <form id="form1" runat="server">
        <select id="cboPais" runat="server"></select>
        <asp:DropDownList ID="cboProducto" runat="server" />
        <asp:TextBox ID="txtUnidadesConsultor" runat="server" />
        <asp:DropDownList ID="cboPeriodoConsultor" runat="server" />
        <asp:TextBox ID="txtAntiguedadConsultor" runat="server" />
        <asp:TextBox ID="txtUnidadesPatrocinador" runat="server" />
        <asp:DropDownList ID="cboPeriodoPatrocinador" runat="server" />
        <asp:TextBox ID="txtAntiguedadPatrocinador" runat="server" />
    </form>
</body>
</html>
