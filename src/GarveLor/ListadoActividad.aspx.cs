/*
 * Serves the activity listing page and the page methods its script calls for activity headers and
 * rows. Page_Load guards only the first GET, redirecting unauthenticated users and client types
 * 03, 05 and 10. The static methods re-check access through Autorizado, and all data comes from
 * the PuntosNegocios singleton.
 */
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace GarveLor
{
    public partial class ListadoActividad : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, because it sits outside the IsPostBack
            // check.
            Session["mostrarCompraTerminada"] = 0;


            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }else if (Convert.ToString(Session["TipoCliente"]) == "03" | Convert.ToString(Session["TipoCliente"]) == "05")
                {
                    Response.Redirect("Index.aspx");
                }
                else if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("InicioAdmin.aspx");
                }
            }

        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Excluye("03", "05", "10");
        }

        [System.Web.Services.WebMethod]
        public static List<String> getHeadersActivity()
        {
            List<string> ret = PuntosNegocios.getInstance().getHeadersActivity();
            // Prepends the row-number column, so ["A","B"] becomes ["Linea","A","B"].
            ret.Insert(0, "Linea");
            return ret;
        }


        [System.Web.Services.WebMethod]
        public static List<Object> getDataActivityByIdSocio()
        {
            if (!Autorizado()) return null;

            // Reads the client id from the session rather than taking it from the caller.
            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            return PuntosNegocios.getInstance().getDataActivityByIdSocio(idCliente);
        }


        [System.Web.Services.WebMethod]
        public static List<Object> getDataActivityByIdSocioRed(String idClienteS)
        {
            // Both the type check and the network check on the requested id must pass, or the
            // caller gets null.
            if (!Autorizado() || !Acceso.EnLaRed(idClienteS)) return null;
            return PuntosNegocios.getInstance().getDataActivityByIdSocioRed(idClienteS);
        }
    }
}
