/*
 * Signs a user in. IniciarSesion checks the user name and password, and on success the page sets a
 * non-persistent forms cookie, copies the customer's fields into Session, resets the carts and
 * sends the user to Principal.aspx. Acceso.Conectado later needs both the cookie and
 * Session["IdCliente"], so these two steps must happen together. On failure only the message label
 * changes, and Session is left as it was.
 */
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
            // A null result is the failure case; the typed user name and password are passed as
            // typed, without trimming.
            Cliente cliente = ClienteLN.getInstance().IniciarSesion(txtUsuario.Text, txtClave.Text);
            if (cliente == null)
            {
                lblMensaje.Text = "Usuario o contraseña incorrectos";
                return;
            }

            // false keeps the cookie for the browser session only, and the cookie is named after
            // the customer's usuario rather than its id.
            FormsAuthentication.SetAuthCookie(cliente.usuario, false);
            Session["IdCliente"] = cliente.idCliente;
            Session["NumDocCliente"] = cliente.numeroDoc;
            Session["TipoCliente"] = cliente.tipoCliente;
            Session["PacketeSocio"] = cliente.Packete;
            Session["PreRegistro"] = cliente.PreRegistro;
            Session["Pais"] = cliente.paisTienda;
            Session["Correo"] = cliente.correo;
            Session["Nombres"] = cliente.nombre;
            // Trim drops the space left when apellidoMat is empty: "Rojas" + " " + "" gives "Rojas
            // " and then "Rojas".
            Session["Apellidos_Full"] = (cliente.apellidoPat + " " + cliente.apellidoMat).Trim();
            Session["Nombre_Completo"] = (cliente.nombre + " " + cliente.apellidoPat + " " + cliente.apellidoMat).Trim();
            Session["NombrePS"] = cliente.apodo;
            Session["RUCSocio"] = cliente.ruc;
            Session["Foto"] = cliente.imagen;
            Session["ObjCliente"] = cliente;

            // The cart's start values are the ones a finished purchase resets it to.
            Session["CarritoProducto"] = new List<ProductoCarrito>();
            Session["CarritoProductoPaquete2"] = new List<ProductoCarrito>();
            MelroNia.DetalleDeCompra.LimpiarSession();
            Session["comboTiendaSelectName"] = "";
            Session["mostrarCompraTerminada"] = 0;

            Response.Redirect("Principal.aspx");
        }
    }
}
