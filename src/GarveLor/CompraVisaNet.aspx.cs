/*
 * Shows the outcome of a card purchase from values left in session. When Session["Transaction_ID"]
 * is set, the stored purchase for Session["IdPagoCliente"] fills the labels and the product list.
 * Otherwise the labels come from session fields, the products are only the names from the session
 * cart, and the dispatch, phone and address error blocks are hidden. Page_Load first redirects
 * users who have no client id or type, or whose type is "10".
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class CompraVisaNet : System.Web.UI.Page
    {
        protected HtmlGenericControl errorDespacho;
        protected Label txtDespacho;
        protected HtmlGenericControl errorTelefono;
        protected Label txtTelefono;
        protected HtmlGenericControl errorDireccion;
        protected Label txtDireccion;
        protected Label txtPedido;
        protected Label txtTarjeta;
        protected Label txtFechaHora;
        protected Label txtImporte;
        protected Label txtNombres;
        protected Label txtCodigoAccion;
        /// <summary>
        /// ListarPedidoVisaNet fills both fields; nameProductos holds a title saying whether the
        /// listed products were bought or not.
        /// </summary>
        public List<DatosPedidosVisaNet.ListProductos> productos = new List<DatosPedidosVisaNet.ListProductos>();
        public string nameProductos = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Response.Redirect ends the response, so the later checks and the load only run when
            // the earlier checks pass.
            if (Session["IdCliente"] == null)
            {
                Response.Redirect("Login.aspx");

            }

            if (Convert.ToString(Session["TipoCliente"]) == "")
            {
                Response.Redirect("Login.aspx");
            }

            string tipoCliente = Convert.ToString(Session["TipoCliente"]);
            if (tipoCliente == "10")
            {
                Response.Redirect("Principal.aspx");
            }

            ListarPedidoVisaNet();

        }

        private void ListarPedidoVisaNet()
        {
            List<ProductoCarrito> _CarritoProducto = new List<ProductoCarrito>();
            // A missing Transaction_ID converts to an empty string and takes the not-bought
            // branch.
            if (Convert.ToString(Session["Transaction_ID"]) != "")
            {
                string idPago = Convert.ToString(Session["IdPagoCliente"]);
                nameProductos = "Productos Comprados:";
                List<DatosPedidosVisaNet> _datosPedidosVisaNet;
                // Only the first row is shown, and an empty result throws
                // ArgumentOutOfRangeException.
                _datosPedidosVisaNet = CompraNegocios.getInstance().ListarComprasxIdPago(idPago);

                txtDespacho.Text = _datosPedidosVisaNet[0].Despacho;
                txtTelefono.Text = _datosPedidosVisaNet[0].Telefono;
                txtDireccion.Text = _datosPedidosVisaNet[0].Direccion;
                txtPedido.Text = _datosPedidosVisaNet[0].IdPedido;
                txtTarjeta.Text = _datosPedidosVisaNet[0].NumTarjeta;
                // Splits the stamp into two-character groups: characters 0-1, 2-3 and 4-5 are
                // joined by slashes, then 6-7, 8-9 and 10-11 by colons. The stamp needs at least
                // 12 characters, or Substring throws.
                txtFechaHora.Text = _datosPedidosVisaNet[0].FechaHora.Substring(0, 2) + "/" + _datosPedidosVisaNet[0].FechaHora.Substring(2, 2) + "/" + _datosPedidosVisaNet[0].FechaHora.Substring(4, 2) + " " + _datosPedidosVisaNet[0].FechaHora.Substring(6, 2) + ":" + _datosPedidosVisaNet[0].FechaHora.Substring(8, 2) + ":" + _datosPedidosVisaNet[0].FechaHora.Substring(10, 2);
                txtImporte.Text = _datosPedidosVisaNet[0].Importe;
                txtNombres.Text = _datosPedidosVisaNet[0].TarjetaHabiente;
                txtCodigoAccion.Text = _datosPedidosVisaNet[0].CodigoAccion;
                productos = _datosPedidosVisaNet[0].Productos;
            }
            else
            {
                string fechaPedido = Convert.ToString(Session["Transaction_Date"]);

                nameProductos = "Productos No Comprados:";
                var listaProductos = new List<DatosPedidosVisaNet.ListProductos>();
                // Needs the cart list in session; a null entry makes the loop throw
                // NullReferenceException.
                _CarritoProducto = (List<ProductoCarrito>)Session["CarritoProducto"];
                foreach (var item in _CarritoProducto)
                {
                    // Only the description is copied from each cart item, and the other product
                    // fields keep their defaults.
                    var data = new DatosPedidosVisaNet.ListProductos();
                    data.Descripcion = item.NombreProducto;
                    listaProductos.Add(data);
                }

                // This branch leaves the dispatch, phone and address labels empty, and their
                // blocks are hidden.
                errorDespacho.Attributes.Add("style", "display:none;");
                errorTelefono.Attributes.Add("style", "display:none;");
                errorDireccion.Attributes.Add("style", "display:none;");

                txtPedido.Text = Convert.ToString(Session["STATUSS"]);
                txtTarjeta.Text = Convert.ToString(Session["CardS"]);
                // Uses the same two-character layout as the paid branch, but reads
                // Session["Transaction_Date"].
                txtFechaHora.Text = fechaPedido.Substring(0, 2) + "/" + fechaPedido.Substring(2, 2) + "/" + fechaPedido.Substring(4, 2) + " " + fechaPedido.Substring(6, 2) + ":" + fechaPedido.Substring(8, 2) + ":" + fechaPedido.Substring(10, 2);
                txtImporte.Text = Convert.ToString(Session["AMOUNT"]);
                txtNombres.Text = Convert.ToString(Session["Nombres"]);
                txtCodigoAccion.Text = Convert.ToString(Session["ACTION_DESCRIPTION"]);
                productos = listaProductos;
            }
        }
    }
}
