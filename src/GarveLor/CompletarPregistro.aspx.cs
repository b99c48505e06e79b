/*
 * Serves the page where a partner completes the data of their pre-registered clients. On the first
 * load it checks sign-in and client type, then fills the upline list. Static page methods list the
 * pre-registered clients, fetch or update one, and store a chosen client and its package in
 * session. Page methods do not run Page_Load, so ListarActualizacionDatosPreregistro,
 * ListarPreRegistro and ActualizarDatosPreregistro call Autorizado first, which matches any
 * idCliente against the session partner's own pre-registered list.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class CompletarPregistro : System.Web.UI.Page
    {
        protected TextBox txtNombre;
        protected HtmlSelect ddlTC;
        protected HtmlSelect ddlUpline;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

                // Response.Redirect ends the response, so CargarListaUpline only runs for users
                // who pass every check.
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                else if (Convert.ToString(Session["TipoCliente"]) == "03" | Convert.ToString(Session["TipoCliente"]) == "05")
                {
                    Response.Redirect("Index.aspx");
                }
                else if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }

                CargarListaUpline();
            }
        }

        private void CargarListaUpline()
        {
            string NumeroDoc = Convert.ToString(Session["NumDocCliente"]);
            List<Cliente> lista = ClienteLN.getInstance().ListarUplinePreRegistro(NumeroDoc);
            ddlUpline.DataSource = lista;
            ddlUpline.DataTextField = "Nombre";
            ddlUpline.DataValueField = "NumeroDoc";
            ddlUpline.DataBind();
            // The placeholder is inserted after DataBind, because binding rebuilds the item list;
            // its value "0" means nothing is selected.
            ddlUpline.Items.Insert(0, new ListItem("Seleccione", "0"));
        }

        // What Page_Load admits, for the page methods; idCliente, when given, must be one of the session partner's pre-registered (ListarPreRegistro).
        private static bool Autorizado(string idCliente = null)
        {
            return Acceso.Excluye("03", "05", "10") && (idCliente == null || ClienteLN.getInstance()
                .ListarClientesPreRegistro(Convert.ToString(HttpContext.Current.Session["NumDocCliente"]).Trim()).Any(datos => datos.IdCliente == idCliente));
        }

        [WebMethod]
        public static List<Cliente> ListarActualizacionDatosPreregistro(string idcliente)
        {
            // A null id becomes "" so that it still goes through the membership check and does not
            // skip it.
            if (!Autorizado(idcliente ?? "")) return null;
            return SocioLN.getInstance().ListarActualizacionDatosPreregistro(idcliente);
        }

        [WebMethod]
        public static List<Cliente.ClientePreRegistro> ListarPreRegistro()
        {
            if (!Autorizado()) return null;
            List<Cliente.ClientePreRegistro> _Datos = null;
            try
            {
                string NumeroDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                _Datos = ClienteLN.getInstance().ListarClientesPreRegistro(NumeroDoc.Trim());
               
            }
            catch (Exception ex)
            {
                // Any failure returns null, which is the same answer an unauthorized caller gets.
                _Datos = null;
            }

            return _Datos;
        }

        [WebMethod]
        public static void GuardarDatosPreRegis(string idCliente)
        {
            // Skips the "0" placeholder value as well as empty and null ids.
            if (idCliente!="0" && idCliente!="" && idCliente != null){
                
                string NumeroDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                List<Cliente.ClientePreRegistro> _Datos = ClienteLN.getInstance().ListarClientesPreRegistro(NumeroDoc);
                // FirstOrDefault yields null when the id is not in the partner's list. The session
                // then holds a null package, while CBOPreRegistro still records the id.
                string paqueteSeleccionado = (from datos in _Datos
                         where datos.IdCliente == idCliente
                         select datos.IdPaquete).FirstOrDefault();
                HttpContext.Current.Session["sTipoCompraSelect"] = paqueteSeleccionado;
                HttpContext.Current.Session["CBOPreRegistro"] = idCliente;
            }
        }

        [WebMethod]
        public static void ActualizarDatosPreregistro(string idCliente, string upline, string tipoCliente)
        {
            if (!Autorizado(idCliente ?? "")) return;
            // Maps the client type to a corporate code: "01" stays "01", "03" becomes "06", and
            // any other value, null included, gives "05".
            string idClienteCorporativo = "05";
            if (tipoCliente == "01")
            {
                idClienteCorporativo = "01";
            }
            else if (tipoCliente == "03")
            {
                idClienteCorporativo = "06";
            }
            ClienteLN.getInstance().ActualizarDatosPreregistro(upline, tipoCliente, idClienteCorporativo, idCliente);
        }
    }
}
