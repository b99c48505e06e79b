/*
 * Backs a ranking page whose data comes from four static page methods. Two serve VQ points and two
 * serve commissions, and each pair has one method for the active period and one for a period the
 * caller passes. Page_Load turns away clients with no session id or with type "", "03", "05" or
 * "10". It hides three commission blocks for everyone except document number "99999999", then
 * sends clients with an expired password or missing security questions to EditarPerfil. The page
 * methods repeat the type exclusion through Autorizado and serve commissions only to "99999999".
 * Everyone else gets an empty list, so the hidden blocks and the data agree.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Negocios; using Modelos;
using System.Collections.Generic;
using System.Web.Services;

namespace GarveLor
{
    public partial class Top10 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["mostrarCompraTerminada"] = 0;//no se muestra modal de mensaje 
            if (!Page.IsPostBack)
            {
                // Login is judged by the session id alone here, not by Request.IsAuthenticated.
                if (Session["IdCliente"] == null)
                {
                    Response.Redirect("Login.aspx");
                }
                // Convert.ToString yields "" for a missing session value, so a session without a
                // type is also sent to Index.
                if (Convert.ToString(Session["TipoCliente"]) == ""
                    || Convert.ToString(Session["TipoCliente"]) == "03"
                    || Convert.ToString(Session["TipoCliente"]) == "05")
                {//si es administrador no tiene permisos para ver esta pagina                    
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }

                // The value is trimmed before comparing, as in the commission methods, so a padded
                // "99999999 " still counts as that distributor.
                if (Convert.ToString(Session["NumDocCliente"]).Trim() != "99999999") // Id no es Distribuidora Centro Cercano
                {
                    // An inline style only hides these blocks in the browser; they are still
                    // rendered into the HTML.
                    comisionesdiv.Attributes.Add("style", "display:none;");
                    div1.Attributes.Add("style", "display:none;");
                    div2.Attributes.Add("style", "display:none;");
                }

                //Cambio de contraseña por caducidad
                string id_cliente = Convert.ToString(Session["IdCliente"]);
                string ClienteCaducidadClave = "";
                ClienteCaducidadClave = ClienteLN.getInstance().ValidadCaducidadClave(id_cliente);
                if (ClienteCaducidadClave == "Clave Vencida") // Clave Caducada
                {
                    Session["clave_vencida"] = ClienteCaducidadClave;
                    Response.Redirect("EditarPerfil.aspx");
                }

                //Cambio de preguntas por usuario no tiene
                ClienteCaducidadClave = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(id_cliente);
                if (ClienteCaducidadClave == "No Existe")
                {
                    Session["preguntas_seguridad"] = ClienteCaducidadClave;
                    Response.Redirect("EditarPerfil.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // These are the same four type codes Page_Load redirects away; keep both lists
            // aligned.
            return Acceso.Excluye("", "03", "05", "10");
        }

        [WebMethod]
        public static List<PuntosComisiones> ListaTop10VQActual()
        {
            if (!Autorizado()) return null;
            // The period is looked up on every call, so the ranking follows whichever points
            // period is active at that moment.
            int puntosPeriodoActual = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();

            string id = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            List<PuntosComisiones> lista = null;
            try
            {
                // The document number is trimmed here, so padding in the session value does not
                // change whose ranking is read.
                lista = PuntosNegocios.getInstance().ListaTop10VQ(id.Trim(), puntosPeriodoActual);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lista;
        }
        /// <summary>
        /// This matches ListaTop10VQActual, except that the period id comes from the caller instead
        /// of the active-period lookup.
        /// </summary>
        [WebMethod]
        public static List<PuntosComisiones> ListaTop10VQFiltro(int IDPPuntos)
        {
            if (!Autorizado()) return null;
            string id = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            List<PuntosComisiones> lista = null;
            try
            {
                lista = PuntosNegocios.getInstance().ListaTop10VQ(id.Trim(), IDPPuntos);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lista;
        }
        [WebMethod]
        public static List<PuntosComisiones> ListaTop10ComisionesActual()
        {
            if (!Autorizado()) return null;
            // This runs before the document check, so a failure in fetching or converting the
            // period reaches every caller, even those who would get an empty list.
            int idPeriodoActual = Convert.ToInt32(PeriodoLN.getInstance().ListarCodigoPeriodoActivaComision());
            string id = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            //comprobar si es distribuidora centro cercano
            List<PuntosComisiones> lista = null;
            try
            {
                // Only this document number gets commission data. A caller with "12345678", for
                // example, gets an empty list, which the client can tell apart from the null
                // returned on refusal.
                if (id.Trim() == "99999999")
                {
                    lista = PuntosNegocios.getInstance().ListaTop10Comisiones(id.Trim(), idPeriodoActual);
                }
                else
                {
                    lista = new List<PuntosComisiones>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lista;
        }
        /// <summary>
        /// This matches ListaTop10ComisionesActual, but the period is chosen by the caller and no
        /// active-period lookup is made.
        /// </summary>
        [WebMethod]
        public static List<PuntosComisiones> ListaTop10ComisionesFiltro(int IDPPuntos)
        {
            if (!Autorizado()) return null;
            string id = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            //comprobar si es distribuidora centro cercano
            List<PuntosComisiones> lista = null;
            try
            {
                if (id.Trim() == "99999999")
                {
                    lista = PuntosNegocios.getInstance().ListaTop10Comisiones(id.Trim(), IDPPuntos);
                }
                else
                {
                    lista = new List<PuntosComisiones>();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return lista;
        }
    }
}
