/*
 * Backs an admin page for QR-paid purchases. Page_Load sends away anyone not authenticated,
 * without session TipoCliente "10", or not one of two document numbers, and each page method
 * repeats that gate through Autorizado. The list and detail methods pass straight through to
 * CompraNegocios and DetalleCompraNegocios, turning any exception into null. EliminarCompraQR
 * returns a ticket's quantities to stock through RecuperarStock, writes an audit entry, and only
 * then deletes the purchase.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionarPedidosQR : System.Web.UI.Page
    {
        protected HtmlButton btnFiltrar;
        protected Label lblTicket;
        protected HtmlSelect cboTipoPago;
        protected HtmlSelect cboComprobante;

        /// <summary>
        /// There is no IsPostBack guard here, so postbacks are checked too.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                Response.Redirect("Login.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) != "10")
            {
                Response.Redirect("Index.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) == "07")
            {
                Response.Redirect("Principal.aspx");
            }

            if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "10000002")
            { Response.Redirect("Principal.aspx"); }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002");
        }

        [WebMethod]
        public static List<Modelos.Compra> ListaComprasQR()
        {
            if (!Autorizado()) return null;
            List<Modelos.Compra> SalidaChi = null;
            try
            {
                SalidaChi = CompraNegocios.getInstance().ListaComprasQR();
            }
            catch (Exception E)
            {
                SalidaChi = null;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static List<Modelos.Compra> ListaComprasQR_Filtrado(string fecha1, string fecha2)
        {
            if (!Autorizado()) return null;
            List<Modelos.Compra> SalidaChi = null;
            try
            {
                // fecha1 and fecha2 are passed on as unparsed strings, in whatever format the
                // business layer expects.
                SalidaChi = CompraNegocios.getInstance().ListaComprasQR_Filtrado(fecha1, fecha2);
            }
            catch (Exception E)
            {
                SalidaChi = null;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static List<Modelos.DetalleCompra> ListaDetalleCompra(string ticket)
        {
            if (!Autorizado()) return null;
            List<Modelos.DetalleCompra> SalidaChi = null;
            try
            {
                SalidaChi = DetalleCompraNegocios.getInstance().ListaDetalleCompraGeneral_Modal(ticket);
            }
            catch (Exception E)
            {
                SalidaChi = null;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static List<Modelos.Compra.DetalleQR> ListaDetalleDatosQR(string ticket)
        {
            if (!Autorizado()) return null;
            List<Modelos.Compra.DetalleQR> SalidaChi = null;
            try
            {
                SalidaChi = DetalleCompraNegocios.getInstance().ListaDetalleDatosQR(ticket);
            }
            catch (Exception E)
            {
                SalidaChi = null;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static bool EliminarCompraQR(string ticketS)
        {
            if (!Autorizado()) return false;
            try
            {
                string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // Stock is restored before the purchase is deleted. If a later step throws, the
                // increments already made stay in place and the exception reaches the caller.
                bool recuperarStock = RecuperarStock(ticketS);

                // The audit time is the server clock moved back 2 hours 32 minutes.
                bool saveAuditoria = ClienteLN.getInstance().RegistroModificaciones(NumDocCliente.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Eliminar Compra QR", "TICKET: " + ticketS);

                // The method's result comes only from EliminarCompraCliente.
                return CompraNegocios.getInstance().EliminarCompraCliente(ticketS);
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// For each product line of the ticket, finds the stock row for the line's dispatch point
        /// and increments that stock. For example, a line with Despacho "A1 ", IdProductoPais 7 and
        /// Cantidad 3 adds 3 to product 7 under the DNICDR of the row whose CDRPS is "A1".
        /// </summary>
        private static bool RecuperarStock(string ticket)
        {
            var ProductoPadreEnviado = CompraNegocios.getInstance().ListarProductosxTicket(ticket);
            var ProductosPadreHijo_CDR = StockLN.getInstance().ListarCDRStock();

            foreach (var item in ProductoPadreEnviado)
            {
                // Both sides are trimmed before comparing, and the first match wins. With no match
                // the result is null, and null is passed to IncrementarStock.
                var ResultadoPadre_MismoCDR_Despacho = ProductosPadreHijo_CDR
                    .Where(c => c.CDRPS.Trim() == item.Despacho.Trim())
                    .Select(c => c.DNICDR.Trim())
                    .FirstOrDefault();

                var result = StockLN.getInstance().IncrementarStock(ResultadoPadre_MismoCDR_Despacho, item.IdProductoPais, item.Cantidad);
            }
            // Returns true once the loop ends without an exception; the IncrementarStock results
            // are not inspected.
            return true;
        }
    }
}
