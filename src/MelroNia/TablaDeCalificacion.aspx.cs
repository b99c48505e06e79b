/*
 * Guards a page behind session checks and offers a page web method that returns the qualification
 * list for the logged-in client's document number. Page_Load sends visitors elsewhere when there
 * is no client id, for some client types, when the password has expired, or when no security
 * questions exist. The web method reads the document number from session and returns null if the
 * lookup throws.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public class TablaDeCalificacion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["IdCliente"] == null)
            {
                // Redirect with no second argument ends the response, so the later checks run only
                // for a logged-in client.
                Response.Redirect("Login.aspx");
            }
            // A missing TipoCliente becomes an empty string here, so it is also sent to
            // Index.aspx.
            if (Convert.ToString(Session["TipoCliente"]) == ""
                | Convert.ToString(Session["TipoCliente"]) == "03"
                | Convert.ToString(Session["TipoCliente"]) == "05")
            {
                Response.Redirect("Index.aspx");
            }
            if (Convert.ToString(Session["TipoCliente"]) == "10")
            {
                Response.Redirect("Principal.aspx");
            }
            Session["mostrarCompraTerminada"] = 0;
            var idCliente = Convert.ToString(Session["IdCliente"]);

            string respCadCla = "";
            respCadCla = Negocios.ClienteLN.getInstance().ValidadCaducidadClave(idCliente);

            if (respCadCla == "Clave Vencida")
            {
                Session["clave_vencida"] = respCadCla;
                Response.Redirect("EditarPerfil.aspx");
            }

            // VALIDACION DE PREGUNTAS DE SEGURIDAD
            respCadCla = Negocios.ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(idCliente);
            if (respCadCla == "No Existe")
            {
                Session["preguntas_seguridad"] = respCadCla;
                Response.Redirect("EditarPerfil.aspx");
            }
            // VALIDACION DE PREGUNTAS DE SEGURIDAD
        }
        [System.Web.Services.WebMethod]
        public static List<PuntosComisiones> ListaCalificacion()
        {
            List<PuntosComisiones> buscarCalificacion = null;

            // A missing NumDocCliente becomes an empty string, so Trim below does not throw.
            string usr = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            try
            {
                buscarCalificacion = Negocios.PuntosNegocios.getInstance().ListaCalificacion(usr.Trim());
            }
            catch (Exception e)
            {
                buscarCalificacion = null;
            }
            return buscarCalificacion;
        }
    }
}
