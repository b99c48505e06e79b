/*
 * Serves a page for managing CDR periods: Page_Load turns away unauthenticated or non-matching
 * sessions on the first GET, and three static page methods list, register and update periods
 * through CdrLN after repeating that check via Autorizado. Registering also seeds a CLC record for
 * each stock CDR entry whose Pais is "01", using the id returned by the insert.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace GarveLor
{
    public partial class PeriodoCDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first GET, and postbacks skip them.
            // Response.Redirect(url) ends the response, so the first failing check decides where
            // the user goes.
            if (!IsPostBack)
            {
                if (!System.Web.HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
                if (Convert.ToString(Session["TipoCliente"]) != "10") Response.Redirect("Index.aspx");
                if (Convert.ToString(Session["TipoCliente"]) == "07") Response.Redirect("Principal.aspx");
                if (
                    Convert.ToString(Session["NumDocCliente"]) != "40000001" &&
                    Convert.ToString(Session["NumDocCliente"]) != "700000002" &&
                    Convert.ToString(Session["NumDocCliente"]) != "00000003"
                    ) Response.Redirect("Principal.aspx");                                     
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "40000001", "700000002", "00000003");
        }

        [System.Web.Services.WebMethod]
        public static List<PERIODOCDR> ListaPeriodoCDR()
        {
            // Unauthorized callers get null rather than an empty list.
            if (!Autorizado()) return null;
            var lista = CdrLN.getInstance().ListaPeriodoCDR();
            var res = lista.Select 
            (
                item => item
            );
            return res.ToList();
        }

        [WebMethod]
        public static bool RegistrarPeriodoCDR(string nom_periodoSend, string fecInicioSend, string fecFinSend)
        {                                   
            if (!Autorizado()) return false;
            PERIODOCDR periodo = new PERIODOCDR
            {
                Descripcion = nom_periodoSend,
                FechaInicio = fecInicioSend,
                FechaFin = fecFinSend
            };
            // The returned int is taken as the new period's id and passed to every seeding call
            // below, so this insert must run before the loop.
            int registro = CdrLN.getInstance().RegistroPeriodoCDR(periodo);
            var lista_cdr = StockLN.getInstance().ListarCDRStock();
            foreach (var item in lista_cdr)
            {
                // Only entries with Pais "01" get a seeded record, and the other entries are
                // skipped.
                if (item.Pais == "01") 
                {
                    bool registro_clc = CdrLN.getInstance().RegistroInicial_CLC_CDR(registro, item.DNICDR);
                }  
            }
            return true;
        }

        [WebMethod]
        public static bool ActualizarPeriodoCDR(string id_periodoSend, string nom_periodoSend, string fecInicioSend, string fecFinSend)
        {
            if (!Autorizado()) return false;
            PERIODOCDR periodo = new PERIODOCDR
            {
                IdPeriodo = Convert.ToInt32(id_periodoSend),
                Descripcion = nom_periodoSend,
                FechaInicio = fecInicioSend,
                FechaFin = fecFinSend
            };
            bool actualizar = CdrLN.getInstance().ActualizarPeriodoCDR(periodo);
            return actualizar;
        }

    }
}
