<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.EditarSocio" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>EditarSocio</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtUsuario" runat="server" />
        <asp:TextBox ID="txtClave" runat="server" />
        <asp:FileUpload ID="fileUpload" runat="server" />
        <asp:TextBox ID="txtUpLine" runat="server" />
        <asp:DropDownList ID="cboTipoCliente" runat="server" />
        <asp:DropDownList ID="cboTipoEstablecimiento" runat="server" />
        <asp:TextBox ID="txtApodo" runat="server" />
        <asp:TextBox ID="txtPatrocinador" runat="server" />
        <asp:TextBox ID="txtNombres" runat="server" />
        <asp:TextBox ID="txtApPat" runat="server" />
        <asp:TextBox ID="txtApMat" runat="server" />
        <select id="cboTipoDoc" runat="server"><option value="0">SELECCIONE</option><option value="1">DNI</option><option value="2">CARNET DE EXTRANJERIA</option></select>
        <asp:TextBox ID="txtNroDoc" runat="server" />
        <input type="text" id="txtFecNac" runat="server" />
        <select id="cboSexo" runat="server"><option value="0">SELECCIONE</option><option value="1">MASCULINO</option><option value="2">FEMENINO</option></select>
        <asp:TextBox ID="txtCorreo" runat="server" />
        <asp:TextBox ID="txtTelefono" runat="server" />
        <asp:TextBox ID="txtCelular" runat="server" />
        <asp:DropDownList ID="cboPais" runat="server" />
        <asp:DropDownList ID="cboDepartamento" runat="server" />
        <asp:DropDownList ID="cboProvincia" runat="server" />
        <asp:DropDownList ID="cboDistrito" runat="server" />
        <asp:TextBox ID="txtxDireccion" runat="server" />
        <asp:TextBox ID="txtReferencia" runat="server" />
        <asp:TextBox ID="txtRuc" runat="server" />
        <asp:TextBox ID="txtBanco" runat="server" />
        <asp:TextBox ID="txtCtaDeposito" runat="server" />
        <asp:TextBox ID="txtCtaDetraccion" runat="server" />
        <asp:TextBox ID="txtCtaInterbancaria" runat="server" />
        <asp:Button ID="btnRegistrarCliente" runat="server" Text="Registrar" OnClick="RegistrarCliente" />
        <asp:Button ID="Button1" runat="server" Text="Prueba" OnClick="prueba" />
    </form>
</body>
</html>
