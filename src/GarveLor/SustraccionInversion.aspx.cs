/*
 * Backs a page that lists, adds and edits SustraccionInversion records, each holding a CDR
 * document number, an amount and an observation. On the first request, Page_Load turns the user
 * away unless they are authenticated, have client type "10" and have one of three document
 * numbers. The static page methods skip the page lifecycle, so they run the same check themselves
 * through Autorizado. Reads go straight to CdrLN. A new record is stored through CdrLN and then
 * logged with ClienteLN under the session's document number; an update is not logged. A refused
 * call returns null or false instead of throwing.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class SustraccionInversion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!Context.Request.IsAuthenticated)
                {
                    // Response.Redirect with one argument ends the response, so each later check
                    // runs only for requests that passed the earlier ones.
                    Response.Redirect("Login.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                if(Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                // The session value is compared without trimming, so padding in the stored
                // document number also sends the user to Principal.
                if(Convert.ToString(Session["NumDocCliente"]) != "10000001" && 
                   Convert.ToString(Session["NumDocCliente"]) != "100000002" && 
                   Convert.ToString(Session["NumDocCliente"]) != "10000003")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // These literals must stay in step with Page_Load; if one list changes without the
            // other, the page and its methods disagree on who may enter.
            return Acceso.Admite("10", "10000001", "100000002", "10000003");
        }

        [WebMethod]
        public static List<Modelos.Cliente.CDR.SustraccionInversion> ListaSustraccionInversion()
        {
            // A null return, not an empty list, tells the client the call was refused.
            if (!Autorizado()) return null;
            List<Modelos.Cliente.CDR.SustraccionInversion> lista =
                CdrLN.getInstance().ListaSustraccionInversion();
            return lista;
        }

        [WebMethod]
        public static bool RegistroSustraccionInversion(string dniCDR,
                                                        double Monto,
                                                        string observacion)
        {
            if (!Autorizado()) return false;
            bool respuesta;
            try
            {
                Modelos.Cliente.CDR.SustraccionInversion objSustraccionInversion = new Modelos.Cliente.CDR.SustraccionInversion()
                {
                    DNI_CDR = dniCDR,
                    Sustraccion = Monto,
                    Observacion = observacion
                };
                CdrLN.getInstance().RegistroSustraccionInversion(objSustraccionInversion);

                //Registro regitro
                string Num_Doc_Cliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // The log time is server time shifted back 2 h 32 min; for example, 14:00 is
                // logged as 11:28.
                ClienteLN.getInstance().RegistroModificaciones(
                    Num_Doc_Cliente.Trim(),
                    DateTime.Now.AddHours(-2).AddMinutes(-32),
                    "Sustraccion Inversion",
                    "CDR: " + dniCDR +
                    " Monto: " + Monto.ToString() +
                    " Observacion: " + observacion.Trim());
                respuesta = true;
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so this false never reaches the caller; false comes
                // back only when Autorizado refuses.
                respuesta = false;
                throw ex;
            }
            return respuesta;
        }

        [WebMethod]
        public static bool ActualizarSustraccionInversion(int idSus,
                                                          double Monto,
                                                          string observacion)
        {
            if (!Autorizado()) return false;
            bool respuesta;
            try
            {
                Modelos.Cliente.CDR.SustraccionInversion objSustraccionInversion = new Modelos.Cliente.CDR.SustraccionInversion()
                {
                    ID_sustraccion = idSus,
                    Sustraccion = Monto,
                    Observacion = observacion
                };
                // The result is whatever CdrLN reports; unlike registration, no modification log
                // entry is written.
                respuesta = CdrLN.getInstance().ActualizarSustraccionInversion(objSustraccionInversion);
            }
            catch (Exception ex)
            {
                respuesta = false;
                throw ex;
            }
            return respuesta;
        }
    }
}
