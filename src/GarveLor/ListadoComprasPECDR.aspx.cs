/*
 * Lists orders for a CDR client. Page_Load admits only TipoCliente "07" and sends clients whose
 * terms check returns "NO EXISTE" to Principal.aspx. The page method reads the document number
 * from the session and returns CdrLN's orders for it.
 */
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class ListadoComprasPECDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");

                if (Convert.ToString(Session["TipoCliente"]) != "07")
                    Response.Redirect("Index.aspx");

                string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
                string response = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(cliente);

                if (response == "NO EXISTE")
                    Response.Redirect("Principal.aspx");
            }
        }

        [System.Web.Services.WebMethod]
        public static List<DatosPagoEfectivoCDR> ListaPedidosPE()
        {
            // A missing session value becomes "", which is then passed on as the document number.
            string numDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            List<DatosPagoEfectivoCDR> ListaCompras = CdrLN.getInstance().ListaPedidosPE(numDocCliente);

            // The identity query with ToList copies the items into a new list; a null result from
            // CdrLN throws here.
            var query = from item in ListaCompras
                        select item;

            return query.ToList();
        }
    }
}
