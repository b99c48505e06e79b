<%@ Page Language="C#" AutoEventWireup="true" Inherits="MelroNia.TiendaSN" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>TiendaSN</title></head>
<body>
    <form id="form1" runat="server">
        <div id="MostrarSoloLogueado" runat="server"></div>
        <asp:Label ID="Label11" runat="server" />
        <select id="STipoCompra" runat="server"></select>
        <div id="MostrarComboTiena" runat="server"></div>
        <asp:Label ID="Label13" runat="server" />
        <select id="ComboTienda" runat="server"></select>
        <div id="Div1" runat="server"></div>
        <asp:Label ID="Label15Antes" runat="server" />
        <select id="SMedioPago" runat="server"></select>
        <div id="Div2" runat="server"></div>
        <asp:Label ID="Label15" runat="server" />
        <button id="btnIngresarDatos" runat="server">btnIngresarDatos</button>
        <asp:Label ID="lblTipoCompra" runat="server" />
        <asp:Label ID="lblTiendaSeleccionada" runat="server" />
        <asp:Label ID="LbPuntosRango" runat="server" />
        <asp:Label ID="LbPuntosCompra" runat="server" />
        <asp:Label ID="LbPrecioTotal" runat="server" />
        <asp:Label ID="LbPrecioPagar" runat="server" />
        <asp:TextBox ID="txtNomProducto" runat="server" />
        <button id="btnBuscarByNombre" runat="server" onserverclick="btnBuscarByNombre_Click">btnBuscarByNombre</button>
        <asp:Label ID="Label1" runat="server" />
        <asp:Label ID="Label2" runat="server" />
        <asp:Label ID="Label6" runat="server" />
        <asp:Label ID="LbCorazones" runat="server" />
        <asp:Label ID="Label3" runat="server" />
        <asp:Label ID="Label4" runat="server" />
        <asp:Label ID="Label5" runat="server" />
        <asp:Label ID="Label10" runat="server" />
        <asp:Label ID="lblPrecioDelivery" runat="server" />
        <asp:Label ID="Label8" runat="server" />
        <select id="cboPreRegistro" runat="server"></select>
        <asp:Label ID="Label22" runat="server" />
        <asp:Label ID="LbPuntosRango2" runat="server" />
        <asp:Label ID="Label7" runat="server" />
        <asp:Label ID="LbCorazones2" runat="server" />
        <asp:Label ID="Label33" runat="server" />
        <asp:Label ID="LbPuntosCompra2" runat="server" />
        <asp:Label ID="Label44" runat="server" />
        <asp:Label ID="LbPrecioTotal2" runat="server" />
        <asp:Label ID="Label55" runat="server" />
        <asp:Label ID="LbPrecioPagar2" runat="server" />
        <asp:Label ID="Label12" runat="server" />
        <asp:Label ID="lblPrecioDelivery2" runat="server" />
        <asp:Label ID="Label9" runat="server" />
        <select id="cboPreRegistro2" runat="server"></select>
        <select id="cboPais" runat="server"></select>
        <select id="cboDepartamento" runat="server"></select>
        <select id="cboProvincia" runat="server"></select>
        <select id="cboDistrito" runat="server"></select>
        <input type="text" id="txtDirec" runat="server" />
        <input type="text" id="txtRef" runat="server" />
        <input type="text" id="txtNombresCompletos" runat="server" />
        <input type="text" id="txtNroDocumento" runat="server" />
        <input type="text" id="txtNroCelular" runat="server" />
        <h2><%= lineaNombre %></h2>
        <% foreach (var p in listaProductos) { %><div class="producto" data-codigo="<%= p.Codigo %>"><%= p.NombreProducto %> S/.<%= p.PrecioUnitario %> <%= p.Puntos %> pts</div>
        <% } %><% foreach (var b in ListaBanners) { %><img src="<%= b.Imagen %>" alt="<%= b.Nombre %>" />
        <% } %><%= desProducto %>
    </form>
</body>
</html>
