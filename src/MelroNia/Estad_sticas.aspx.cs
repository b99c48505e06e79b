/*
 * Serves a statistics page and three page methods that return tree-grid rows for the logged-in
 * client's document number. Page_Load guards the page itself. It sends users without a session to
 * Login and certain client types away. It sends users with an expired password or no security
 * answers to EditarPerfil, leaving a flag in Session for that page. The page methods skip
 * Page_Load, so each calls Autorizado first. It then asks ElementosTreeGridLN for the socio,
 * consultor or CCI list, returning null on refusal or on any exception.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Modelos;
using Negocios;

namespace MelroNia
{
    public class Estadisticas : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl Div1;
        protected Label Label1;
        protected DropDownList idTablaDeCalificacion;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["IdCliente"] == null)
            {
                Response.Redirect("Login.aspx");
            }
            // Convert.ToString turns a missing TipoCliente into an empty string, so a session
            // without a type is sent to Index like types 03 and 05. Each Response.Redirect here
            // ends the response, so later checks run only when the earlier ones pass.
            if ((Convert.ToString(Session["TipoCliente"]) == "") | (Convert.ToString(Session["TipoCliente"]) == "03") | (Convert.ToString(Session["TipoCliente"]) == "05"))
            {
                Response.Redirect("Index.aspx");
            }
            if ((Convert.ToString(Session["TipoCliente"]) == "10"))
            {
                Response.Redirect("Principal.aspx");
            }
            Session["mostrarCompraTerminada"] = 0;

            string idSocio = Convert.ToString(Session["IdCliente"]);
            string mensajeValidacion = "";
            // The check relies on the exact string returned by ClienteLN. An expired password
            // redirects before the security-question check is ever made.
            mensajeValidacion = ClienteLN.getInstance().ValidadCaducidadClave(idSocio);
            if (mensajeValidacion == "Clave Vencida")
            {
                Session["clave_vencida"] = mensajeValidacion;
                Response.Redirect("EditarPerfil.aspx");
            }

            // Reached only when the password is still valid, so EditarPerfil sees at most one of
            // the two Session flags per request.
            mensajeValidacion = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(idSocio);
            if (mensajeValidacion == "No Existe")
            {
                Session["preguntas_seguridad"] = mensajeValidacion;
                Response.Redirect("EditarPerfil.aspx");
            }
            //Si esta logeado y tambien las preguntas de seguridad no existen, lo envian para que registre sus respuestas
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // The four codes are the same TipoCliente values that Page_Load redirects away from
            // this page.
            return GarveLor.Acceso.Excluye("", "03", "05", "10");
        }

        [System.Web.Services.WebMethod]
        public static List<ElementosTreeGrid> ListaEstadisticaSocio()
        {
            if (!Autorizado()) return null;
            List<ElementosTreeGrid> lista = null;
            // A missing NumDocCliente becomes an empty string, so Trim never sees null. The two
            // methods below repeat this pattern and differ only in the list they request.
            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            try
            {
                lista = ElementosTreeGridLN.getInstance().ListaTreeGridSocio(numDoc.Trim());
            }
            catch (Exception)
            {
                // Any failure in the lookup reaches the caller as null, the same value a refused
                // request gets.
                lista = null;
            }

            return lista;
        }

        [System.Web.Services.WebMethod]
        public static List<ElementosTreeGrid> ListaEstadisticaConsultor()
        {
            if (!Autorizado()) return null;
            List<ElementosTreeGrid> lista = null;
            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            try
            {
                lista = ElementosTreeGridLN.getInstance().ListaTreeGridConsultor(numDoc.Trim());
            }
            catch (Exception)
            {
                lista = null;
            }

            return lista;
        }

        [System.Web.Services.WebMethod]
        public static List<ElementosTreeGrid> ListaEstadisticaCCI()
        {
            if (!Autorizado()) return null;
            List<ElementosTreeGrid> lista = null;
            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            try
            {
                lista = ElementosTreeGridLN.getInstance().ListaTreeGridCCI(numDoc.Trim());
            }
            catch (Exception)
            {
                lista = null;
            }

            return lista;
        }
    }
}
