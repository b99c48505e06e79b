/*
 * Maintains hour limits per YW for an admin page. Page_Load checks the first request for
 * authentication, session TipoCliente "10" and one of two document numbers, and the page methods
 * repeat that gate through Autorizado. Lista_Horas_Limite_YW reads all limits from CdrLN. The
 * register, update and delete methods each call CdrLN first and then write an audit entry through
 * ClienteLN, stamped with the server clock moved back two hours.
 */
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class LimiteHoras_YW : System.Web.UI.Page
    {
        protected HtmlButton btnModals;
        protected HtmlSelect cboYachaiWasi;
        protected TextBox txtHoras;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }

                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }

                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "10000002")
                { Response.Redirect("Principal.aspx"); }
            }
        }


        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002");
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente.CDR.Horas_Limite_YW> Lista_Horas_Limite_YW()
        {
            if (!Autorizado()) return null;

            List<Modelos.Cliente.CDR.Horas_Limite_YW> ret = CdrLN.getInstance().Lista_Horas_Limite_YW();

            return ret;
        }

        [WebMethod]
        public static string RegistrarLimite(Modelos.Cliente.CDR.Horas_Limite_YW obj)
        {
            string param = "";
            // A refused caller gets the empty string, which is also the value param starts with.
            if (!Autorizado()) return param;
            try
            {
                // The string from CdrLN is returned to the caller unchanged.
                param = CdrLN.getInstance().RegistrarLimiteHoras_YW(obj);

                string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

                // The audit comes after the change. If the change throws, no audit entry is
                // written; if the audit throws, the change stays and the caller gets an error.
                bool saveAuditoria = ClienteLN.getInstance().RegistroModificaciones(NumDocCliente, DateTime.Now.AddHours(-2), "Registrar Limite Horas YW", "Y.W.: " + obj.NombreYW + " Horas: " + obj.Horas);

            }
            catch (Exception E)
            {
                throw E;
            }
            return param;
        }

        [WebMethod]
        public static void ActualizarLimite(Modelos.Cliente.CDR.Horas_Limite_YW obj)
        {
            if (!Autorizado()) return;
            try
            {
                CdrLN.getInstance().ActualizarLimiteHoras_YW(obj);

                string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

                // The audit text uses NombreYW and Horas exactly as the client sent them.
                bool saveAuditoria = ClienteLN.getInstance().RegistroModificaciones(NumDocCliente, DateTime.Now.AddHours(-2), "Actualizar Limite Horas YW", "Y.W.: " + obj.NombreYW + " Horas: " + obj.Horas);

            }
            catch (Exception E)
            {
                throw E;
            }
        }

        [WebMethod]
        public static void EliminarLimite(Modelos.Cliente.CDR.Horas_Limite_YW obj)
        {
            if (!Autorizado()) return;
            try
            {
                // Only obj.Id selects what is deleted; NombreYW and Horas serve just the audit
                // text.
                CdrLN.getInstance().EliminarLimiteHoras_YW(obj.Id);

                string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

                bool saveAuditoria = ClienteLN.getInstance().RegistroModificaciones(NumDocCliente, DateTime.Now.AddHours(-2), "Eliminar Limite Horas YW", "Y.W.: " + obj.NombreYW + " Horas: " + obj.Horas);

            }
            catch (Exception E)
            {
                throw E;
            }
        }
    }
}
