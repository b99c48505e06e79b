/*
 * Backs a page that lists, adds and edits validation amounts, each with a description. Its access
 * rules match SustraccionInversion's. Page_Load redirects on the first request unless the user is
 * authenticated, has client type "10" and has one of three document numbers, and the static page
 * methods check the same through Autorizado. Both writes go through CdrLN and are then logged by
 * ClienteLN under the session's document number, with the time shifted back 2 h 32 min. The
 * methods return null or false when refused; a failure inside a write is rethrown rather than
 * turned into false.
 */
using Modelos;
using Negocios; using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class ValidacionMontosYW : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!Context.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                // Response.Redirect ends the response, so the later checks only see requests with
                // type "10".
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" &&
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
            // These arguments mirror Page_Load's literals and must change together with them.
            return Acceso.Admite("10", "10000001", "100000002", "10000003");
        }

        [WebMethod]
        public static List<MontosValidacion> ListaMontoValidacion_YW()
        {
            if (!Autorizado()) return null;
            List<MontosValidacion> lista =
                CdrLN.getInstance().ListaMontoValidacion_YW();
            return lista;
        }

        [WebMethod]
        public static bool Registro_Monto_Validacion_YW(double monto, string descripcion)
        {
            if (!Autorizado()) return false;
            bool respuesta;
            try
            {
                // The log entry is written only after this call returns, so a failure here leaves
                // no log.
                CdrLN.getInstance().Registro_Monto_Validacion_YW(monto, descripcion);
                //Registro regitro
                string Num_Doc_Cliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // A null descripcion throws at its Trim below, after the amount has already been
                // stored.
                ClienteLN.getInstance().RegistroModificaciones(
                    Num_Doc_Cliente.Trim(),
                    DateTime.Now.AddHours(-2).AddMinutes(-32),
                    "Registro Monto Validacion_YW",
                    " Monto: " + monto.ToString() +
                    " Descripcion: " + descripcion.Trim());

                respuesta = true;
            }
            catch (Exception ex)
            {
                // The exception is rethrown, so callers never receive false from a failure; false
                // means Autorizado refused.
                respuesta = false;
                throw ex;
            }
            return respuesta;
        }

        [WebMethod]
        public static bool Actualizar_Monto_Validacion_YW(int id, double monto, string descripcion)
        {
            if (!Autorizado()) return false;
            bool respuesta;
            try
            {
                // The update result is kept, but the log entry below is written whether it is true
                // or false.
                respuesta = CdrLN.getInstance().Actualizar_Monto_Validacion_YW(id, monto, descripcion);
                //Registro regitro
                string Num_Doc_Cliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // For example, id 4, monto 12 and descripcion "x" are logged as "ID: 4 Monto: 12
                // Descripcion: x".
                ClienteLN.getInstance().RegistroModificaciones(
                    Num_Doc_Cliente.Trim(),
                    DateTime.Now.AddHours(-2).AddMinutes(-32),
                    "Actualizar Monto Validacion_YW",
                    "ID: " + id.ToString() +
                    " Monto: " + monto.ToString() +
                    " Descripcion: " + descripcion.Trim());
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
