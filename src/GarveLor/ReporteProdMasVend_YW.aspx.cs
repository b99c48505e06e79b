/*
 * Reports the best-selling products of the signed-in client of type "07" for a chosen period.
 * Page_Load redirects unauthenticated visitors, other types, and clients whose CDR terms check
 * returns "NO EXISTE". The page method reads the document number from the session and passes it
 * with the period to CdrLN.
 */
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.Services;

namespace GarveLor
{
    public partial class ReporteProdMasVend_YW : System.Web.UI.Page
    {       
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (!System.Web.HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
                if (Convert.ToString(Session["TipoCliente"]) != "07") Response.Redirect("Index.aspx");

                string idClienteLogueado = System.Convert.ToString(System.Web.HttpContext.Current.Session["IdCliente"]);
                // The comparison is exact and case-sensitive, so only "NO EXISTE" redirects.
                string validacion = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(idClienteLogueado);
                if (validacion == "NO EXISTE")
                {
                    Response.Redirect("Principal.aspx");
                }
            }            
        }

        [System.Web.Services.WebMethod]        
        public static List<ProdMasVendidos_YW> ListaProdMasVendidos_YW(int IDP)
        {           
           // Reads the document number untrimmed; it is "" if missing.
           string dni = System.Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);

           var list = CdrLN.getInstance().ListaProdMasVendidos_YW(dni, IDP);
            // The identity Select followed by ToList copies the items into a new list.
            var res = list.Select
             (
                  item => item
             );


            return res.ToList();

        }
               
    }
}
