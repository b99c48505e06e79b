/*
 * Lets a logged-in client list and record billing entries per commission period. Page_Load turns
 * away sessions with no IdCliente, an empty TipoCliente or TipoCliente "10". It then sends users
 * with an expired password or missing security questions to EditarPerfil.aspx, with a session flag
 * set. The page methods apply the type exclusion through Autorizado and take the client id from
 * the session rather than from the request. Registration and update fall back to the session RUC
 * when none is sent.
 */
using Modelos;
using static Modelos.Compra;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace GarveLor
{
    public partial class HistorialFacturas1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (Session["IdCliente"] == null)
                    Response.Redirect("Login.aspx");
                // Convert.ToString on a missing session value yields "", so an absent TipoCliente
                // also leads to Index.aspx.
                if (Convert.ToString(Session["TipoCliente"]) == "")
                    Response.Redirect("Index.aspx");
                if (Convert.ToString(Session["TipoCliente"]) == "10")
                    Response.Redirect("Principal.aspx");

                string cliente = Convert.ToString(Session["IdCliente"]);
                string response = "";

                // The expiry check comes first; because the redirect ends the response, the
                // security-question check below runs only when the password is still valid.
                response = ClienteLN.getInstance().ValidadCaducidadClave(cliente);
                if (response == "Clave Vencida")
                {
                    Session["clave_vencida"] = response;
                    Response.Redirect("EditarPerfil.aspx");
                }

                response = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(cliente);
                if (response == "No Existe")
                {
                    Session["preguntas_seguridad"] = response;
                    Response.Redirect("EditarPerfil.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Excludes the same two TipoCliente values that Page_Load rejects.
            return Acceso.Excluye("", "10");
        }

        [System.Web.Services.WebMethod]
        public static List<PeriodoComision> ListaPeriodoComisionFacturacion()
        {
            if (!Autorizado()) return null;
            // The method has no client parameter, so it can only return periods for the client
            // logged into this session.
            string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<PeriodoComision> listaPeriodo = PeriodoComisionLN.getInstance().ListaPeriodoComisionFacturacion(cliente);
            return listaPeriodo;
        }

        [System.Web.Services.WebMethod]
        public static List<Facturacion> ListaFacturacionSocios()
        {
            if (!Autorizado()) return null;
            string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            List<Facturacion> listaFacturacion = null;
            try
            {
                // Any exception from the business layer is rethrown to the page-method caller.
                listaFacturacion = CompraNegocios.getInstance().ListaFacturacionSocios(cliente);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return listaFacturacion;
        }

        [System.Web.Services.WebMethod]
        public static List<PeriodoComision> ListaPeriodoComisionFacturacionModal(int idPeriodoS)
        {
            if (!Autorizado()) return null;
            string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // Same session-bound lookup as ListaPeriodoComisionFacturacion, narrowed by
            // idPeriodoS.
            List<PeriodoComision> listaPeriodo = PeriodoComisionLN.getInstance().ListaPeriodoComisionFacturacionModal(cliente, idPeriodoS);
            return listaPeriodo;
        }


        [System.Web.Services.WebMethod]
        public static bool RegistrarFacturacionSocios(int idPeriodoS, string tipoClienteS, string RucS, string archivoS)
        {
            if (!Autorizado()) return false;
            string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            string documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            string nombres = Convert.ToString(HttpContext.Current.Session["Nombre_Completo"]);
            // An empty RucS is replaced by the RUC kept in session under RUCSocio; if that is
            // missing too, Convert.ToString gives "".
            if (RucS == "")
                RucS = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);

            bool response = false;
            try
            {
                // Example: RucS "" with no RUCSocio in session skips the block and returns false.
                // With a RUC sent or found, the record is built and true is returned unless the
                // business call throws.
                if (RucS != "")
                {

                    // The document number, full name and registration time come from the session
                    // and the server clock, not from the caller.
                    Facturacion datos = new Facturacion
                    {
                        IdPeriodo = idPeriodoS,
                        IdCliente = cliente,
                        TipoCliente = tipoClienteS,
                        RUC = RucS,
                        Archivo = archivoS,
                        DniCliente = documento,
                        Nombres = nombres,
                        FechaRegistro = DateTime.Now
                    };


                    CompraNegocios.getInstance().RegistrarFacturacionSocios(datos);
                    response = true;
                }
            }
            catch (Exception ex)
            {
                response = false;
                throw ex;
            }


            return response;
        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarFacturacionSocios(int idDatos, int idPeriodoS, string tipoClienteS, string RucS, string archivoS)
        {
            if (!Autorizado()) return false;
            string cliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

            // Same RUC fallback as registration: an empty value sent and an empty session RUC
            // leave nothing updated and return false.
            if (RucS == "")
                RucS = Convert.ToString(HttpContext.Current.Session["RUCSocio"]);

            bool response = false;
            try
            {
                if (RucS != "")
                {

                    // Unlike registration, the record carries Id_Datos to pick the entry to change
                    // and leaves DniCliente, Nombres and FechaRegistro at their defaults.
                    Facturacion datos = new Facturacion
                    {
                        Id_Datos = idDatos,
                        IdPeriodo = idPeriodoS,
                        IdCliente = cliente,
                        TipoCliente = tipoClienteS,
                        RUC = RucS,
                        Archivo = archivoS
                    };


                    CompraNegocios.getInstance().ActualizarFacturacionSocios(datos);
                    response = true;
                }
            }
            catch (Exception ex)
            {
                response = false;
                throw ex;
            }


            return response;
        }

    }
}
