/*
 * Serves a page that loads two PDF file lists for country code "01" into public fields, after
 * access and credential checks. The checks run only on the first GET. Unauthenticated users go to
 * Login and type "10" clients go to Principal. Clients with an expired password or no security
 * questions go to EditarPerfil, with a session flag set. The lists are reloaded on every request,
 * postbacks included.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Negocios; using Modelos;
using System.Web.Services;

namespace GarveLor
{
    public partial class Terminos : System.Web.UI.Page
    {
        public List<ArchivosPDF> Lista = new List<ArchivosPDF>();
        public List<ArchivosPDF> ListaPremios = new List<ArchivosPDF>();
        protected void Page_Load(object sender, EventArgs e)
        {
            // This is reset on every request, postback or not, before any redirect can happen.
            Session["mostrarCompraTerminada"] = 0;//no se muestra modal de mensaje 
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                else if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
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
            // This sits outside the IsPostBack block, so each postback queries ArchivosLN again.
            Lista = ArchivosLN.getInstance().ListarPromocionesPDF_Pais("01");
            ListaPremios = ArchivosLN.getInstance().ListarPremiosPDF_Pais("01");
        }
    }
}
