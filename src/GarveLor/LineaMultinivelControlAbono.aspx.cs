/*
 * Shows a client's multilevel line for one period. Page_Load admits TipoCliente "10" with two
 * document numbers, and the single page method repeats that list through Acceso.Admite. It then
 * asks PuntosNegocios for either the upline or the sponsorship line.
 */
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class LineaMultinivelControlAbono : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");

                if (Convert.ToString(Session["TipoCliente"]) != "10")
                    Response.Redirect("Index.aspx");

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                    Response.Redirect("Principal.aspx");

                if (Convert.ToString(Session["NumDocCliente"]) != "10000001"
                     && Convert.ToString(Session["NumDocCliente"]) != "10000002"
                    )
                    Response.Redirect("Principal.aspx");


            }
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.PuntosComisiones> ListaLineaMultinivelPatrocinio(int periodoS, string idClienteS, string variableS)
        {
            // This list must be kept in step with Page_Load; a number added in only one place
            // would be admitted by only the page or only the method.
            if (!Acceso.Admite("10", "10000001", "10000002")) return null;
            List<Modelos.PuntosComisiones> ListaMultinivelPatrocinio = null;
            try
            {
                // Only the exact, case-sensitive value "upline" selects the upline query; any
                // other variableS, null included, selects ListaLineaMultinivelPatrocinio. Both
                // receive the period and client id as passed.
                ListaMultinivelPatrocinio = (variableS == "upline") ? PuntosNegocios.getInstance().ListaLineaMultinivelUpline(periodoS, idClienteS) : PuntosNegocios.getInstance().ListaLineaMultinivelPatrocinio(periodoS, idClienteS);
            }
            catch (Exception ex)
            {
                ListaMultinivelPatrocinio = null;
                throw ex;
            }
            return ListaMultinivelPatrocinio;
        }
    }
}
