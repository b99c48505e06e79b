/*
 * Serves a logistics report to a short list of administrators. The first load admits authenticated
 * users of client type "10" who have one of four document numbers. Static page methods re-check
 * through Autorizado, list the two report variants and record a download. RegistroReporteLogistico
 * stamps the session user onto the record, saves it and logs the download.
 */
using static Modelos.Model_ReporteLogistico;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class ReporteLogistico : System.Web.UI.Page
    {
        protected TextBox txtIDOP;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first request, and postbacks skip them.
            if (!IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }


                string tipoCliente = Convert.ToString(Session["TipoCliente"]);
                // Response.Redirect ends the response, so later checks run only for users who
                // passed the earlier ones.
                if (tipoCliente != "10")
                {
                    Response.Redirect("Index.aspx");
                }

                if (tipoCliente == "07")
                {
                    Response.Redirect("Principal.aspx");
                }

                string numeroCliente = Convert.ToString(Session["NumDocCliente"]);
                if (numeroCliente != "10000001" && numeroCliente != "10000002" && numeroCliente != "10000003" && numeroCliente != "10000004")
                {
                    Response.Redirect("Principal.aspx");
                }
            }

        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002", "10000003", "10000004");
        }

        [WebMethod]
        public static List<Estructura> ListarReporteLogistico_RG()
        {
            if (!Autorizado()) return null;
            List<Estructura> _Lista;
            _Lista = ArchivosLN.getInstance().ListarReporteLogistico_RG();
            var data = from item in _Lista
                       select item;
            return data.ToList();
        }

        [WebMethod]
        public static List<Estructura> ListarReporteLogistico_PD()
        {
            if (!Autorizado()) return null;
            List<Estructura> _Lista;
            _Lista = ArchivosLN.getInstance().ListarReporteLogistico_PD();
            var data = from item in _Lista
                       select item;
            return data.ToList();
        }

        [WebMethod]
        public static bool RegistroReporteLogistico(Modelos.Model_ReporteLogistico.Estructura objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                // The session document number overwrites any Usuario the client sent.
                objDatos.Usuario = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                string numeroDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // Any exception from the save or the log gives false. If only the log fails, the
                // record is already saved but the caller still gets false.
                ArchivosLN.getInstance().RegistroReporteLogistico(objDatos);
                bool registro_modificaciones = ClienteLN.getInstance().RegistroModificaciones(numeroDocCliente.Trim(), DateTime.Now.AddHours(-2), "Descarga Reporte Logistico", objDatos.ID.ToString());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
