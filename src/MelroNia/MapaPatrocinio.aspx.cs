/*
 * Serves the sponsorship map page: on the first, non-postback load it sends unauthenticated users
 * and client types 03, 05 and 10 elsewhere. It then sends users with an expired password or no
 * security questions to EditarPerfil.aspx, with a session flag saying why. Two static page methods
 * return tree-grid rows of a sponsorship structure for a period, one for the session's own client
 * and one for a client id passed in. Both gate on Autorizado, then resolve period 0 to the active
 * points period before choosing the historic or current query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Negocios;
using Modelos;
using System.Web.Services;

namespace MelroNia
{
    public partial class MapaDePatrocinio : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    // Response.Redirect(string) ends the response by default, so nothing below
                    // runs after a redirect.
                    Response.Redirect("Login.aspx");
                }
                else
                {
                    // Type 03 or 05 goes to Index.aspx and 10 to Principal.aspx; any other type
                    // stays on this page.
                    if (Convert.ToString(Session["TipoCliente"]) == "03" | Convert.ToString(Session["TipoCliente"]) == "05")
                    {
                        Response.Redirect("Index.aspx");
                    }
                    else if (Convert.ToString(Session["TipoCliente"]) == "10")
                    {
                        Response.Redirect("Principal.aspx");
                    }
                }

                // Modifying por si salio compra de combo
                Session["mostrarCompraTerminada"] = 0;

                // A missing IdCliente session value converts to an empty string rather than null.
                string CodigoUsuario = Convert.ToString(Session["IdCliente"]);
                string Respuesta = "";

                Respuesta = ClienteLN.getInstance().ValidadCaducidadClave(CodigoUsuario);
                // Only the exact text "Clave Vencida" counts, and that text is kept in the session
                // before the redirect.
                if (Respuesta == "Clave Vencida")
                {
                    Session["clave_vencida"] = Respuesta;
                    Response.Redirect("EditarPerfil.aspx");
                
                }

                // Reached only when the password check did not redirect, so a user is sent to
                // EditarPerfil.aspx for one reason at a time.
                Respuesta = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(CodigoUsuario);
                if (Respuesta == "No Existe")
                {
                    Session["preguntas_seguridad"] = Respuesta;
                    Response.Redirect("EditarPerfil.aspx");
                    
                }
               
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return GarveLor.Acceso.Excluye("03", "05", "10");
        }

        [WebMethod]
        public static List<ElementosTreeGrid> ListarEstructuraPropio(int idPeriodoS)
        {
            // An unauthorized call gets null, not an error; the client id comes only from the
            // session.
            if (!Autorizado()) return null;
            string idClienteS = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<ElementosTreeGrid> ListaEstructura = null;
            try
            {
                // Period 0 stands for the active points period.
                if (idPeriodoS == 0) { idPeriodoS = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(); }

                int idPeriodoPuntosMenor = PuntosNegocios.getInstance().ObtenerIDP_Menor_Puntos();

                // Periods at or below the lowest points period use the historic query: if that
                // lowest id is 12, period 12 goes historic and 13 goes current.
                if (idPeriodoS <= idPeriodoPuntosMenor)
                {
                    // The second argument is 0 here and 1 in ListarEstructuraRed, which otherwise
                    // follows the same steps.
                    ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeTableHistorico_Patrocinador(idClienteS, 0, idPeriodoS);
                }
                else
                {
                    ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeTable_Patrocinador(idClienteS, 0, idPeriodoS);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ListaEstructura;
        }



        [WebMethod]
        public static List<ElementosTreeGrid> ListarEstructuraRed(string idClienteS,int idPeriodoS)
        {
            // The client id comes from the caller, so it must also pass EnLaRed; either failed
            // check returns null.
            if (!Autorizado() || !GarveLor.Acceso.EnLaRed(idClienteS)) return null;
            List<ElementosTreeGrid> ListaEstructura = null;
            try
            {
                if (idPeriodoS == 0) { idPeriodoS = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(); }

                int idPeriodoPuntosMenor = PuntosNegocios.getInstance().ObtenerIDP_Menor_Puntos();

                if (idPeriodoS <= idPeriodoPuntosMenor)
                {
                    ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeTableHistorico_Patrocinador(idClienteS, 1, idPeriodoS);
                }
                else
                {
                    ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeTable_Patrocinador(idClienteS, 1, idPeriodoS);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ListaEstructura;
        }
    }
}
