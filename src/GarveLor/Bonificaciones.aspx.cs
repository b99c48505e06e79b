/*
 * Serves a commissions page for a signed-in member. Page_Load redirects a full page request based
 * on sign-in state, client type, document number, password expiry and missing security questions.
 * The static WebMethods answer client-side calls with partner lists, commission periods,
 * per-period commissions, new-plan bonus detail, extra commissions and direct counts. Page methods
 * never pass through Page_Load, so each of them except ComboPeriodoComision first asks
 * Autorizado(), then reads the member from Session. Exceptions inside a method's try come back as
 * null, or as an all-zero MomentaneoComi for the extra commissions, instead of as an error.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace GarveLor
{
    /// <summary>
    /// ASP.NET assigns the protected control fields from markup controls with matching IDs. The
    /// WebMethods are static, so they cannot reach these fields and work only from Session and
    /// their own arguments.
    /// </summary>
    public class Bonificaciones : System.Web.UI.Page
    {
        /// <summary>
        /// Member dropdown, followed by label groups for direct and network counts, each split into
        /// total, active and new for three kinds of member.
        /// </summary>
        protected DropDownList cboSocios;
        protected Label txtTotalSocioDirecto;
        protected Label txtActivosSociosDirecto;
        protected Label txtNuevosSociosDirecto;
        protected Label txtTotalConsultorDirecto;
        protected Label txtActivosConsultorDirecto;
        protected Label txtNuevosConsultorDirecto;
        protected Label txtTotalCIDirecto;
        protected Label txtActivoCIDirecto;
        protected Label txtNuevoCIDirecto;
        protected Label txtTotalSocioRed;
        protected Label txtActivoSocioRed;
        protected Label txtNuevoSocioRed;
        protected Label txtTotalConsultorRed;
        protected Label txtActivoConsultorRed;
        protected Label txtNuevoConsultorRed;
        protected Label txtTotalCIRed;
        protected Label txtActivoCIRed;
        protected Label txtNuevoCIRed;
        protected Label txtMontosLineaGeneral;
        protected Label txtUNI, txtFS, txtTIBU, txtBRON, txtCIN, txtCONSUL, txtESCO, txtMERCA, txtMATRI;
        protected Label txtProgreUni, txtProgreFast, txtProgreCI, txtProgreCon;

        // Controles de la Vista Nueva de Bonificaciones
        protected DropDownList ddlPais;
        protected DropDownList ddlPeriodo;
        protected Label txtNomPeriodo;
        protected Label txtUnilevel;
        protected Label txtAfiliacion;
        protected Label txtTiburon;
        protected Label txtBronce;
        protected Label txtGrati;
        protected Label txtAuto;
        protected Label txtCI;
        protected Label txtCon;
        protected Label txtEscolaridad;
        protected Label txtMercadeo;
        protected Label txtMatricial;
        protected Label txtFamiliar;
        protected Label txtComiTotal;
        /// <summary>
        /// Fifteen numbered pairs, each a txtUNIn label with its txtPORUNIn label, then
        /// txtSumaUnilevel after them.
        /// </summary>
        protected Label txtUNI1, txtPORUNI1, txtUNI2, txtPORUNI2, txtUNI3, txtPORUNI3, txtUNI4, txtPORUNI4, txtUNI5, txtPORUNI5;
        protected Label txtUNI6, txtPORUNI6, txtUNI7, txtPORUNI7, txtUNI8, txtPORUNI8, txtUNI9, txtPORUNI9, txtUNI10, txtPORUNI10;
        protected Label txtUNI11, txtPORUNI11, txtUNI12, txtPORUNI12, txtUNI13, txtPORUNI13, txtUNI14, txtPORUNI14, txtUNI15, txtPORUNI15;
        protected Label txtSumaUnilevel;
        /// <summary>
        /// Five numbered pairs, each a txtNiveln label with its txtPORAFIn label, then
        /// txtSumaAfiliacion.
        /// </summary>
        protected Label txtNivel1, txtPORAFI1, txtNivel2, txtPORAFI2, txtNivel3, txtPORAFI3, txtNivel4, txtPORAFI4, txtNivel5, txtPORAFI5;
        protected Label txtSumaAfiliacion;

        /// <summary>
        /// Runs only for full page requests; the page methods below are reached without it.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Access checks run only on the first GET. Postbacks do not repeat them; the static
            // WebMethods below ask the same through Autorizado().
            if (!this.Page.IsPostBack)
            {
                // An unauthenticated request goes to Login.aspx, and Response.Redirect ends the
                // response here, so none of the later checks run for it.
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    //Si el usuario No se encuentra Autenticado lo llevamos al login.aspx.cs
                    Response.Redirect("Login.aspx");
                }
                else
                {
                    // The single | evaluates all three comparisons. Convert.ToString turns a
                    // missing Session value into an empty string, so Trim() does not fail. Client
                    // types 03 and 05 and document 99999999 go to Index.aspx.
                    if ((Convert.ToString(Session["TipoCliente"]) == "03") | (Convert.ToString(Session["TipoCliente"]) == "05") | (Convert.ToString(Session["NumDocCliente"]).Trim() == "99999999"))
                    {
                        Response.Redirect("Index.aspx");
                    }
                    else
                    {
                        // Type 10 goes to Principal.aspx instead; any other type stays and
                        // continues to the password checks.
                        if ((Convert.ToString(Session["TipoCliente"]) == "10"))
                        {
                            Response.Redirect("Principal.aspx");
                        }
                    }
                }


                //validar caducidad de la clave
                string _IdCliente = Convert.ToString(Session["IdCliente"]);
                string _respuesta = "";
                // Only the exact text "Clave Vencida" triggers the redirect; any other answer,
                // including null, lets the page load.
                _respuesta = ClienteLN.getInstance().ValidadCaducidadClave(_IdCliente);
                if (_respuesta == "Clave Vencida")
                {
                    // The flag is stored before the redirect, because the redirect ends this
                    // request and nothing after it runs.
                    Session["clave_vencida"] = _respuesta;
                    Response.Redirect("EditarPerfil.aspx");
                }

                //validar si usuario contiene preguntas de seguridad
                _respuesta = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(_IdCliente);
                // Reached only when the password check did not redirect. Only the answer "No
                // Existe" sends the user to EditarPerfil.aspx, with its own Session flag.
                if (_respuesta == "No Existe")
                {
                    Session["preguntas_seguridad"] = _respuesta;
                    Response.Redirect("EditarPerfil.aspx");
                }
            }

        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Acceso.Excluye receives the same three type codes that Page_Load turns away, and
            // document 99999999 is refused here as well. A missing NumDocCliente becomes an empty
            // string, which passes the second test.
            return Acceso.Excluye("03", "05", "10") && Convert.ToString(HttpContext.Current.Session["NumDocCliente"]).Trim() != "99999999";
        }

        [WebMethod]
        public static List<DatosSocios> ComboSocios()
        {
            // A refused caller gets null instead of an error.
            if (!Autorizado()) return null;
            // The sponsor code is the constant "0", not a value taken from Session.
            List<DatosSocios> _datos = SocioLN.getInstance().ListarUpline("0");//Codigo de Socio sponsor
            // Select with an identity lambda followed by ToList builds a new list holding the same
            // items.
            var lista = _datos.Select(item => item);
            return lista.ToList();
        }

        [WebMethod]
        public static List<PeriodoComision> ComboPeriodoComision()
        {
            // Reads no Session value; the period combo list is copied into a new list the same way
            // as ComboSocios does.
            List<PeriodoComision> _datos = PeriodoComisionLN.getInstance().ListarPeriodoComisionCombo();
            var lista = _datos.Select(item => item);
            return lista.ToList();
        }

        [WebMethod]
        public static List<PeriodoComision> ListaComisionesLinea()
        {
            if (!Autorizado()) return null;
            List<PeriodoComision> datos = null;

            //sCodigo de Socio qque busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);


            try
            {
                // Any exception from the lookup is caught, so the client receives null, the same
                // value a refused caller gets.
                datos = PeriodoComisionLN.getInstance().ListaComisionesLinea(documentoSend);
            }
            catch (Exception ex)
            {

                datos = null;
            }

            return datos;
        }

        [WebMethod]
        public static List<PeriodoComision> ListaComisionesXPeriodo(int IDP, string Pais)
        {
            if (!Autorizado()) return null;
            List<PeriodoComision> datos = null;
            //El código de socio que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            try
            {
                // Pais decides which lowest-commission-period lookup sets the boundary. "08" and
                // "02" each have their own lookup, and any other value, null included, uses the
                // general one.
                int IDP_Comisiones = (Pais == "08") ? PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones_EEUU()
                                          : ((Pais == "02") ? PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones_BOLIVIA()
                                                            : PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones());
                // Periods before the boundary read the historic list; the boundary period and
                // later ones read the current list. Example: with a boundary of 120, IDP 119 goes
                // to ListaComisionesXPeriodo_Historico and IDP 120 goes to
                // ListaComisionesXPeriodo.
                datos = ((IDP < IDP_Comisiones)) ? PeriodoComisionLN.getInstance().ListaComisionesXPeriodo_Historico(documentoSend, IDP, Pais)
                                                      : PeriodoComisionLN.getInstance().ListaComisionesXPeriodo(documentoSend, IDP, Pais);
            }
            catch (Exception ex)
            {
                // An exception from either the boundary lookup or the list call ends up as null.
                datos = null;
            }
            return datos;
        }
        [WebMethod]
        public static PuntosComisiones.ComisionNuevoPlan GetComisionNuevoPlan(int IDP)
        {
            if (!Autorizado()) return null;
            PuntosComisiones.ComisionNuevoPlan comisoinesplanNuevo = null;
            //El código de cliente que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            try
            {
                // Keyed on IdCliente, not NumDocCliente. The header object has to be fetched
                // first, because the four detail lists below are attached to it.
                comisoinesplanNuevo = PuntosNegocios.getInstance().GetComisionNuevoPlan(documentoSend, IDP);

                // If GetComisionNuevoPlan returned null, this assignment throws, and the catch
                // below turns the whole answer into null.
                comisoinesplanNuevo.DetalleBonoAfilia = PuntosNegocios.getInstance().GetComisionBonoAfilia(documentoSend, IDP);

                comisoinesplanNuevo.DetalleBonoLiderazgo = PuntosNegocios.getInstance().GetComisionBonoLiderazgo(documentoSend, IDP);

                comisoinesplanNuevo.DetalleBonoGeneracion = PuntosNegocios.getInstance().GetComisionBonoGeneracion(documentoSend, IDP);

                // A failure in any one detail call discards the header and every other detail with
                // it.
                comisoinesplanNuevo.DetalleBonoSuperGeneracion = PuntosNegocios.getInstance().GetComisionBonoSuperGeneracion(documentoSend, IDP);
            }
            catch (Exception ex)
            {
                comisoinesplanNuevo = null;
            }
            return comisoinesplanNuevo;
        }

        [WebMethod]
        public static MomentaneoComi ListaComisionesExtra()
        {
            // A refused caller gets an all-zero object (two empty strings and nine zero amounts)
            // instead of null, so the client always receives a MomentaneoComi.
            if (!Autorizado()) return new MomentaneoComi("", "", 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00);
            //Para las comisiones EXTRAS

            MomentaneoComi datosMomenta = new MomentaneoComi();

            //El código de socio que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            try
            {
                datosMomenta = ClienteLN.getInstance().ComisionMomentanea(documentoSend);

                // A null from ComisionMomentanea is replaced with the same all-zero object, so
                // null never reaches the client.
                datosMomenta = datosMomenta != null ? datosMomenta : new MomentaneoComi("", "", 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00);
            }
            catch (Exception ex)
            {
                datosMomenta = new MomentaneoComi("", "", 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00);
            }

            return datosMomenta;
        }

        [WebMethod]
        public static List<DatosSocios> ListarCantidadDirectos(string documentoSend)
        {
            if (!Autorizado()) return null;
            List<DatosSocios> _lista = null;

            //El código de socio que busca sus directos
            documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            // By this point the documentoSend argument has already been replaced with the Session
            // value. The active period is fetched outside the try, so an exception here is not
            // turned into null.
            int IDP = PeriodoComisionLN.getInstance().MostrarIdPeriodoComisionActivo();
            try
            {
                _lista = SocioLN.getInstance().ListarCantidadDirectos(documentoSend,IDP);
            }
            catch (Exception ex)
            {
                _lista = null;
            }
            return _lista;
        }

        [WebMethod]
        public static List<DatosSocios> ListarCantidadDirectosXPeriodo(int IDP)
        {
            if (!Autorizado()) return null;
            List<DatosSocios> _lista = null;

            //El código de socio que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            try
            {
                // Calls ListarRetencionGenerada with the period sent by the client;
                // ListarCantidadDirectosGenerado below makes the same call for the active period.
                _lista = SocioLN.getInstance().ListarRetencionGenerada(documentoSend,IDP);
            }
            catch (Exception ex)
            {
                _lista = null;
            }
            return _lista;
        }

        [WebMethod]
        public static List<DatosSocios> ListarCantidadDirectosGenerado()
        {
            if (!Autorizado()) return null;
            List<DatosSocios> _lista = null;

            //El código de socio que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);


            // Same call as ListarCantidadDirectosXPeriodo, except the period is the active one,
            // and it is fetched outside the try.
            int IDP = PeriodoComisionLN.getInstance().MostrarIdPeriodoComisionActivo();

            try
            {
                _lista = SocioLN.getInstance().ListarRetencionGenerada(documentoSend, IDP);
            }
            catch (Exception ex)
            {
                _lista = null;
            }
            return _lista;
        }

    }
}
