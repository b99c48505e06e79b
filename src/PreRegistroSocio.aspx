<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.PreRegistroSocio" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>PreRegistroSocio</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtUl" runat="server" />
        <select id="ComboTipoDocumento" runat="server"></select>
        <asp:TextBox ID="txtNumDocumento" runat="server" />
        <select id="ddlTC" runat="server"></select>
        <select id="CboUpLine" runat="server"></select>
        <asp:TextBox ID="txtPatrocinador" runat="server" />
        <asp:DropDownList ID="cboPaisTienda" runat="server" />
        <asp:DropDownList ID="cboTipoEstablecimiento" runat="server" />
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:TextBox ID="txtApPaterno" runat="server" />
        <asp:TextBox ID="txtApMaterno" runat="server" />
        <select id="ComboSexo" runat="server"></select>
        <input type="text" id="datepicker" runat="server" />
        <asp:TextBox ID="TxtCorreo" runat="server" />
        <asp:TextBox ID="TxtTelefono" runat="server" />
        <asp:TextBox ID="TxtCelular" runat="server" />
        <select id="cboPais" runat="server"></select>
        <select id="cboDepartamento" runat="server"></select>
        <select id="cboProvincia" runat="server"></select>
        <select id="cboDistrito" runat="server"></select>
        <select id="cboPremio" runat="server"></select>
        <asp:TextBox ID="txtDireccion" runat="server" />
        <asp:TextBox ID="TxtReferencia" runat="server" />
        <asp:TextBox ID="txtUbigeo" runat="server" />
        <asp:TextBox ID="txtCodigoPostal" runat="server" />
        <asp:FileUpload ID="archiveDNI" runat="server" />
        <asp:FileUpload ID="archiveAddress" runat="server" />
        <asp:TextBox ID="TxtRUC" runat="server" />
        <asp:TextBox ID="TxtBanco" runat="server" />
        <asp:TextBox ID="TxtNumCuenDeposito" runat="server" />
        <asp:TextBox ID="TxtNumCuenDetracciones" runat="server" />
        <asp:TextBox ID="TxtNumCuenInterbancaria" runat="server" />
    </form>
</body>
</html>
