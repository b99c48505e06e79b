/*
 * Runs an admin page for commission exchange ("canje") records. Page_Load checks session values on
 * the first page request and redirects anyone else. Static WebMethods serve the page's client-side
 * calls: listing periods, records and details, updating or sealing a record, and deleting its PDF
 * or the whole record. Each WebMethod calls Autorizado first, because page methods never pass
 * through Page_Load. Data work goes to business-layer singletons reached through getInstance, and
 * file paths pass through RutaDentroDeCarpeta so deletions stay inside ~/facturacion/.
 */
using Modelos;
using static Modelos.ArchivosPDF;
using static Modelos.Compra;
using Negocios;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionarCanjesComisiones : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the initial GET, so postbacks of an already-loaded page skip
            // them.
            if (!IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                // A session without type "10" is sent to Index.aspx, so a user needs that type and
                // one of the six document numbers below to stay.
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "10000002" && Convert.ToString(Session["NumDocCliente"]) != "10000003" && Convert.ToString(Session["NumDocCliente"]) != "10000004" && Convert.ToString(Session["NumDocCliente"]) != "10000005" && Convert.ToString(Session["NumDocCliente"]) != "10000006")
                {
                    Response.Redirect("Principal.aspx");
                }
             
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Uses the same type code and six document numbers that Page_Load checks, so both
            // entry points accept the same users.
            return Acceso.Admite("10", "10000001", "10000002", "10000003", "10000004", "10000005", "10000006");
        }

        [WebMethod]
        public static List<Facturacion> ListaCanjesAbono(int periodoS)
        {
            // Unauthorized callers get null with no exception, so the client sees an empty
            // response, not an error.
            if (!Autorizado()) return null;
            List<Facturacion> lista = null;
            try
            {    
                // Zero means no period was chosen, so the id returned by
                // ObtenerIdPeriodoComisionAnteriorActivo is used instead; any nonzero id, such as
                // 42, is passed through unchanged.
                if (periodoS == 0)
                {
                    periodoS = PuntosNegocios.getInstance().ObtenerIdPeriodoComisionAnteriorActivo();
                }
                lista = CompraNegocios.getInstance().ListaCanjesAbono(periodoS);
            }
            catch (Exception ex)
            {

                lista = null;
                // Failures reach the client as an error response, not as a null list.
                throw ex;
            }
            return lista;
        }

        [WebMethod]
        public static List<Facturacion> ListaDatalleCanjesAbono(int idDatos)
        {
            if (!Autorizado()) return null;
            List<Facturacion> lista = null;

            try
            {               
                lista = CompraNegocios.getInstance().ListaDatalleCanjesAbono(idDatos);
            }
            catch (Exception ex)
            {
                lista = null;
                throw ex;
            }
            return lista;
        }

        [WebMethod]
        public static List<PeriodoComision> ListaPeriodoModalCanjesAbono(int periodoS)
        {
            if (!Autorizado()) return null;
            List<PeriodoComision> lista = null;

            try
            {
                if (periodoS == 0)
                {
                    periodoS = PuntosNegocios.getInstance().ObtenerIdPeriodoComisionAnteriorActivo();
                }

                lista = PeriodoComisionLN.getInstance().ListaPeriodoModalCanjesAbono(periodoS);
            }
            catch (Exception ex)
            {
                lista = null;
                throw ex;
            }
            return lista;
        }

        [WebMethod]
        public static bool ActualizarDetalleCanjesAbono(int idDatoS, int idPeriodoS, string estadoSaldoDiS, string solicitudCanjeS, decimal montoS, string estadoCanjeS, string ticketS, string observacionS, string correcionS, string idClienteS)
        {
            if (!Autorizado()) return false;
            bool respuesta = false;
            // Only the exact uppercase "SI" gives true; "si", "Sí", an empty string or null all
            // store false.
            bool solicitudCanjeNuevo = (solicitudCanjeS == "SI") ? true : false;

            try
            {               
                Facturacion ObjDatos = new Facturacion();
                ObjDatos.Id_Datos = idDatoS;
                ObjDatos.IdPeriodo = idPeriodoS;
                ObjDatos.EstadoSaldoDisponible = estadoSaldoDiS;
                ObjDatos.SolicitudCanje = solicitudCanjeNuevo;
                ObjDatos.MontoCanje = montoS;
                ObjDatos.EstadoCanje = estadoCanjeS;
                ObjDatos.Tickets = ticketS;
                ObjDatos.Observacion = observacionS;
                ObjDatos.Correcion = correcionS;
                ObjDatos.IdCliente = idClienteS;

                CompraNegocios.getInstance().ActualizarDetalleCanjesAbono(ObjDatos);
                // True is returned only if the update call returned without throwing.
                respuesta = true;
            }
            catch (Exception ex)
            {
                respuesta = false;
                throw ex;
            }
            return respuesta;
        }

        [WebMethod]
        public static bool EliminarArchivo(string archivo, int idDatoS)
        {
            if (!Autorizado()) return false;
            String path = RutaDentroDeCarpeta("~/facturacion/", archivo);
            // The file is deleted and the record's PDF name cleared only when the file exists
            // inside the folder; otherwise nothing changes and false is returned.
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                CompraNegocios.getInstance().EliminarNombrePDF_ControlCanjes(idDatoS);
                return true;
            }
            else
            {
                return false;
            }           
        }

        private static string RutaDentroDeCarpeta(string carpetaVirtual, string archivo)
        {
            // The trailing separator keeps a sibling folder such as "facturacionX" from passing
            // the prefix test below.
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath(carpetaVirtual)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // GetFullPath resolves "..", so "a.pdf" becomes <folder>\a.pdf while "..\web.config"
            // resolves outside the folder; a rooted archivo replaces the folder entirely in
            // Combine.
            string ruta = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, archivo ?? String.Empty));
            // Paths outside the folder give null. A null archivo resolves to the folder itself,
            // which passes, but File.Exists returns false for a directory.
            return ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase) ? ruta : null;
        }

        [WebMethod]
        public static bool SellarRegistro_ControlCanjes(int idDatoS)
        {
            if (!Autorizado()) return false;
            bool respuesta = false;

            try 
            {
                CompraNegocios.getInstance().SellarRegistro_ControlCanjes(idDatoS);
                respuesta = true;
            }
            catch (Exception ex)
            {
                respuesta = false;
                throw ex;
            }
            return respuesta;
        }

        [WebMethod]
        public static bool EliminarRegistro_ControlCanjes(string archivoS, int idDatoS)
        {
            if (!Autorizado()) return false;
            bool respuesta = false;
            try
            {
                String cliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // Only two of the six authorized document numbers may delete; the others get false
                // without an exception.
                if (cliente == "10000001" || cliente == "10000002")
                {
                    String path = RutaDentroDeCarpeta("~/facturacion/", archivoS);
                    if (path != null && System.IO.File.Exists(path))
                    {
                        System.IO.File.Delete(path);

                    }

                    // The record is deleted even when the file was missing or its path was
                    // rejected.
                    CompraNegocios.getInstance().EliminarRegistro_ControlCanjes(idDatoS);
                    respuesta = true;
                }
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
