<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarStock" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarStock</title></head>
<body>
    <form id="form1" runat="server">
        <asp:DropDownList ID="cboCDR" runat="server" />
        <button id="btnModals" runat="server"></button>
        <button id="btnActualizarGlobal" runat="server"></button>
        <asp:TextBox ID="txtCDR" runat="server" />
        <asp:TextBox ID="txtCDRActualizar" runat="server" />
        <asp:DropDownList ID="cboProducto" runat="server" />
        <asp:TextBox ID="txtCantidad" runat="server" />
    </form>
</body>
</html>
