/*
 * Returns historic top-sales, sponsorship, TopEmperador, inactive and summary data for a period
 * id. Every page method reads the client id from the session rather than from the request, so
 * callers only get data for the signed-in account. Each method returns null when Acceso.Conectado
 * fails and otherwise passes the ClienteLN result through unchanged.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class HistoricoDeTopYVentasPorNivel : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>The page methods read the session partner's own network: they ask that one is signed in.</summary>
        private static bool Autorizado()
        {
            return Acceso.Conectado();
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.TopVentas> Lista_TopVentasHistorico(int idp)
        {
            if (!Autorizado()) return null;

            // IdCliente comes from the session; idp is the only value the caller controls.
            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<Modelos.TopVentas> parcial = ClienteLN.getInstance().Lista_TopVentas(idCliente, idp);

            return parcial;
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.TopPatrocinio> Lista_TopPatrocinioHistorico(int idp)
        {
            if (!Autorizado()) return null;

            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<Modelos.TopPatrocinio> parcial = ClienteLN.getInstance().Lista_TopPatrocinio(idCliente, idp);

            return parcial;
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.TopEmperador> Lista_TopEmperadorHistorico(int idp)
        {
            if (!Autorizado()) return null;

            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // Same pattern as the methods above: session client id, caller's period id, no error
            // handling, so exceptions reach the caller.
            List<Modelos.TopEmperador> parcial = ClienteLN.getInstance().Lista_TopEmperador(idCliente, idp);

            return parcial;
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.TopInactivos> Lista_TopInactivosHistorico(int idp)
        {
            if (!Autorizado()) return null;

            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<Modelos.TopInactivos> parcial = ClienteLN.getInstance().Lista_TopInactivos(idCliente, idp);

            return parcial;
        }

        [System.Web.Services.WebMethod]
        public static Modelos.DataExtraResumen Lista_Datos_ExtrasHistorico(int idp)
        {
            if (!Autorizado()) return null;

            var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // Returns a single summary object rather than a list, still keyed by the session
            // client and idp.
            Modelos.DataExtraResumen parcial = ClienteLN.getInstance().Datos_Extra_Resumen(idCliente, idp);

            return parcial;
        }
    }
}
