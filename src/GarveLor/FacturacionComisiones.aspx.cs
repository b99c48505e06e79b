/*
 * Backs an admin page for commission-period exchange and credit records. Page_Load checks the
 * first request for authentication, a session TipoCliente of "10" and one of six document numbers.
 * Each static page method applies the same gate through Autorizado. Lists come from CompraNegocios
 * and PeriodoComisionLN, and a period of 0 means the id that PuntosNegocios reports as the
 * previous active one. Updates, sealing and deletion go to CompraNegocios. PDF files live under
 * ~/facturacion/, and every file deletion first checks the resolved path with EstaDentroDe.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Configuration;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class FacturacionComisiones : System.Web.UI.Page
    {
        /// <summary>
        /// Server controls bound by name to the page markup; no method in this file reads them.
        /// </summary>
        protected DropDownList cboPeriodo;
        protected DropDownList ddlPeriodoCanje;
        protected DropDownList ddlEstadoSaldo;
        protected DropDownList ddlCorrecion;
        protected DropDownList ddlSolicitaCanje;
        protected TextBox txtMontoCanje;
        protected DropDownList ddlEstadoCanje;
        protected TextBox txtTickets;
        protected TextBox txtObservacion;
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first request; postbacks skip them, so the page methods
            // need their own gate.
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }

                // Response.Redirect(string) ends the response by default, so the first failing
                // check decides where the user is sent.
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }

                // Only these six session document numbers may stay. The same list is passed to
                // Acceso.Admite in Autorizado, so the two lists must change together.
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000002"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000003"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000004"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000005"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000006")
                { Response.Redirect("Principal.aspx"); }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002", "10000003", "10000004", "10000005", "10000006");
        }

        [WebMethod]
        public static List<Modelos.Compra.Facturacion> ListaCanjesAbono(int periodoS)
        {
            // A refused caller gets null rather than an exception.
            if (!Autorizado()) return null;

            List<Modelos.Compra.Facturacion> SalidaChi = null;
            try
            {
                // A period of 0 means the previous active commission period; for example, if
                // ObtenerIdPeriodoComisionAnteriorActivo returns 25, the list is for period 25.
                if(periodoS == 0)
                {
                    periodoS = PuntosNegocios.getInstance().ObtenerIdPeriodoComisionAnteriorActivo();
                }
                SalidaChi = CompraNegocios.getInstance().ListaCanjesAbono(periodoS);

            }
            catch (Exception E)
            {
                SalidaChi = null;
                throw E;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static List<Modelos.Compra.Facturacion> ListaDatalleCanjesAbono(int idDatos)
        {
            if (!Autorizado()) return null;

            List<Modelos.Compra.Facturacion> SalidaChi = null;
            try
            {
                // Unlike the period lists, idDatos has no zero default and is passed straight
                // through.
                SalidaChi = CompraNegocios.getInstance().ListaDatalleCanjesAbono(idDatos);

            }
            catch (Exception E)
            {
                SalidaChi = null;
                throw E;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static List<PeriodoComision> ListaPeriodoModalCanjesAbono(int periodoS)
        {
            if (!Autorizado()) return null;
            List<PeriodoComision> SalidaChi = null;
            try
            {
                // Same period rule as ListaCanjesAbono: 0 is replaced by the previous active
                // period's id before the query.
                if (periodoS == 0)
                {
                    periodoS = PuntosNegocios.getInstance().ObtenerIdPeriodoComisionAnteriorActivo();
                }
                SalidaChi = PeriodoComisionLN.getInstance().ListaPeriodoModalCanjesAbono(periodoS);
            }
            catch (Exception E)
            { SalidaChi = null; throw E; }
            return SalidaChi;
        }

        [WebMethod]
        public static bool ActualizarDetalleCanjesAbono(int idDatoS, int idPeriodoS, string estadoSaldoDiS, string solicitudCanjeS, decimal montoS, string estadoCanjeS, string ticketS, string observacionS, string correcionS, string idClienteS)
        {
            if (!Autorizado()) return false;
            bool SalidaChi = false;
            // Only the exact string "SI" sets SolicitudCanje; "si", "Si" or null all give false.
            bool parametro = solicitudCanjeS == "SI" ? true : false;
            try
            {
                // Every argument is copied into one Facturacion object, so the business layer
                // receives a single update record.
                Modelos.Compra.Facturacion datos = new Modelos.Compra.Facturacion();
                datos.Id_Datos = idDatoS;
                datos.IdPeriodo = idPeriodoS;
                datos.EstadoSaldoDisponible = estadoSaldoDiS;
                datos.SolicitudCanje = parametro;
                datos.MontoCanje = montoS;
                datos.EstadoCanje = estadoCanjeS;
                datos.Tickets = ticketS;
                datos.Observacion = observacionS;
                datos.Correcion = correcionS;
                datos.IdCliente = idClienteS;

                CompraNegocios.getInstance().ActualizarDetalleCanjesAbono(datos);
                // True means only that the business call returned without throwing.
                SalidaChi = true;

            }
            catch (Exception E)
            {
                SalidaChi = false;
                throw E;
            }
            return SalidaChi;
        }

        [WebMethod]
        public static bool EliminarArchivo(string archivo, int idDatoS)
        {
            if (!Autorizado()) return false;
            bool resultado = false;

            // archivo comes from the caller and may contain ".." segments, so the mapped path is
            // checked before anything is deleted.
            string rutaCompleta = HttpContext.Current.Server.MapPath("~/facturacion/" + archivo);

            // The file is deleted only when its resolved path stays inside ~/facturacion/ and it
            // exists; for example, archivo "../Web.config" resolves outside the folder and returns
            // false.
            if (EstaDentroDe(rutaCompleta, HttpContext.Current.Server.MapPath("~/facturacion/")) && File.Exists(rutaCompleta))
            {
                File.Delete(rutaCompleta);

                // The stored PDF name is cleared only after the file is gone. If the file is
                // missing or outside the folder, the record is left unchanged and false is
                // returned.
                CompraNegocios.getInstance().EliminarNombrePDF_ControlCanjes(idDatoS);

                resultado = true;
            }
            else
            {
                resultado = false;
            }

            return resultado;
        }

        [WebMethod]
        public static bool SellarRegistro_ControlCanjes(int idDatoS)
        {
            if (!Autorizado()) return false;
            bool SalidaChi = false;

            try
            {
                // True below means only that sealing returned without an exception; errors are
                // rethrown to the caller.
                CompraNegocios.getInstance().SellarRegistro_ControlCanjes(idDatoS);
                SalidaChi = true;
            }
            catch (Exception E)
            {
                SalidaChi = false;
                throw E;
            }

            return SalidaChi;
        }

        [WebMethod]
        public static bool EliminarRegistro_ControlCanjes(string archivoS, int idDatoS)
        {
            if (!Autorizado()) return false;
            bool SalidaChi = false;

            try
            {
                // Beyond Autorizado, only the first two of the six admitted document numbers may
                // delete. The other four get false and nothing changes.
                string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                if (NumDocCliente == "10000001" || NumDocCliente == "10000002")
                {
                    {
                        var rutaCompleta = HttpContext.Current.Server.MapPath("~/facturacion/" + archivoS);

                        // A missing file does not stop the deletion: the record below is removed
                        // either way.
                        if (EstaDentroDe(rutaCompleta, HttpContext.Current.Server.MapPath("~/facturacion/")) && File.Exists(rutaCompleta))
                        {
                            File.Delete(rutaCompleta);
                        }
                    }

                    CompraNegocios.getInstance().EliminarRegistro_ControlCanjes(idDatoS);

                    SalidaChi = true;
                }

            }
            catch (Exception E)
            {
                SalidaChi = false;
                throw E;
            }

            return SalidaChi;
        }

        /// <summary>
        /// The base gets exactly one trailing separator, and the resolved path must start with it,
        /// ignoring case. For example, base "C:\web\facturacion" becomes "C:\web\facturacion\".
        /// "C:\web\facturacion\..\Web.config" resolves to "C:\web\Web.config" and fails, and
        /// "C:\web\facturacion2\a.pdf" fails as well.
        /// </summary>
        private static bool EstaDentroDe(string rutaCompleta, string carpetaBase)
        {
            string baseCompleta = Path.GetFullPath(carpetaBase).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(rutaCompleta).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

    }
}
