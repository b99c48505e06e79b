using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class Login : System.Web.UI.Page
    {
        protected TextBox txtUsuario;
        protected TextBox txtClave;
        protected Button btnIngresar;
        protected Label lblMensaje;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void btnIngresar_Click(object sender, EventArgs e)
        {
            Cliente cliente = ClienteLN.getInstance().IniciarSesion(txtUsuario.Text, txtClave.Text);
            if (cliente == null)
            {
                lblMensaje.Text = "Usuario o contraseña incorrectos";
                return;
            }

            FormsAuthentication.SetAuthCookie(cliente.usuario, false);
            Session["IdCliente"] = cliente.idCliente;
            Session["NumDocCliente"] = cliente.numeroDoc;
            Session["TipoCliente"] = cliente.tipoCliente;
            Session["PacketeSocio"] = cliente.Packete;
            Session["PreRegistro"] = cliente.PreRegistro;
            Session["Pais"] = cliente.paisTienda;
            Session["Correo"] = cliente.correo;
            Session["Nombres"] = cliente.nombre;
            Session["Apellidos_Full"] = (cliente.apellidoPat + " " + cliente.apellidoMat).Trim();
            Session["Nombre_Completo"] = (cliente.nombre + " " + cliente.apellidoPat + " " + cliente.apellidoMat).Trim();
            Session["NombrePS"] = cliente.apodo;
            Session["RUCSocio"] = cliente.ruc;
            Session["Foto"] = cliente.imagen;
            Session["ObjCliente"] = cliente;

            Session["CarritoProducto"] = new List<ProductoCarrito>();
            Session["CarritoProductoPaquete2"] = new List<ProductoCarrito>();
            Session["DataDelivery"] = new DataDelivery();
            Session["PrecioDelivery"] = 0.00d;
            Session["SubTotalCorazones"] = 0d;
            Session["SubTotal"] = 0.00d;
            Session["SubTotalPuntos"] = 0.00d;
            Session["SubTotalPuntosPromocion"] = 0.00d;
            Session["MontoAPagar"] = 0.00d;
            Session["EvalDelivery"] = 0;
            Session["NumRUCOP"] = "";
            Session["CBOPreRegistro"] = "";
            Session["NombreDelivery"] = "";
            Session["DNIDelivery"] = "";
            Session["CelularDelivery"] = "";
            Session["DireccionDelivery"] = "";
            Session["TransporteDelivery"] = "";
            Session["DirecTransporteDelivery"] = "";
            Session["ProvinciaDelivery"] = "";
            Session["DirecProvinciaDelivery"] = "";
            Session["sTipoCompraSelect"] = "";
            Session["sTipoEntregaSelect"] = "0";
            Session["sMedioPagoSelect"] = "0";
            Session["comboDepartSelect"] = "0";
            Session["comboProvinciaSelect"] = "0";
            Session["comboDistritoSelect"] = "0";
            Session["comboTiendaSelect"] = "";
            Session["comboTiendaSelectName"] = "";
            Session["PromoAplicada"] = 0;
            Session["VamosCompra"] = 0;
            Session["EliminarPromo"] = 0;
            Session["TiendaRetorna"] = 0;
            Session["ActualizaPag"] = 0;
            foreach (string codigo in new[] { "codProducto", "codProducto2", "codProducto3", "codProducto4", "codProdBasico", "codProdProfe",
                "codProdEmpre", "codProdMillo", "codProdBasico2", "codProdProfe2", "codProdEmpre2", "codProdMillo2" })
            {
                Session[codigo] = "";
            }
            Session["TipoPago"] = "";
            Session["tipoCompPromo"] = "";
            Session["TipoAfiliacion"] = "";
            Session["cantRegalo"] = 0;
            Session["cboActivar"] = "0";
            Session["cboComprobante"] = "0";
            Session["cboTitular"] = "0";
            Session["cboPremio"] = "";
            Session["RecargaPagina"] = 0;
            Session["descuentoCI"] = 0;
            Session["montoMomentaneo"] = 0d;
            Session["tokenVISA"] = "";
            Session["SessiontokenVISA"] = "";
            Session["IdPagoCliente"] = "00000000";
            Session["Transaction_Date"] = "";
            Session["Merchant"] = "";
            Session["Id_Unico"] = "";
            Session["CardS"] = "";
            Session["Aauthorization_Code"] = "";
            Session["EliminaProductoTienda"] = 0;
            Session["EliminaProductoxCDR"] = 0;
            Session["mostrarCompraTerminada"] = 0;
            Session["ValidarRUC"] = 0;

            Response.Redirect("Principal.aspx");
        }
    }
}
