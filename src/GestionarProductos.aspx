<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.GestionarProductos" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>GestionarProductos</title></head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtCodigo" runat="server" />
        <asp:DropDownList ID="cboLinea" runat="server" />
        <asp:TextBox ID="txtPecioCDR" runat="server" />
        <asp:TextBox ID="txtPeso" runat="server" />
        <asp:DropDownList ID="cboPresentacion" runat="server" />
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
        <asp:TextBox ID="txtNombreProdPeru" runat="server" />
        <asp:TextBox ID="txtIdPeruShopPeru" runat="server" />
        <asp:TextBox ID="txtAumentoPeru" runat="server" />
        <asp:FileUpload ID="imgPeru" runat="server" />
        <asp:TextBox ID="txtNombreProdColombia" runat="server" />
        <asp:TextBox ID="txtIdPeruShopColombia" runat="server" />
        <asp:TextBox ID="txtAumentoColombia" runat="server" />
        <asp:FileUpload ID="imgColombia" runat="server" />
        <asp:TextBox ID="txtNombreProdPanama" runat="server" />
        <asp:TextBox ID="txtIdPeruShopPanama" runat="server" />
        <asp:TextBox ID="txtAumentoPanama" runat="server" />
        <asp:FileUpload ID="imgPanama" runat="server" />
        <asp:TextBox ID="txtNombreProdBolivia" runat="server" />
        <asp:TextBox ID="txtIdPeruShopBolivia" runat="server" />
        <asp:TextBox ID="txtAumentoBolivia" runat="server" />
        <asp:FileUpload ID="imgBolivia" runat="server" />
        <asp:TextBox ID="txtNombreProdCR" runat="server" />
        <asp:TextBox ID="txtIdPeruShopCR" runat="server" />
        <asp:TextBox ID="txtAumentoCR" runat="server" />
        <asp:FileUpload ID="imgCR" runat="server" />
        <asp:TextBox ID="txtNombreProdArgentina" runat="server" />
        <asp:TextBox ID="txtIdPeruShopArgentina" runat="server" />
        <asp:TextBox ID="txtAumentoArgentina" runat="server" />
        <asp:FileUpload ID="imgArgentina" runat="server" />
        <asp:TextBox ID="txtNombreProdChile" runat="server" />
        <asp:TextBox ID="txtIdPeruShopChile" runat="server" />
        <asp:TextBox ID="txtAumentoChile" runat="server" />
        <asp:FileUpload ID="imgChile" runat="server" />
    </form>
</body>
</html>
