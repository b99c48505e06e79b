<%@ Page Language="C#" AutoEventWireup="true" Inherits="GarveLor.GestionarProductosEduca" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarProductosEduca</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtCodigo" runat="server" />
        <asp:DropDownList ID="cboLinea" runat="server" />
        <asp:TextBox ID="txtPecioCDR" runat="server" />
        <asp:TextBox ID="txtPeso" runat="server" />
        <asp:TextBox ID="txtPrecioBase" runat="server" />
        <asp:TextBox ID="txtUnidadPresentacion" runat="server" />
        <asp:TextBox ID="txtPuntosProdPeru" runat="server" />
        <asp:DropDownList ID="cboPaquete" runat="server" />
        <asp:TextBox ID="txtBeneficios" runat="server" />
        <asp:TextBox ID="txtPuntosPromocion" runat="server" />
        <asp:TextBox ID="txtCorazones" runat="server" />
        <asp:DropDownList ID="cboLineaCDR" runat="server" />
        <asp:TextBox ID="txtIngredientes" runat="server" />
        <asp:TextBox ID="txtConsumo" runat="server" />
        <asp:FileUpload ID="imgDetalle" runat="server" />
        <asp:TextBox ID="txtDescripcion" runat="server" />
        <asp:TextBox ID="txtNombreProdPeru" runat="server" />
        <asp:TextBox ID="txtIdPeruShopPeru" runat="server" />
        <asp:TextBox ID="txtAumentoPeru" runat="server" />
        <asp:FileUpload ID="imgPeru" runat="server" />
    </form>
</body>
</html>
