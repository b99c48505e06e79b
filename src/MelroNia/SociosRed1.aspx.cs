/*
 * Code-behind for a page that lists, creates, edits, deletes and compresses client records.
 * Page_Load checks the session on the first request and then fills the client-type and
 * establishment drop-downs. Every other operation is a static WebMethod that the page's script
 * calls directly. Those methods share no page state: they re-check access through Autorizado, call
 * the business-layer singletons in a fixed order, and read the acting user's document from
 * Session["NumDocCliente"] to write an entry through RegistroModificaciones.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public partial class SociosRed1 : System.Web.UI.Page
    {
        /// <summary>
        /// Runs the access checks and the combo filling only on the first GET, so postbacks keep
        /// the bound lists and their selections.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Response.Redirect(string) ends the response, so the first failing check sends
                // the user away and later checks and the combo filling do not run.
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
                // Only the four document numbers listed here may stay; Autorizado repeats this
                // same list, so a change here must be copied there.
                if ((Convert.ToString(Session["NumDocCliente"]) != "10000001") &&
                    (Convert.ToString(Session["NumDocCliente"]) != "100000002") &&
                    (Convert.ToString(Session["NumDocCliente"]) != "10000003") &&
                     Convert.ToString(Session["NumDocCliente"]) != "10000004")
                {
                    Response.Redirect("Principal.aspx");
                }
                // The combos are filled only after every redirect check has passed.
                IniciarLlenadoCombo();
                LlenarEstablecimiento();
            }
        }

        /// <summary>
        /// Binds client types with "tipo" as the visible text and "IdTipo" as the value, disables
        /// two of them, and prepends a placeholder.
        /// </summary>
        private void IniciarLlenadoCombo()
        {
            List<TipoCliente> tipoClientes = Negocios.TipoClienteLN.getInstance().ListarTipo();

            cboTipoCliente.DataSource = tipoClientes;
            cboTipoCliente.DataTextField = "tipo";
            cboTipoCliente.DataValueField = "IdTipo";
            cboTipoCliente.DataBind();
            // Both "06" and "08" must exist in the bound list; FindByValue returns null for a
            // missing value, and setting Enabled on it would throw.
            cboTipoCliente.Items.FindByValue("06").Enabled = false;
            cboTipoCliente.Items.FindByValue("08").Enabled = false;
            // Inserted after DataBind, because binding replaces the item list; "0" is the
            // placeholder value meaning nothing chosen.
            cboTipoCliente.Items.Insert(0, new ListItem("SELECCIONE", "0"));
        }

        /// <summary>
        /// Each item shows the client's IdPeruShop and posts its ruc as the value, with the same
        /// "0" placeholder as the client-type combo.
        /// </summary>
        private void LlenarEstablecimiento()
        {
            List<Cliente> listaEstablec = Negocios.ClienteLN.getInstance().ListaEstablecimientoColombia();

            cboTipoEstablecimiento.DataSource = listaEstablec;
            cboTipoEstablecimiento.DataTextField = "IdPeruShop";
            cboTipoEstablecimiento.DataValueField = "ruc";
            cboTipoEstablecimiento.DataBind();
            cboTipoEstablecimiento.Items.Insert(0, new ListItem("SELECCIONE", "0"));
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // The type code and document numbers must stay identical to those checked in
            // Page_Load, or the page and its WebMethods will admit different users.
            return GarveLor.Acceso.Admite("10", "10000001", "100000002", "10000003", "10000004");
        }

        /*PARA       ABRIR         EL       MODAL*/
        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente> ListarCliente()
        {
            // A caller gets null both when access is denied and when the query fails, so the
            // script cannot tell the two cases apart.
            if (!Autorizado()) return null;
            List<Modelos.Cliente> listaCliente = null;
            // Any exception from the business layer is caught and turned into a null result
            // instead of an error response.
            try
            {
                listaCliente = Negocios.ClienteLN.getInstance().ListarCliente();
            }
            catch (Exception e)
            {
                listaCliente = null;
            }
            return listaCliente;
        }

        /// <summary>
        /// Same pattern as ListarCliente but calls ListarCliente100; access denial and failure both
        /// return null.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente> ListarCliente100()
        {
            if (!Autorizado()) return null;
            List<Modelos.Cliente> listaCliente = null;
            try
            {
                listaCliente = Negocios.ClienteLN.getInstance().ListarCliente100();
            }
            catch (Exception e)
            {
                listaCliente = null;
            }
            return listaCliente;
        }

        /*PARA       ABRIR         EL       MODAL       METODO        PARA         FILTRAR*/
        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente> ListarClienteFiltrado(String documento, String datos)
        {
            // Passes documento and datos through unchanged; filtering is done by the business
            // layer, and a failure yields null.
            if (!Autorizado()) return null;

            List<Modelos.Cliente> list = null;
            try
            {
                list = Negocios.ClienteLN.getInstance().ListarClienteFiltrado(documento, datos);
            }
            catch (Exception e)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Returns "0" when all checks pass, otherwise the message for the first failed check,
        /// tested in order: mail format, then username, then document.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static String ValidarDatosUpdate(String correoS, string documento,
            String usuario, String idCliente)
        {
            if (!Autorizado()) return null;
            string expresion = "\\A(([a-zA-Z0-9])((\\.|\\-|_)?[a-zA-Z0-9])*)+(\\@)(gmail|hotmail|outlook|yahoo)(\\.)(com|net|es)\\Z";
            if (!Regex.IsMatch(correoS.Trim(), expresion))
            {
                return "Formato de correo incorrecto";
            }
            else
            {
                // The count comes from the business layer given the trimmed username and
                // idCliente; any count of one or more is treated as a duplicate.
                int contUsuario = Negocios.ClienteLN.getInstance().ValidarUsuarioUpdateDatos(usuario.Trim(), idCliente);
                if (contUsuario >= 1)
                {
                    return "El Usuario ingresado ya existe, inserte uno nuevo porfavor";
                }
                else
                {

                    // Reached only when the username check found no match, so at most one
                    // duplicate message is ever returned.
                    int contDocumento = Negocios.ClienteLN.getInstance().ValidarDocumentoUpdateDatos(documento.Trim(), idCliente);
                    if (contDocumento >= 1)
                    {
                        return "El Documento ingresado ya existe, inserte uno nuevo porfavor";
                    }
                }
            }
            return "0";
        }
        /*PARA       ABRIR         EL       MODAL*/


        [System.Web.Services.WebMethod]
        public static Boolean ActualizarCliente(String idUd, string numeroDocUd, String usuarioUd, string claveUd, String nombresUd,
                String apellidoPatUd, String apellidoMatUd, string apodoUd, String fechaNacUd, String sexoUd, String tipoDocUd,
                String correoUd, String telefonoUd, string celularUd, string paisUd, string departamentoUd, String provinciaUd,
                String distritoUd, string direccionUd, string referenciaUd, String detraccionUd, String rucUd, string bancoUd,
                String depositoUd, String interbancariaUd, String tipoClienteUd, string patrocinadorUd, String uplineUd, string establecimientoUd,
                String imagenUd, String idPeruShop, String idPackete, String idDescuento, String fechaPackete, String paisTienda, String ubigeo)
        {
            // After passing access, every path returns true, because the results of the update
            // calls below are stored but never checked.
            if (!Autorizado()) return false;
            string factorComision = "";
            // Picks the commission factor: the sponsor when upline is empty and the type is "03"
            // or "05", otherwise the upline. Example: upline "", type "03", sponsor "X" gives "X";
            // upline "", type "01" gives "". The non-short-circuit & and | only compare strings,
            // so evaluating both sides has no side effects.
            if (uplineUd == "" & (tipoClienteUd == "03" | tipoClienteUd == "05"))
            {
                factorComision = patrocinadorUd;
            }
            else
            {
                factorComision = uplineUd;
            }
            // Name, username, surnames, nickname, address, reference and bank name are
            // upper-cased; codes, numbers, dates and the password are stored as received.
            Modelos.Cliente socio = new Modelos.Cliente
            {
                idCliente = idUd,
                numeroDoc = numeroDocUd,
                usuario = usuarioUd.ToUpper(),
                clave = claveUd,
                nombre = nombresUd.ToUpper(),
                apellidoPat = apellidoPatUd.ToUpper(),
                apellidoMat = apellidoMatUd.ToUpper(),
                apodo = apodoUd.ToUpper(),
                fechaNac = fechaNacUd,
                sexo = sexoUd,
                tipoDoc = tipoDocUd,
                correo = correoUd,
                telefono = telefonoUd,
                celular = celularUd,
                pais = paisUd,
                departamento = departamentoUd,
                provincia = provinciaUd,
                ditrito = distritoUd,
                direccion = direccionUd.ToUpper(),
                referencia = referenciaUd.ToUpper(),
                nroCtaDetraccion = detraccionUd,
                ruc = rucUd,
                nombreBanco = bancoUd.ToUpper(),
                nroCtaDeposito = depositoUd,
                nroCtaInterbancaria = interbancariaUd,
                tipoCliente = tipoClienteUd,
                patrocinador = patrocinadorUd,
                upline = uplineUd,
                tipoEstablecimiento = establecimientoUd,
                imagen = imagenUd,
                IdPeruShop = idPeruShop,
                IdPackete = Convert.ToInt32(idDescuento),
                Packete = idPackete,
                FechaPackete = fechaPackete,
                factorComision = factorComision,
                paisTienda = paisTienda,
                Ubigeo = ubigeo
            };

            // For types "07" and "09", the CDR document is updated before the client row is
            // written.
            if (tipoClienteUd == "07" || tipoClienteUd == "09")
            {
                var actDniCDR = Negocios.ClienteLN.getInstance().ActualizarDniCDR(numeroDocUd, idPeruShop);
            }

            // Type "09" alone also resets the favourite establishment tied to that document.
            if (tipoClienteUd == "09")
            {
                var resetearCDRfavorito = Negocios.ClienteLN.getInstance().ResetearEstablecimientoFavorito(numeroDocUd);
            }
            var actCLiente = Negocios.ClienteLN.getInstance().ActualizarCLiente(socio);
            // The new document is written against the client id in the retention, period and
            // commission-period records, so they stay linked to the updated client.
            var actDocumentoRetencion = Negocios.PeriodoLN.getInstance().ActualizarDocumentoRetencion(numeroDocUd, idUd);
            var actCompras = Negocios.PeriodoLN.getInstance().ActualizarDocumentoPeriodo(numeroDocUd, idUd);
            var actCDR = Negocios.PeriodoLN.getInstance().ActualizarDocumentoPeriodoComision(numeroDocUd, idUd);

            // The active commission period and points period are looked up so the upline change
            // applies only to the current periods.
            var idPeriodoCompra = Negocios.PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
            var idPeriodoPuntos = Negocios.PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            // The factor chosen above is written as the upline for this client in both active
            // periods.
            var actCompra = Negocios.PeriodoLN.getInstance().ActualizarUplinePeriodo(factorComision, idUd, idPeriodoPuntos);
            var actuCdr = Negocios.PeriodoLN.getInstance().ActualizarUplinePeriodoComision(factorComision, idUd, idPeriodoCompra);

            // The log entry is stamped with the session user's trimmed document and the server
            // clock moved back by 2 hours 32 minutes.
            string usu = System.Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            var reg = Negocios.ClienteLN.getInstance().RegistroModificaciones(usu.Trim(),
                DateTime.Now.AddHours(-2).AddMinutes(-32), "Actualizar Cliente",
                "idCliente: " + idUd + " Nombre: " + nombresUd + " " + apellidoPatUd + " Documento: " + numeroDocUd);
            return true;
        }

        /*AGREGAR       NUEVO         CLIENTE        */
        [System.Web.Services.WebMethod]
        public static Boolean RegistrarCliente(string numeroDocUd, String usuarioUd, string claveUd, String paisTienda, String nombresUd,
            String apellidoPatUd, String apellidoMatUd, string apodoUd, String fechaNacUd, String sexoUd, String tipoDocUd,
            String correoUd, String telefonoUd, string celularUd, string paisUd, string departamentoUd, String provinciaUd,
            String distritoUd, string direccionUd, string referenciaUd, String detraccionUd, String rucUd, string bancoUd,
            String depositoUd, String interbancariaUd, String tipoClienteUd, string patrocinadorUd, String uplineUd, string establecimientoUd,
            String imagenUd, String fecharegistro, string idPeruShop, string codigoPackete, String ubigeo)
        {
            // Creates the client and then its rows in every period; as in ActualizarCliente, after
            // access passes, the result is always true.
            if (!Autorizado()) return false;
            // Same commission-factor rule as in ActualizarCliente: the sponsor replaces an empty
            // upline only for types "03" and "05".
            string factorComision = "";
            if (uplineUd == "" & (tipoClienteUd == "03" | tipoClienteUd == "05"))
            {
                factorComision = patrocinadorUd;
            }
            else
            {
                factorComision = uplineUd;
            }
            Modelos.Cliente socio = new Modelos.Cliente
            {
                numeroDoc = numeroDocUd,
                usuario = usuarioUd.ToUpper(),
                clave = claveUd,
                nombre = nombresUd.ToUpper(),
                apellidoPat = apellidoPatUd.ToUpper(),
                apellidoMat = apellidoMatUd.ToUpper(),
                apodo = apodoUd.ToUpper(),
                fechaNac = fechaNacUd,
                sexo = sexoUd,
                tipoDoc = tipoDocUd,
                correo = correoUd,
                telefono = telefonoUd,
                celular = celularUd,
                pais = paisUd,
                departamento = departamentoUd,
                provincia = provinciaUd,
                ditrito = distritoUd,
                direccion = direccionUd.ToUpper(),
                referencia = referenciaUd.ToUpper(),
                nroCtaDetraccion = detraccionUd,
                ruc = rucUd,
                nombreBanco = bancoUd.ToUpper(),
                nroCtaDeposito = depositoUd,
                nroCtaInterbancaria = interbancariaUd,
                tipoCliente = tipoClienteUd,
                patrocinador = patrocinadorUd,
                upline = uplineUd,
                tipoEstablecimiento = establecimientoUd,
                imagen = imagenUd,
                FechaRegistro = fecharegistro,
                IdPeruShop = idPeruShop,
                factorComision = factorComision,
                paisTienda = paisTienda,
                Ubigeo = ubigeo
            };

            // The package row carries the chosen package code and uses the registration date as
            // its discount date.
            Modelos.Packete pack = new Modelos.Packete
            {
                Codigo = codigoPackete,
                fechaDescuento = fecharegistro
            };

            int secuencia = 0;
            int pC = 0;
            // Used to find the current CDR period further down; the clock is moved back by 2 hours
            // only, without the extra 32 minutes used in the log stamps.
            var fechaActual = DateTime.Now.AddHours(-2);
            bool flag = false;
            // The client and package are registered before the period lists are read, so the
            // per-period rows below refer to an existing client.
            var regCliente = Negocios.ClienteLN.getInstance().RegistroCliente(socio, pack);
            List<Modelos.Periodo> listIdPeriodo = Negocios.PeriodoLN.getInstance().ListarIdPeriodo();
            List<Modelos.Periodo> listIdPeriodoComision = Negocios.PeriodoLN.getInstance().ListarIdPeriodoComision();

            var usu = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            List<Modelos.Cliente.CDR.PERIODOCDR> ListaPeriodo = Negocios.CdrLN.getInstance().ListaPeriodoCDR();
            var reg = Negocios.ClienteLN.getInstance().RegistroModificaciones(usu.Trim(),
                DateTime.Now.AddHours(-2).AddMinutes(-32), "Actualizar Cliente",
                "Usuario: " + usuarioUd + " Nombre: " + nombresUd + " " + apellidoPatUd + " Documento: " + numeroDocUd);

            // Adds the new client's document, commission factor, type and sponsor to every period
            // returned, past and present alike.
            foreach (Modelos.Periodo idperi in listIdPeriodo)
            {
                Boolean regModalCompras = Negocios.PeriodoLN.getInstance().
                    RegistroClientePeriodoMultiple(numeroDocUd, factorComision, idperi.idPeriodo,
                    tipoClienteUd, patrocinadorUd);
            }
            // For each commission period, four rows are written: the base commission row, the EEUU
            // and Bolivia variants, and a retention row.
            foreach (Modelos.Periodo idperi in listIdPeriodoComision)
            {
                Boolean regModalComision = Negocios.PeriodoLN.getInstance().
                    RegistroClientePeriodoMultipleComision(numeroDocUd, factorComision, patrocinadorUd,
                    idperi.idPeriodoComision, tipoClienteUd);


                Boolean regModalComision_EEUU = Negocios.PeriodoLN.getInstance().
                    RegistroCLientePeriodoMultipleComision_EEUU(numeroDocUd, factorComision, patrocinadorUd,
                    idperi.idPeriodoComision, tipoClienteUd);

                Boolean regModalComision_Bolivia = Negocios.PeriodoLN.getInstance().
                    RegistroCLientePeriodoMultipleComision_Bolivia(numeroDocUd, factorComision, patrocinadorUd,
                    idperi.idPeriodoComision, tipoClienteUd);

                var regRetencionComisionSocio = Negocios.PeriodoLN.getInstance().RegistroSocioRetencionXPeriodo(numeroDocUd, idperi.idPeriodoComision);
            }

            // Types "07" and "09" also get a set of CDR records, all starting at zero or blank
            // values.
            if (tipoClienteUd == "07" || tipoClienteUd == "09")
            {
                // Scans the CDR periods in list order and stops at the first one whose range
                // contains fechaActual; if none matches, secuencia stays 0.
                while (!flag && pC < ListaPeriodo.Count())
                {

                    // Dates must be in "d/M/yyyy" form, or ParseExact throws. The end date parses
                    // to midnight, so any time later on the final day is already outside that
                    // period.
                    DateTime fechaInicioBD = DateTime.ParseExact(ListaPeriodo[pC].FechaInicio, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime fechaFinBD = DateTime.ParseExact(ListaPeriodo[pC].FechaFin, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                    if (fechaActual >= fechaInicioBD && fechaActual <= fechaFinBD)
                    {
                        flag = true;
                        secuencia = ListaPeriodo[pC].IdPeriodo;
                    }
                    pC++;

                }
                // Opening investment record: amount 0, purchase type 0, initial code "01", keyed
                // by the trimmed document.
                Modelos.Cliente.CDR.InversionCDR inv = new Modelos.Cliente.CDR.InversionCDR
                {
                    Fecha = DateTime.Now.AddHours(-2),
                    Monto = 0,
                    DNICDR = numeroDocUd.Trim(),
                    IdInicial = "01",
                    TipoCompra = 0
                };


                // Personal-data row keyed by the document, with every name field left empty.
                Modelos.Cliente.CDR.DatosPersonalesCDR DatoPer = new Modelos.Cliente.CDR.DatosPersonalesCDR
                {
                    DniCDR = numeroDocUd.Trim(),
                    Nombres = "",
                    ApellidoPat = "",
                    ApellidoMat = "",
                    Documento = ""
                };

                var RegDatosPersonales = Negocios.CdrLN.getInstance().RegistrarDatosPersonalesCDR(DatoPer);
                var regInversionCDR = Negocios.CdrLN.getInstance().RegistroInversionCDR(inv);
                var regSeriePV = Negocios.CdrLN.getInstance().RegistroSeriePuntoVenta(numeroDocUd.Trim(), "");

                // Sets the limit to 0.0 with the flag true, and the initial CLC record uses the
                // period sequence found above (0 if none matched).
                var regSD = Negocios.CdrLN.getInstance().RegistroLimiteSD(numeroDocUd.Trim(), 0.0, true);
                var ReginicialCLC = Negocios.CdrLN.getInstance().RegistroInicial_CLC_CDR(secuencia, numeroDocUd.Trim());
                var lineas = Negocios.ProductoLN.getInstance().ListadoLinea_Comision_CDR();

                // Creates one percentage row per commission product line, each starting at 0.00
                // for this document.
                foreach (Modelos.CombosProducto linea in lineas)
                {
                    Modelos.Cliente.CDR porcentajeLinea = new Modelos.Cliente.CDR
                    {
                        IdLinea = linea.idLinea,
                        CDRPS = numeroDocUd.Trim(),
                        Porcentaje = 0.00
                    };
                    var regProcentaje = Negocios.CdrLN.getInstance().RegistroPorcentajeLineaCDR(porcentajeLinea);
                }
            }
            return true;
        }


        /*AGREGAR       NUEVO         CLIENTE        */

        /*METODOS        OBTENER        UBIGEO        */
        [System.Web.Services.WebMethod]
        public static List<Modelos.Pais> GetPais()
        {
            // The identity Select only copies the full country list into a new List; no filter is
            // applied.
            var data = Negocios.PaisLN.getInstance().ListarPais();
            var paises = data.Select(item => item);
            return paises.ToList();
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Departamento> GetDepartamentosByPais(string pais)
        {
            // Loads every department and filters in memory by exact, case-sensitive country code;
            // an unknown code returns an empty list.
            var data = Negocios.DepartamentoLN.getInstance().GetDepartamentos();
            var departamentos = data.Where(item => item.CodigoPais == pais);
            return departamentos.ToList();
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Provincia> GetProvinciaByDepartamento(string departamento)
        {
            // Same in-memory filtering as departments, keyed on the department code.
            var data = Negocios.ProvinciaLN.getInstance().GetProvincia();
            var provincias = data.Where(item => item.CodigoDepartamento == departamento);
            return provincias.ToList();
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Distrito> GetDistritoByProvincia(string provincia)
        {
            // Same in-memory filtering, keyed on the province code.
            var data = Negocios.DistritoLN.getInstance().GetDistrito();
            var distritos = data.Where(item => item.CodigoProvincia == provincia);
            return distritos.ToList();
        }
        /*METODOS        OBTENER        UBGIEO        */


        /*****METODO ELIMINAR CLIENTE*****/
        [System.Web.Services.WebMethod]
        public static Boolean EliminarFilaCliente(string id, int idpaquete, string nombreS, string documentoS)
        {
            // Deletes the client's purchases first and the client row afterwards; true is returned
            // regardless of what EliminarCliente reports.
            if (!Autorizado()) return false;

            // Every ticket listed for the client id is deleted one at a time through
            // EliminarCompraCliente.
            List<Modelos.Compra> listTicket = Negocios.CompraNegocios.getInstance().ListaTicketXCliente(id);
            foreach (Modelos.Compra ticket in listTicket)
            {
                var eliminarClienteCompra = Negocios.CompraNegocios.getInstance().EliminarCompraCliente(ticket.Ticket);
            }
            // idpaquete is passed together with the id, so the business layer receives the
            // client's package along with the removal.
            Boolean eliminar = Negocios.ClienteLN.getInstance().EliminarCliente(id,idpaquete);
            var usu = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // The log records the deletion using the name and document sent by the caller, not
            // values read from the database.
            var reg = Negocios.ClienteLN.getInstance().RegistroModificaciones(usu.Trim(),
                DateTime.Now.AddHours(-2).AddMinutes(-32), "Eliminar Cliente", "idCliente: " + id + 
                " Nombre: " + nombreS + " Documento: " + documentoS);
            return true;
        }
        /*****METODO ELIMNAR CLIENTE*****/

        /*****METODO VALIDAR MISMO DNI PARA NUEVO CLIENTE*****/
        [System.Web.Services.WebMethod]
        public static string EXISTEDNI(string doc)
        {
            // Returns "SI" when a returned record's trimmed document equals the trimmed input
            // exactly (case-sensitive), otherwise "NO"; access denial returns null.
            if (!Autorizado()) return null;
            List<Modelos.Cliente> listaDoc = Negocios.ClienteLN.getInstance().DNIEXISTE(doc);
            if (listaDoc.Any(x => x.numeroDoc.Trim() == doc.ToString().Trim()))
            {
                return "SI";
            }
            else
            {
                return "NO";
            }
        }

        [System.Web.Services.WebMethod]
        public static string VALIDARPATROCINADOR(string patro)
        {
            if (!Autorizado()) return null;
            // Returns the sponsor's trimmed document when the lookup gives a non-empty one, and
            // "NO" when it is the empty string.
            var patrocinador = Negocios.ClienteLN.getInstance().ValidarPatrocinador(patro);
            if (patrocinador.numeroDoc != "")
            {
                return patrocinador.numeroDoc.Trim();
            }
            else
            {
                return "NO";
            }
        }
        /*****METODO VALIDAR MISMO DNI PARA NUEVO CLIENTE*****/

        /*METODO VALIDAR USUARIO*/
        [System.Web.Services.WebMethod]
        public static string EXISTEUSUARIO(string usu)
        {
            // Same "SI"/"NO" contract as EXISTEDNI, comparing the trimmed username exactly.
            if (!Autorizado()) return null;
            List<Modelos.Cliente> listaUsu = Negocios.ClienteLN.getInstance().UsuarioExiste(usu);
            if (listaUsu.Any(x => x.usuario.Trim() == usu.ToString().Trim()))
            {
                return "SI";
            }
            else
            {
                return "NO";
            }
        }
        /*METODO VALIDAR USUARIO*/

        [System.Web.Services.WebMethod]
        public static Boolean EliminarImagen(string imagen)
        {
            // Deletes one file only if its resolved full path lies inside the uploads folder;
            // otherwise, or if no file exists there, it returns false.
            if (!Autorizado()) return false;
            Boolean status = false;
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("~/uploads/"));
            // The prefix always ends in one separator, so a sibling folder whose name merely
            // begins with "uploads" does not pass the StartsWith test.
            string prefijo = carpeta.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, and Combine returns a rooted name unchanged. So
            // "..\\x.png" or an absolute path resolves outside the folder and fails the prefix
            // test. A null name becomes "", which resolves to the folder itself; File.Exists is
            // false for it, so the result is false.
            string pathFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, imagen ?? ""));
            if (!pathFile.StartsWith(prefijo, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (System.IO.File.Exists(pathFile))
            {
                System.IO.File.Delete(pathFile);
                status = true;

            }
            else
            {
                status = false;
            }
            return status;
        }

        //OBTENER LISTA DE PAQUETES
        [System.Web.Services.WebMethod]
        public static List<Modelos.Packete> GetPackete()
        {
            // Returns every package from ListarPacketeGeneral; the identity Select adds no
            // filtering.
            var data = Negocios.PacketeNegocios.getInstance().ListarPacketeGeneral();
            var paquetes = data.Select(item => item);
            return paquetes.ToList();
        }
        //OBTENER LISTA DE PAQUETES

        //COMPRIMIR PS O CI
        [System.Web.Services.WebMethod]
        public static void ComprimirCliente(string documentoC, string tipoClienteC, string idClienteC)
        {
            if (!Autorizado()) return;
            string usur = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // The client's direct members are loaded first; with none, only the client's own
            // record is updated.
            List<Modelos.Cliente.Compresion.Directos> Directos = Negocios.ClienteLN.getInstance().ListarDirectoSocios(documentoC);

            if (Directos.Count > 0)
            {
                // Only the first DocumentoUP entry is used, and it supplies the upline, upline id,
                // sponsor and commission factor given to every direct member.
                List<Modelos.Cliente.Compresion.DocumentoUP> dup = Negocios.ClienteLN.getInstance().ListarDocumentoUP(documentoC);

                foreach (Modelos.Cliente.Compresion.Directos directo in Directos)
                {
                    // Type "01" directs receive the client's upline; all other types get an empty
                    // upline but the same sponsor and commission factor. Both kinds get the same
                    // commission-map update.
                    if (directo.TipoCliente == "01")
                    {
                        var UpMapaCompresion = Negocios.ClienteLN.getInstance().ActualizarMapaRedComisionCompresion(dup[0].Upline, dup[0].IdUpline,
                                                directo.Documento, documentoC);
                        var UpCompresion = Negocios.ClienteLN.getInstance().ActualizarDatos_Directos_Compresion(dup[0].Upline,
                                                dup[0].Patrocinador, dup[0].FactorComision, directo.Documento, documentoC);
                    }
                    else
                    {
                        var UpMapaCompresion = Negocios.ClienteLN.getInstance().ActualizarMapaRedComisionCompresion(dup[0].Upline, dup[0].IdUpline,
                                                directo.Documento, documentoC);
                        var UpCompresion = Negocios.ClienteLN.getInstance().ActualizarDatos_Directos_Compresion("",
                                                dup[0].Patrocinador, dup[0].FactorComision, directo.Documento, documentoC);
                    }
                }

                // Type "01" uses the partner update; every other type uses the consultant/CI
                // update, keyed by idClienteC.
                if (tipoClienteC == "01")
                {
                    var actualizarSocio = Negocios.ClienteLN.getInstance().ActualizarDocumentoSocioComprimido(idClienteC);
                }
                else
                {
                    var actualizarSocio = Negocios.ClienteLN.getInstance().ActualizarDocumento_Consultor_CI_Comprimido(idClienteC);
                }
            }
            else
            {
                // Same type split as above, used when the client has no direct members to move.
                if (tipoClienteC == "01")
                {
                    var actualizarSocio = Negocios.ClienteLN.getInstance().ActualizarDocumentoSocioComprimido(idClienteC);
                }
                else
                {
                    var actualizarSocio = Negocios.ClienteLN.getInstance().ActualizarDocumento_Consultor_CI_Comprimido(idClienteC);
                }
            }
            // Logged in every case after access passes, using the session document read at the
            // start of the method.
            var reg = Negocios.ClienteLN.getInstance().RegistroModificaciones(usur.Trim(),
                DateTime.Now.AddHours(-2).AddMinutes(-32), "Comprimir Cliente", "idCliente: " + idClienteC +
                " Tipo Cl.: " + tipoClienteC + " Documento: " + documentoC);
        }
        //COMPRIMIR PS O CI
    }
}
