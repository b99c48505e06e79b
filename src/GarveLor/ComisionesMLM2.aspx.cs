/*
 * Serves the newer commissions page for a signed-in member. On the first request, Page_Load
 * redirects by sign-in state, client type, document number, password expiry and missing security
 * questions. Static WebMethods then answer client-side calls with partner and period lists,
 * per-period commissions, extra commissions and direct counts. Page methods bypass Page_Load, so
 * every one except ComboPeriodoComision first asks Autorizado(), then reads the member's
 * NumDocCliente from Session. Exceptions caught in a method come back as null, or as an all-zero
 * MomentaneoComi, instead of as an error.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Data;

namespace GarveLor
{
    /// <summary>
    /// ASP.NET fills the protected control fields in the region below from markup controls with
    /// matching IDs. The static WebMethods cannot see them and rely only on Session and their
    /// arguments.
    /// </summary>
    public class ComisionesMLM2 : System.Web.UI.Page
    {
        /// <summary>
        /// Runs for full page requests only; calls to the page methods skip it entirely.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Checks run only on the first load. Postbacks skip them; the static WebMethods ask
            // the same through Autorizado().
            if (!this.Page.IsPostBack)
            {
                // Unauthenticated requests go to Login.aspx; Response.Redirect ends the response,
                // so the remaining checks never run for them.
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    //Si el usuario No se encuentra Autenticado lo llevamos al login.aspx.cs
                    Response.Redirect("Login.aspx");
                }
                else
                {
                    // All three comparisons are evaluated because of the single |. A missing
                    // Session value becomes an empty string through Convert.ToString, so Trim() is
                    // safe to call. Types 03 and 05 and document 99999999 are sent to Index.aspx.
                    if ((Convert.ToString(Session["TipoCliente"]) == "03") | (Convert.ToString(Session["TipoCliente"]) == "05") | (Convert.ToString(Session["NumDocCliente"]).Trim() == "99999999"))
                    {
                        Response.Redirect("Index.aspx");
                    }
                    else
                    {
                        // Type 10 goes to Principal.aspx; any other type continues to the password
                        // checks.
                        if ((Convert.ToString(Session["TipoCliente"]) == "10"))
                        {
                            Response.Redirect("Principal.aspx");
                        }
                    }
                }


                //validar caducidad de la clave
                string _IdCliente = Convert.ToString(Session["IdCliente"]);
                string _respuesta = "";
                // The redirect happens only when the answer is exactly "Clave Vencida"; null or
                // any other text lets the page load.
                _respuesta = ClienteLN.getInstance().ValidadCaducidadClave(_IdCliente);
                if (_respuesta == "Clave Vencida")
                {
                    // The Session flag is set before the redirect, because nothing after
                    // Response.Redirect runs in this request.
                    Session["clave_vencida"] = _respuesta;
                    Response.Redirect("EditarPerfil.aspx");
                }

                //validar si usuario contiene preguntas de seguridad
                _respuesta = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(_IdCliente);
                // Checked only when the password was not expired. The exact answer "No Existe"
                // sets its own flag and goes to EditarPerfil.aspx.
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
            // Passes Acceso.Excluye the three type codes Page_Load redirects and rejects document
            // 99999999. An empty or missing NumDocCliente passes the document test.
            return Acceso.Excluye("03", "05", "10") && Convert.ToString(HttpContext.Current.Session["NumDocCliente"]).Trim() != "99999999";
        }

        #region Controles de la Vista Nueva de Comisiones

        /// <summary>
        /// Country and period dropdowns, then one label per bonus kind of the older plan.
        /// </summary>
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


        /// <summary>
        /// New-plan labels: the period name, one label per bonus kind, and txtComiTotalNuevo.
        /// </summary>
        protected Label lblPeriodoNuevo;
        protected Label lblBonoAfilia;
        protected Label lblBonoLiderazgo;
        protected Label lblBonoGeneracional;
        protected Label lblBonoSuperGeneracional;
        protected Label lblBonoMercadeo;
        protected Label lblBonoMatricial;
        protected Label lblBonoPermanencia;
        protected Label lblBonoAguinaldo;
        protected Label lblBonoViajeNacional;
        protected Label lblBonoViajeInternacional;
        protected Label lblBonoAuto;
        protected Label txtComiTotalNuevo;

        /// <summary>
        /// Five affiliation pairs, txtNiveln with txtPORAFIn, then txtSumaAfiliacion.
        /// </summary>
        protected Label txtNivel1;
        protected Label txtPORAFI1;
        protected Label txtNivel2;
        protected Label txtPORAFI2;
        protected Label txtNivel3;
        protected Label txtPORAFI3;
        protected Label txtNivel4;
        protected Label txtPORAFI4;
        protected Label txtNivel5;
        protected Label txtPORAFI5;
        protected Label txtSumaAfiliacion;
        /// <summary>
        /// Nineteen pairs, txtUNIn with txtPORUNIn for n from 1 to 19, then txtSumaUnilevel.
        /// </summary>
        protected Label txtUNI1;
        protected Label txtPORUNI1;
        protected Label txtUNI2;
        protected Label txtPORUNI2;
        protected Label txtUNI3;
        protected Label txtPORUNI3;
        protected Label txtUNI4;
        protected Label txtPORUNI4;
        protected Label txtUNI5;
        protected Label txtPORUNI5;
        protected Label txtUNI6;
        protected Label txtPORUNI6;
        protected Label txtUNI7;
        protected Label txtPORUNI7;
        protected Label txtUNI8;
        protected Label txtPORUNI8;
        protected Label txtUNI9;
        protected Label txtPORUNI9;
        protected Label txtUNI10;
        protected Label txtPORUNI10;
        protected Label txtUNI11;
        protected Label txtPORUNI11;
        protected Label txtUNI12;
        protected Label txtPORUNI12;
        protected Label txtUNI13;
        protected Label txtPORUNI13;
        protected Label txtUNI14;
        protected Label txtPORUNI14;
        protected Label txtUNI15;
        protected Label txtPORUNI15;
        protected Label txtUNI16;
        protected Label txtPORUNI16;
        protected Label txtUNI17;
        protected Label txtPORUNI17;
        protected Label txtUNI18;
        protected Label txtPORUNI18;
        protected Label txtUNI19;
        protected Label txtPORUNI19;
        protected Label txtSumaUnilevel;

        /// <summary>
        /// Detail labels for the affiliation bonus: two amount and percentage pairs plus a total.
        /// </summary>
        protected Label lblDetalleMontoAfilia1;
        protected Label lblDetallePorcentajeAfilia1;
        protected Label lblDetalleMontoAfilia2;
        protected Label lblDetallePorcentajeAfilia2;
        protected Label lblMontoTotalDetalleAfilia;

        /// <summary>
        /// Leadership detail labels: four amount and percentage pairs plus a total.
        /// </summary>
        protected Label lblDetalleMontoLider1;
        protected Label lblDetallePorcentajeLider1;
        protected Label lblDetalleMontoLider2;
        protected Label lblDetallePorcentajeLider2;
        protected Label lblDetalleMontoLider3;
        protected Label lblDetallePorcentajeLider3;
        protected Label lblDetalleMontoLider4;
        protected Label lblDetallePorcentajeLider4;
        protected Label lblMontoTotalDetalleLider;

        /// <summary>
        /// Generation detail labels: three amount and percentage pairs plus a total.
        /// </summary>
        protected Label lblDetalleMontoGene1;
        protected Label lblDetallePorcentajeGene1;
        protected Label lblDetalleMontoGene2;
        protected Label lblDetallePorcentajeGene2;
        protected Label lblDetalleMontoGene3;
        protected Label lblDetallePorcentajeGene3;
        protected Label lblMontoTotalDetalleGene;

        /// <summary>
        /// Super-generation detail labels: two amount and percentage pairs plus a total.
        /// </summary>
        protected Label lblDetalleMontoSuperGene1;
        protected Label lblDetallePorcentajeSuperGene1;
        protected Label lblDetalleMontoSuperGene2;
        protected Label lblDetallePorcentajeSuperGene2;
        protected Label lblMontoTotalDetalleSuperGene;

        /// <summary>
        /// Labels for the direct-sale view, ending in txtSumaTotal after the numbered Label
        /// controls.
        /// </summary>
        protected Label txtNomPeriodoEnVentaDirecta;
        protected Label txtPremioAlEsfuerzo;
        protected Label txtPremioAlaConstancia;
        protected Label txtBonoEscolaridad;
        protected Label txtBonoInvitaYGana;
        protected Label txtBonoUnilevelVentaDirecta; 
        protected Label Label14;
        protected Label Label2;
        protected Label Label3;
        protected Label Label4;
        protected Label Label5;
        protected Label Label6;
        protected Label Label7;
        protected Label Label8;
        protected Label Label9;
        protected Label Label41;
        protected Label txtSumaTotal;

        #endregion

        [WebMethod]
        public static List<DatosSocios> ComboSocios()
        {
            // A refused caller gets null instead of an exception.
            if (!Autorizado()) return null;
            // Always lists the upline for the constant sponsor code "0"; the session member is not
            // used here.
            List<DatosSocios> _datos = SocioLN.getInstance().ListarUpline("0");//Codigo de Socio sponsor
            // The identity Select followed by ToList returns a new list holding the same items.
            var lista = _datos.Select(item => item);
            return lista.ToList();
        }

        [WebMethod]
        public static List<PeriodoComision> ComboPeriodoComision()
        {
            // Reads nothing from Session and copies the period combo list into a new list.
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
                // Any exception from the lookup is caught, so the client gets null, the same as a
                // refused caller.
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
                // The country code chooses the lookup for the lowest commission period. "08" and
                // "02" each have their own lookup, and any other value, including null, uses the
                // general one.
                int IDP_Comisiones = (Pais == "08") ? PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones_EEUU()
                                          : ((Pais == "02") ? PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones_BOLIVIA()
                                                            : PuntosNegocios.getInstance().ObtenerIDP_Menor_Comisiones());
                // An IDP lower than that boundary is answered from the historic list, while an
                // equal or higher one uses the current list. Example: with a boundary of 80, IDP
                // 79 reads ListaComisionesXPeriodo_Historico and IDP 80 reads
                // ListaComisionesXPeriodo.
                datos = ((IDP < IDP_Comisiones)) ? PeriodoComisionLN.getInstance().ListaComisionesXPeriodo_Historico(documentoSend, IDP, Pais)
                                                      : PeriodoComisionLN.getInstance().ListaComisionesXPeriodo(documentoSend, IDP, Pais);
            }
            catch (Exception ex)
            {
                // An exception from the boundary lookup or from either list call gives null.
                datos = null;
            }
            return datos;
        }

        [WebMethod]
        public static MomentaneoComi ListaComisionesExtra()
        {
            // Refused callers receive an all-zero MomentaneoComi (two empty strings and nine zero
            // amounts), not null.
            if (!Autorizado()) return new MomentaneoComi("", "", 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00);
            //Para las comisiones EXTRAS

            MomentaneoComi datosMomenta = new MomentaneoComi();

            //El código de socio que busca sus comisiones
            string documentoSend = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            try
            {
                datosMomenta = ClienteLN.getInstance().ComisionMomentanea(documentoSend);

                // If ComisionMomentanea returns null, the same all-zero object is used, so the
                // client never sees null from this method.
                datosMomenta = datosMomenta != null ? datosMomenta : new MomentaneoComi("", "", 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00, 0.00);
            }
            catch (Exception ex)
            {
                // An exception also yields the all-zero object, which looks the same to the client
                // as a member with no extra commissions.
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

            // documentoSend has already been overwritten with the Session value, so the argument
            // from the client has no effect. The active period is read outside the try, so an
            // exception here escapes.
            int IDP = PeriodoComisionLN.getInstance().MostrarIdPeriodoComisionActivo();
            try
            {
                // Directs are counted for the session member in the active period.
                _lista = SocioLN.getInstance().ListarCantidadDirectos(documentoSend, IDP);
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
                // Uses the period sent by the client and calls ListarRetencionGenerada with it.
                _lista = SocioLN.getInstance().ListarRetencionGenerada(documentoSend, IDP);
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


            // Here the period is the active one, read outside the try, instead of a client
            // argument.
            int IDP = PeriodoComisionLN.getInstance().MostrarIdPeriodoComisionActivo();

            try
            {
                // Same call as ListarCantidadDirectosXPeriodo; the two differ only in where the
                // period comes from.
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
