<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.DetalleDeCompra" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>DetalleDeCompra</title></head>
<body>
    <form id="form1" runat="server">
        <select id="STipoCompra" runat="server"></select>
        <asp:Label ID="LbCorazones" runat="server" />
        <asp:Label ID="LbPuntosRango" runat="server" />
        <asp:Label ID="LbPuntosCompra" runat="server" />
        <asp:Label ID="LbPrecioTotal" runat="server" />
        <asp:Label ID="LbPrecioPagar" runat="server" />
        <asp:Label ID="lblDelivery" runat="server" />
        <asp:Label ID="lblNetoConDelivery" runat="server" />
        <select id="ComboTienda" runat="server"></select>
        <select id="SMedioPago" runat="server"></select>
        <div id="DatosPreRegistro" runat="server"></div>
        <select id="cboPreRegistro" runat="server"></select>
        <div id="DatosComboComprobante" runat="server"></div>
        <asp:DropDownList ID="cboComprobante" runat="server" />
        <div id="DatosDireccionDelivery" runat="server"></div>
        <select id="lblPais" runat="server"></select>
        <select id="lblDepartamento" runat="server"></select>
        <select id="lblProvincia" runat="server"></select>
        <select id="lblDistrito" runat="server"></select>
        <asp:TextBox ID="lblDireccion" runat="server" />
        <asp:TextBox ID="lblReferencia" runat="server" />
        <asp:TextBox ID="lblFullName" runat="server" />
        <asp:TextBox ID="lblNroDocu" runat="server" />
        <asp:TextBox ID="lblCelular" runat="server" />
        <div id="MostrarBotonValidar" runat="server"></div>
        <asp:DropDownList ID="ddlTitularRUC" runat="server"><asp:ListItem Value="0">Seleccione</asp:ListItem></asp:DropDownList>
        <asp:TextBox ID="TextBoxRUC" runat="server" />
        <div id="btnRegistrarAfiliado" runat="server"></div>
        <div id="CompraNormal" runat="server"></div>
        <div id="CompraPE" runat="server"></div>
        <asp:TextBox ID="txtUl" runat="server" />
        <asp:TextBox ID="TxtCl" runat="server" />
        <div id="btnCargaImagen" runat="server"></div>
        <input type="file" id="imagen" runat="server" />
        <div id="imagenMostrada" runat="server"></div>
        <asp:DropDownList ID="CboUpLine" runat="server" />
        <asp:DropDownList ID="cboTipoCliente" runat="server" />
        <asp:DropDownList ID="cboTipoEstablecimiento" runat="server" />
        <asp:TextBox ID="txtNombre" runat="server" />
        <asp:TextBox ID="txtApPaterno" runat="server" />
        <asp:TextBox ID="txtApMaterno" runat="server" />
        <asp:TextBox ID="txtPatrocinador" runat="server" />
        <input type="text" id="datepicker" runat="server" />
        <asp:HiddenField ID="FechaNaci" runat="server" />
        <asp:HiddenField ID="DivTipCompraAndPuntos" runat="server" />
        <asp:DropDownList ID="ComboSexo" runat="server" />
        <asp:DropDownList ID="ComboTipoDocumento" runat="server" />
        <asp:TextBox ID="txtNumDocumento" runat="server" />
        <asp:TextBox ID="TxtCorreo" runat="server" />
        <asp:TextBox ID="TxtTelefono" runat="server" />
        <asp:TextBox ID="TxtCelular" runat="server" />
        <asp:DropDownList ID="cboPais" runat="server" />
        <asp:TextBox ID="txtDireccion" runat="server" />
        <asp:TextBox ID="TxtReferencia" runat="server" />
        <asp:DropDownList ID="cboDepartamento" runat="server" />
        <asp:DropDownList ID="cboProvincia" runat="server" />
        <asp:DropDownList ID="cboDistrito" runat="server" />
        <asp:DropDownList ID="cboPremio" runat="server" />
        <asp:TextBox ID="TxtRUC" runat="server" />
        <asp:TextBox ID="TxtBanco" runat="server" />
        <asp:TextBox ID="TxtNumCuenDeposito" runat="server" />
        <asp:TextBox ID="TxtNumCuenDetracciones" runat="server" />
        <asp:TextBox ID="TxtNumCuenInterbancaria" runat="server" />
        <asp:Label ID="lbTCompra2" runat="server" />
        <asp:Label ID="lbPuntosRango2" runat="server" />
        <asp:Label ID="lblPuntos2" runat="server" />
        <asp:Label ID="lblPTotal2" runat="server" />
        <asp:Label ID="Label1" runat="server" />
        <asp:Label ID="lblDelivery2" runat="server" />
        <asp:Label ID="lblNetoConDelivery2" runat="server" />
        <asp:Label ID="lblPPagar2" runat="server" />
        <asp:Label ID="lbTienda2" runat="server" />
        <asp:Label ID="lbMPago2" runat="server" />
        <div id="CompraNormal2" runat="server"></div>
        <div id="CompraPE2" runat="server"></div>
        <div id="complet" runat="server"></div>
        <asp:HiddenField ID="PuntosEmprendedor" runat="server" />
        <asp:HiddenField ID="PuntosEmpresarial" runat="server" />
        <asp:HiddenField ID="PuntosProfesional" runat="server" />
        <asp:HiddenField ID="PuntosMillonario" runat="server" />
        <asp:HiddenField ID="CompraDeTodosModos" runat="server" />
        <asp:HiddenField ID="NombreDelivery" runat="server" />
        <asp:HiddenField ID="DNIDelivery" runat="server" />
        <asp:HiddenField ID="CelularDelivery" runat="server" />
        <asp:HiddenField ID="DireccionDelivery" runat="server" />
        <asp:HiddenField ID="TransporteDelivery" runat="server" />
        <asp:HiddenField ID="DirecTransporteDelivery" runat="server" />
        <asp:HiddenField ID="ProvinciaDelivery" runat="server" />
        <asp:HiddenField ID="DirecProvinciaDelivery" runat="server" />
        <asp:HiddenField ID="Nombress" runat="server" />
        <asp:HiddenField ID="ApPaterno" runat="server" />
        <asp:HiddenField ID="ApMaterno" runat="server" />
        <asp:HiddenField ID="TipoDocumento" runat="server" />
        <asp:HiddenField ID="NumDocumento" runat="server" />
        <asp:HiddenField ID="Telefono" runat="server" />
        <asp:HiddenField ID="Direccion" runat="server" />
        <asp:HiddenField ID="Usuario" runat="server" />
        <asp:HiddenField ID="Clave" runat="server" />
        <asp:HiddenField ID="UpLine" runat="server" />
        <asp:HiddenField ID="Patrocinador" runat="server" />
        <asp:HiddenField ID="Correo" runat="server" />
        <asp:HiddenField ID="Celular" runat="server" />
        <asp:HiddenField ID="Referencia" runat="server" />
        <asp:HiddenField ID="RUC" runat="server" />
        <asp:HiddenField ID="Banco" runat="server" />
        <asp:HiddenField ID="NumCuenDeposio" runat="server" />
        <asp:HiddenField ID="NumCuenDetrac" runat="server" />
        <asp:HiddenField ID="NumCuenInterbancaria" runat="server" />
        <asp:HiddenField ID="Provincia" runat="server" />
        <asp:HiddenField ID="Departamento" runat="server" />
        <asp:HiddenField ID="Pais" runat="server" />
        <asp:HiddenField ID="Distrito" runat="server" />
        <asp:HiddenField ID="Sexo" runat="server" />
        <asp:HiddenField ID="TipoCliente" runat="server" />
        <asp:HiddenField ID="TipoEstablecimiento" runat="server" />
        <asp:HiddenField ID="CDRPremio" runat="server" />
        <asp:HiddenField ID="Foto" runat="server" />
        <% foreach (var b in ListaBanners) { %><img src="<%= b.Imagen %>" alt="<%= b.Nombre %>" /><% } %>
    </form>
</body>
</html>
