/*
 * Serves an admin page, and the page methods its client script calls, for listing CDR entries and
 * changing the percentage stored for each of their lines. Only a session with client type "10" and
 * one of three listed document numbers is meant to reach it. Page_Load redirects other visitors on
 * first load, and the page methods that call Autorizado run the same test themselves. The static
 * methods pass data from the browser to the CdrLN, StockLN and ProductoLN singletons and send the
 * results back.
 */
using static Modelos.Cliente;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.Services;

namespace GarveLor
{
    public class PorcentajeLinea : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first GET; postbacks from this page skip them.
            if (!IsPostBack)
            {
                // Response.Redirect with one argument ends the response, so each later check runs
                // only when every earlier one passed: authentication, then client type, then
                // document number.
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


        [WebMethod]
        public static bool InicioPorcentajeLineaCDR()
        {
            try
            {
                var CDRstock = StockLN.getInstance().ListarCDR();
                var List_Linea = ProductoLN.getInstance().ListadoLinea_Comision_CDR();
            }

            catch (Exception ex)
            {
                
                throw ex;
            }

            // Returns true once both lists load; a failure in either reaches the caller as an
            // exception, not as false.
            return true;
        }


        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Uses the same type code and document numbers that Page_Load tests, so a change to
            // access must be made in both places.
            return Acceso.Admite("10", "40000001", "700000002", "00000003");
        }

        [WebMethod]
        public static List<Modelos.Cliente.CDR> ListaCDRPorcentaje()
        {           
            // Returns null on refusal, so client script can tell a refusal from an empty list.
            if (!Autorizado()) return null;
            var lista = CdrLN.getInstance().ListaCDRPorcentaje();
            return lista;
       }

        [WebMethod]
        public static List<Modelos.Cliente.CDR> ListaPorcentajeLineaXCDR(string DNICDR)
        {
            if (!Autorizado()) return null;
            // DNICDR goes to the business layer exactly as received, without trimming.
            var lista = CdrLN.getInstance().ListaPorcentajeLineaXCDR(DNICDR);
            return lista;
        }

        /*ACTUALIZAR PorcentajeLinea */

        [WebMethod]
        public static bool ActualizarPorcentajeLineaCDR(int idPorcentaje, double porcentaje)
        {
            if (!Autorizado()) return false;
            try
            {
                // Only the id and the percentage are set. For example, (12, 7.5) builds a CDR with
                // IdLineaCDR 12 and Porcentaje 7.5 and nothing else.
                Modelos.Cliente.CDR porcentajeLinea = new Modelos.Cliente.CDR
                {
                    IdLineaCDR = idPorcentaje,
                    Porcentaje = porcentaje
                };
                bool actualizar = CdrLN.getInstance().ActualizarPorcentajeLineaCDR(porcentajeLinea);
                return actualizar;
            }
            catch (Exception e)
            {

                throw e;
            }      
            
        }

        [WebMethod]
        public static string ObtenerFecha()
        {
            string fecha = "";
            try
            {
                 // Uses the server's local time, formatted in the current culture's default date
                 // and time pattern.
                 fecha = DateTime.Now.ToString();
            }
            catch (Exception e)
            {
                fecha = "";
                throw e;
            }

            return fecha;
            
            
        }

    }
}
