<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.SociosRed1" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SociosRed1</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <asp:Button ID="btnFiltrar" runat="server" Text="Filtrar" />
        <asp:Button ID="btnGeneral" runat="server" Text="General" />
        <asp:TextBox ID="txtUsuario" runat="server" />
        <asp:TextBox ID="txtClave" runat="server" />
        <asp:DropDownList ID="cboPaquete" runat="server" />
        <asp:FileUpload ID="fileUpload" runat="server" />
        <asp:TextBox ID="txtUpLine" runat="server" />
        <asp:DropDownList ID="cboTipoCliente" runat="server" />
        <asp:DropDownList ID="cboTipoEstablecimiento" runat="server" />
        <asp:TextBox ID="txtApodo" runat="server" />
        <asp:TextBox ID="txtPeruShop" runat="server" />
        <asp:TextBox ID="txtNombres" runat="server" />
        <asp:TextBox ID="txtApPat" runat="server" />
        <asp:TextBox ID="txtApMat" runat="server" />
        <asp:TextBox ID="txtPatrocinador" runat="server" />
        <select id="cboTipoDoc" runat="server"></select>
        <asp:TextBox ID="txtNroDoc" runat="server" />
        <input type="text" id="txtFecNac" runat="server" />
        <select id="cboSexo" runat="server"></select>
        <asp:TextBox ID="txtCorreo" runat="server" />
        <asp:TextBox ID="txtTelefono" runat="server" />
        <asp:TextBox ID="txtCelular" runat="server" />
        <asp:DropDownList ID="cboPais" runat="server" />
        <asp:DropDownList ID="cboDepartamento" runat="server" />
        <asp:DropDownList ID="cboProvincia" runat="server" />
        <asp:DropDownList ID="cboDistrito" runat="server" />
        <asp:DropDownList ID="cboPaisTienda" runat="server" />
        <asp:TextBox ID="txtxDireccion" runat="server" />
        <asp:TextBox ID="txtReferencia" runat="server" />
        <asp:TextBox ID="txtUbigeo" runat="server" />
        <asp:TextBox ID="txtRuc" runat="server" />
        <asp:TextBox ID="txtBanco" runat="server" />
        <asp:TextBox ID="txtCtaDeposito" runat="server" />
        <asp:TextBox ID="txtCtaDetraccion" runat="server" />
        <asp:TextBox ID="txtCtaInterbancaria" runat="server" />
    </form>
</body>
</html>
