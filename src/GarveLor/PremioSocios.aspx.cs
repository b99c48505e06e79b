/*
 * Shows prize winners and members to compress for the signed-in member, taken from the document
 * number stored in the session. Page_Load turns away visitors with no client id, with types "",
 * "03" and "05", and with type "10". Each page method repeats that type test through Autorizado
 * before calling PuntosNegocios. Two methods use the active commission period, and the filter
 * method takes a period id from the caller instead.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace GarveLor
{
    public partial class PremioSocios : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Reset on every request, postbacks included, before any access check.
            Session["mostrarCompraTerminada"] = 0;

            if (!this.Page.IsPostBack)
            {
                // Tests for a stored client id, not for request authentication.
                if (Session["IdCliente"] == null)
                {
                    Response.Redirect("Login.aspx");
                }

                // Convert.ToString of a missing session value gives "", so a session without a
                // type goes to Index.
                if (Convert.ToString(Session["TipoCliente"]) == "" |
                    Convert.ToString(Session["TipoCliente"]) == "03" |
                    Convert.ToString(Session["TipoCliente"]) == "05"
                   )
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }                
            }            
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Passes the same four excluded types that Page_Load tests.
            return Acceso.Excluye("", "03", "05", "10");
        }
         

        [WebMethod]

        public static List<PuntosComisiones> ListaGanadoresPremio()
        {
            if (!Autorizado()) return null;
            // The active commission period code must be numeric; otherwise Convert.ToInt32 throws
            // here, outside the try.
            int periodo = Convert.ToInt32(PeriodoLN.getInstance().ListarCodigoPeriodoActivaComision());
            // A missing document number becomes "", so the Trim below cannot fail on null.
            string dni = System.Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);
            var L = new List<PuntosComisiones>();
            try
            {
                L = PuntosNegocios.getInstance().ListaGanadoresPremio(dni.Trim(), periodo);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return L;
        }


        [System.Web.Services.WebMethod]
        public static List<PuntosComisiones> ListaSociosCompresion()
        {
            if (!Autorizado()) return null;
            int periodo = Convert.ToInt32(PeriodoLN.getInstance().ListarCodigoPeriodoActivaComision());
            string dni = System.Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);
            var L = new List<PuntosComisiones>();
            try
            {
                // Same period and document as ListaGanadoresPremio, but a different query.
                L = PuntosNegocios.getInstance().ListaSociosComprimir(dni.Trim(), periodo);
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return L;
        }

        [System.Web.Services.WebMethod]    
        public static List<PuntosComisiones> ListaGanadoresPremioFiltro(int IDPPuntos)
        {          
            if (!Autorizado()) return null;
           string dni = System.Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);
            var L = new List<PuntosComisiones>();
            try
            {
                // Same query as ListaGanadoresPremio, with the caller's IDPPuntos in place of the
                // active period.
                L = PuntosNegocios.getInstance().ListaGanadoresPremio(dni.Trim(), IDPPuntos);
            }
            catch (System.Exception e)
            {
                throw e;
            }
           
            return L;
        }
    }
}
