/*
 * Lists Tupay orders for a YW account. Page_Load admits a first request only when it is
 * authenticated, session TipoCliente is "07", and ValidarAprobacionTerminosCDR does not answer "NO
 * EXISTE" for the session IdCliente. The page method keys the list by the session NumDocCliente,
 * so it returns that account's orders.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace GarveLor
{
    public partial class ListadoComprasTupay_YW : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }

                // Unlike the admin pages, this page admits only TipoCliente "07".
                if (Convert.ToString(Session["TipoCliente"]) != "07")
                {
                    Response.Redirect("Index.aspx");
                }

                string Idcliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

                // Any answer other than "NO EXISTE" lets the page load.
                string strValidarCDR = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(Idcliente);

                if (strValidarCDR == "NO EXISTE")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente.CDR.DatosTupayCDR> ListaPedidosTupayYW()
        {
            var NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            List<Modelos.Cliente.CDR.DatosTupayCDR> ret = CdrLN.getInstance().ListaPedidosTupay_YW(NumDocCliente);
            // The query selects each item unchanged; ToList copies the elements into a new list.
            var query = from item in ret
                        select item;
            return query.ToList<Modelos.Cliente.CDR.DatosTupayCDR>();
        }
    }
}
