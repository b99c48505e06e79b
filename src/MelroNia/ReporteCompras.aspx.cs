/*
 * Backs a page that lists purchases and their lines and lets a small fixed group of signed-in
 * users edit, return, delete or resend a purchase. Page_Load guards the page itself, and every
 * static page method that reads or changes purchase data repeats the same test through Autorizado.
 * Read methods hand straight through to the CompraNegocios and DetalleCompraNegocios singletons
 * and turn any exception into null. Each change writes a record through
 * ClienteLN.RegistroModificaciones, keyed by the session's NumDocCliente. Resending rebuilds the
 * order through ObtenerIdopCompra, which expands product codes into rows, posts them to the
 * UrlPedidos endpoint and keeps the reply as the new IDOP. NuevoCIP asks a payment service for a
 * fresh payment code and stores it with its dates.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using Modelos;
using Negocios;
using System.Web.Services;

using static MelroNia.MetodosComunes;
namespace MelroNia
{
    public partial class ReporteCompras : System.Web.UI.Page
    {
        /// <summary>
        /// Gatekeeper for the rendered page: it runs three session checks in sequence, and the
        /// first one that fails sends the browser elsewhere. The page methods below are called
        /// without this method ever running, which is why Autorizado exists.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // The checks run only on the first request for the page; postbacks from an already
            // admitted user are not checked again here.
            if (!Page.IsPostBack)
            {
                // Response.Redirect with a single argument ends the response by throwing
                // ThreadAbortException, so once a redirect fires the checks after it never
                // execute.
                if (!HttpContext.Current.Request.IsAuthenticated)
                {

                    Response.Redirect("Login.aspx");
                }
                // Convert.ToString turns a missing session value into an empty string, which is
                // not "10", so a session that has no TipoCliente at all is sent to Index.aspx
                // rather than failing.
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                // Only the seven listed document numbers get through, compared exactly with no
                // trimming, so a stored value with surrounding spaces is redirected. Adding or
                // removing a user means changing this list and the argument list in Autorizado
                // together, or the page and its methods will disagree.
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "10000002" && Convert.ToString(Session["NumDocCliente"]) != "10000003" &&
                    Convert.ToString(Session["NumDocCliente"]) != "10000004" && Convert.ToString(Session["NumDocCliente"]) != "10000005" && Convert.ToString(Session["NumDocCliente"]) != "10000006" && Convert.ToString(Session["NumDocCliente"]) != "10000007")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // The arguments repeat the customer type and the seven document numbers from
            // Page_Load; keep both lists identical when either changes.
            return GarveLor.Acceso.Admite("10", "10000001", "10000002", "10000003", "10000004", "10000005", "10000006", "10000007");
        }

        protected void btnValidarEstado_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Writes a string as a UTF-8 request body. The length is set from the byte count rather
        /// than the character count, so text with accented characters (two bytes each in UTF-8)
        /// still gets the right Content-Length.
        /// </summary>
        private void WriteContent(HttpWebRequest request, string body)
        {
            Encoding encoding = Encoding.UTF8;
            // HttpWebRequest requires ContentLength to be set before GetRequestStream is called;
            // setting it afterwards raises an exception.
            request.ContentLength = encoding.GetByteCount(body);
            // Disposing the request stream at the end of the using block completes the body, so
            // the request can be sent once the block exits.
            using (Stream requestStream = request.GetRequestStream())
            {
                byte[] buffer = encoding.GetBytes(body);
                requestStream.Write(buffer, 0, buffer.Length);
                requestStream.Flush();
            }
        }

        #region PaginaInicio
        /// <summary>
        /// Page method returning every purchase; the list is serialized to JSON for the browser. A
        /// null result means either that the caller failed Autorizado or that the business call
        /// threw, and the client cannot tell the two apart.
        /// </summary>
        [WebMethod]
        public static List<Compra> ListarCompraGeneral()
        {
            // Unauthorized callers get null rather than an error, the same value a failed query
            // produces.
            if (!Autorizado()) return null;
            List<Compra> list = null;
            try
            {
                list = CompraNegocios.getInstance().ListaComprasGeneral();
            }
            catch (Exception ex)
            {
                // Any exception from the business layer is swallowed here; the exception itself is
                // discarded and only null reaches the page.
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Same as ListarCompraGeneral but restricted to a date range. fecha1 and fecha2 are passed
        /// on as the raw strings the client sent, so their format is whatever
        /// ListaComprasGeneralFiltrado expects; nothing is parsed or validated here.
        /// </summary>
        [WebMethod]
        public static List<Compra> ListarCompraGeneralFiltrado(string fecha1, string fecha2)
        {
            if (!Autorizado()) return null;
            List<Compra> list = null;
            try
            {
                // A malformed date only shows up if the business layer throws, and then the catch
                // below turns it into a null result.
                list = CompraNegocios.getInstance().ListaComprasGeneralFiltrado(fecha1, fecha2);
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }
        #endregion - fin 

        /// <summary>
        /// Returns the lines of one purchase identified by id, with the same null-on-refusal and
        /// null-on-failure behaviour as the listing methods.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaDetalleComprasGeneral(string id)
        {
            if (!Autorizado()) return null;
            List<DetalleCompra> list = null;
            try
            {
                // The id string goes to the business layer unchanged.
                list = DetalleCompraNegocios.getInstance().ListaDetalleCompraGeneral(id);
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Supplies the list of purchase types for the page's edit form. It does not call
        /// Autorizado, unlike the methods above, and returns null when the business call throws.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaTipoCompraDetalle()
        {
            List<DetalleCompra> list = null;
            try
            {
                list = DetalleCompraNegocios.getInstance().ListaTipoCompraDetalle();
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Supplies the payment types for the edit form, with the same shape as
        /// ListaTipoCompraDetalle: no Autorizado call and null on any exception.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaTipoPagoDetalle()
        {
            List<DetalleCompra> list = null;
            try
            {
                list = DetalleCompraNegocios.getInstance().ListaTipoPagoDetalle();
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Supplies the dispatch options for the edit form; no Autorizado call, and any exception
        /// becomes null.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaDespachoDetalle()
        {
            List<DetalleCompra> list = null;
            try
            {
                list = DetalleCompraNegocios.getInstance().ListaDespachoDetalle();
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Supplies the purchase states for the edit form; no Autorizado call, and any exception
        /// becomes null.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaEstadoDetalle()
        {
            List<DetalleCompra> list = null;
            try
            {
                list = DetalleCompraNegocios.getInstance().ListaEstadoDetalle();
            }
            catch (Exception ex)
            {
                list = null;
            }

            return list;
        }

        /// <summary>
        /// Takes every field of an edited purchase as a string, converts them to the DetalleCompra
        /// types, saves through the business layer and then writes a change record. There is no try
        /// block, so a value that fails to convert throws straight back to the caller before
        /// anything is saved or logged.
        /// </summary>
        [WebMethod]
        public static bool ActualizarCompraDetalle(string ticketCom1, string montoPagarCom1, string montoComisionCom1, string puntosTotalCom1,
            string montoTotalCom1, string fechaCom1, string cantidadProdCom1, string idopCom1, string idtipoCom1, string tipoCom1,
            string tipoPagoCom1, string estadoCom1, string despachoCom1)
    {
        if (!Autorizado()) return false;
        // Convert.ToDateTime parses with the server's current culture, so the client must send the
        // date in a form that culture accepts; for example "31/12/2023" parses under a day-first
        // culture but throws under a month-first one.
        DateTime fecha = Convert.ToDateTime(fechaCom1);
        // In a custom format string "/" stands for the current culture's date separator, so the
        // stored text is "2023/12/31" only when that separator is a slash; under a culture that
        // uses "-" it becomes "2023-12-31".
        string fechaString = fecha.ToString("yyyy/MM/dd");
        montoPagarCom1 = montoPagarCom1.Replace(".", ",");
        montoComisionCom1 = montoComisionCom1.Replace(".", ",");
        puntosTotalCom1 = puntosTotalCom1.Replace(".", ",");
        montoTotalCom1 = montoTotalCom1.Replace(".", ",");

        // estadoCom1 and cantidadProdCom1 go through Convert.ToInt32, so they must be whole
        // numbers; a value such as "2.0" throws FormatException before the save runs.
        DetalleCompra detalleComp = new DetalleCompra
        {
            TicketCOM = ticketCom1,
            MontoPagarCOM = Convert.ToDouble(montoPagarCom1),
            MontoComisionCOM = Convert.ToDouble(montoComisionCom1),
            PuntosTotalCOM = Convert.ToDouble(puntosTotalCom1),
            MontoTotalCOM = Convert.ToDouble(montoTotalCom1),
            FechaCOM = fechaString,
            CantidadCOM = Convert.ToInt32(cantidadProdCom1),
            IdopCOM = idopCom1,
            idTipoCompra = idtipoCom1,
            nombreTipoCom = tipoCom1,
            idTipoPago = tipoPagoCom1,
            idEstado = Convert.ToInt32(estadoCom1),
            idDespacho = despachoCom1
        };
        // The save happens before the change record is written, so a failed save that throws
        // leaves no log entry.
        bool resultado = DetalleCompraNegocios.getInstance().ActualizarCompraDetalle(detalleComp);

        #region Registro Logs modificación
        // The log entry is attributed to the user in the session, not to the owner of the
        // purchase. A missing session value becomes an empty string, and Trim then gives an empty
        // document number.
        string numDocSessionT = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
        ClienteLN objClienteT = ClienteLN.getInstance();
        string numDocT = numDocSessionT.Trim();
        bool modificacionT;

        // The logged time is the server clock moved back by two hours and thirty-two minutes. The
        // amount in the text is montoPagarCom1 after the dot-to-comma switch above, so a payment
        // sent as "12.50" is logged as "Monto: 12,50".
        modificacionT = objClienteT.RegistroModificaciones(numDocT, DateTime.Now.AddHours(-2).AddMinutes(-32), "Actualizar Compra", "IDOP: " + idopCom1 + " Monto: " + montoPagarCom1.Trim()
            + " TipoPagoS: " + tipoPagoCom1.Trim());
        #endregion

        return true;
    }

        /// <summary>
        /// Hands the ticket to the DetalleCompraNegocios method of the same name as the edit
        /// method, but through its single-string overload, then logs the action under the session
        /// user.
        /// </summary>
        [WebMethod]
        public static bool RetornarCompra(string ticketS)
        {
            if (!Autorizado()) return false;
            try
            {

                // Uses the one-argument overload of ActualizarCompraDetalle; what it changes for
                // the ticket is decided in the business layer.
                bool resultado = DetalleCompraNegocios.getInstance().ActualizarCompraDetalle(ticketS);

                #region Registro Logs modificación
                string numDocSessionT = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                ClienteLN objClienteT = ClienteLN.getInstance();
                string numDocT = numDocSessionT.Trim();
                bool modificacionT;

                // The change record holds only the ticket, with the same
                // two-hour-thirty-two-minute shift on the timestamp as the other logs in this
                // page.
                modificacionT = objClienteT.RegistroModificaciones(numDocT, DateTime.Now.AddHours(-2).AddMinutes(-32), "Retornar Compra", "Ticket: " + ticketS);

                #endregion

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends an existing purchase again to the order service and stores the IDOP it returns.
        /// The result is the new IDOP, or an empty string when no purchase matches the ticket; any
        /// failure is rethrown to the caller.
        /// </summary>
        [WebMethod]
        public static string ReenviarCompra(string ticketS)
        {
            if (!Autorizado()) return "";
            string respuesta = "";
            try
            {
                // Only the first row of this list is used further down; it supplies the customer,
                // dispatch, payment and invoice data for the resend.
                List<Compra> comprasTicket = CompraNegocios.getInstance().ListaCompraDatosxTicket(ticketS);

                #region Registro Logs modificación
                // The change record is written before the ticket is checked and before the order
                // is sent, so a resend attempt is logged even when no purchase is found or the
                // order service later fails.
                string numDocSessionT1 = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                ClienteLN objClienteT1 = ClienteLN.getInstance();
                string numDocT1 = numDocSessionT1.Trim();
                bool modificacionT1;

                modificacionT1 = objClienteT1.RegistroModificaciones(numDocT1, DateTime.Now.AddHours(-2).AddMinutes(-32), "Reenviar Compra", "Ticket: " + ticketS);

                #endregion

                // An unknown ticket skips the whole resend and leaves respuesta empty.
                if (comprasTicket.Count > 0)
                {
                    // ObtenerPaqueteSocio's result is used from position 12 onwards below, so it
                    // must be at least 12 characters long; anything shorter makes Substring throw
                    // ArgumentOutOfRangeException.
                    string paqueteS = ClienteLN.getInstance().ObtenerPaqueteSocio(comprasTicket[0].DNICliente);
                    // The delivery note is fetched only for the two dispatch values named here,
                    // compared after trimming; every other dispatch contributes an empty string.
                    var deliveryNote =  comprasTicket[0].Despacho.Trim() == "DeliveryCovina" || comprasTicket[0].Despacho.Trim() == "VtaDirectaCovina" ? CompraNegocios.getInstance().GetDataDeliveryForNote(ticketS).aditionalNote : "";
                    // The note reads "Ticket: <ticket> <package text from character 12> - <NotaPS>
                    // - <delivery note>". With a 20-character package string, Substring(12, 8)
                    // keeps its last 8 characters.
                    var note = "Ticket: " + ticketS +" "+ paqueteS.Substring(12, paqueteS.Length - 12) + " - " + comprasTicket[0].NotaPS + " - " + deliveryNote;
                    // These lines, not the stored totals, become the product rows that
                    // ObtenerIdopCompra builds and sends.
                    List<DetalleCompra> listaDetalleCompra = DetalleCompraNegocios.getInstance().ListaDetalleCompraDelCliente(ticketS);
                    // The three empty strings fill the dir, ubi and ref form fields, so a resend
                    // always goes out with those left blank.
                    string idopN = ObtenerIdopCompra(comprasTicket[0].DNICliente, comprasTicket[0].Despacho.Trim(),
                        comprasTicket[0].NombreCliente, comprasTicket[0].DireccionCliente, note, "", "", "",
                        listaDetalleCompra, comprasTicket[0].TipoPago, comprasTicket[0].BRAND, comprasTicket[0].Ruc,
                        comprasTicket[0].Comprobante, comprasTicket[0].CIP, comprasTicket[0].DireccionRUC, comprasTicket[0].tipoCliente);
                    // The IDOP returned by the order service is stored against the ticket only
                    // after the post succeeds; if ObtenerIdopCompra throws, neither this update
                    // nor the send-date update runs.
                    bool actualizarPS = CompraNegocios.getInstance().ActualizarIdopYEstadoCompra(ticketS, idopN);
                    // The send time is the server clock moved back two hours, which differs from
                    // the log timestamps above, where thirty-two minutes are also taken off.
                    CompraNegocios.getInstance().ActualizarFecha_Envio_PS(ticketS, DateTime.Now.AddHours(-2));
                    // The raw response body from the order service is what the browser receives.
                    respuesta = idopN;
                }

            }
            catch (Exception ex)
            {
                respuesta = "";
                throw ex;
            }
            return respuesta;
        }

        /// <summary>
        /// Creates a new payment code for a ticket: it reads a time limit, converts the current
        /// time to a fixed zone, gets a token, asks for the code and saves it with its dates. The
        /// result is the code as text, an empty string when the service reports an error field, and
        /// any exception is rethrown.
        /// </summary>
        [WebMethod]
        public static string NuevoCIP(string ticketS)
        {
            if (!Autorizado()) return "";
            string resultado = "";
            try
            {
                // Row 0 of ListaLimite(3) must exist; an empty list makes limiteList[0] throw, and
                // the catch below rethrows it.
                List<LimiteDias> limiteList = FechasLimiteLN.getInstance().ListaLimite(3);
                List<Compra.NuevoCIP> comprasTicket = CompraNegocios.getInstance().ListaDatosNuevoCIP(ticketS);

                // numeroDias is applied further down with AddHours, so the value is taken as a
                // number of hours; for example 48 gives an expiry 48 hours after the current time.
                int numDias = limiteList[0].numeroDias;
                // SA Pacific Standard Time is the Windows zone id for UTC-05:00 without daylight
                // saving, so ahora is the current wall-clock time there, whatever zone the server
                // runs in.
                DateTime ahora = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time"));
                // fechaVencimiento keeps the same converted clock as ahora, so both the time sent
                // to the service and the stored dates are in that UTC-05:00 wall time.
                DateTime fechaVencimiento = ahora.AddHours(numDias);
                // These three values are handed to getTokenPE together with the current time to
                // obtain the token used for GetCIP.
                string urlPEGetToken = "YOUR_PAGOEFECTIVO_ACCESS_KEY";
                string servicio = "YOUR_PAGOEFECTIVO_SERVICE_ID";
                string merchatPE = "YOUR_PAGOEFECTIVO_SECRET_KEY";
                // The time returned by ConvertTime has an unspecified Kind, so "zzz" prints the
                // server machine's own offset, not the zone's. The Replace only takes effect when
                // that offset is -03:00, turning "2024-01-05T10:00:00-03:00" into "...-05:00"; on
                // a server at any other offset the string keeps the server's offset unchanged.
                string fechaActualPE = Convert.ToString(ahora.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
                string fechaExpiracionPE = Convert.ToString(fechaVencimiento.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
                // Math.Round on a decimal without a mode rounds half to even, so 10.125 becomes
                // 10.12 and 10.135 becomes 10.14. The rounded value is both the amount sent and
                // the amount stored.
                decimal montoPE = Math.Round(comprasTicket[0].MontoAPagar, 2);

                //obtener token
                object token = CompraNegocios.getInstance().getTokenPE(urlPEGetToken, servicio, merchatPE, fechaActualPE);
                //Datos user and transaction tokenPE
                Modelos.Authenticate.Data objDataPETokenRequest = new Modelos.Authenticate.Data
                {
                    currency = "PEN",
                    amount = montoPE,
                    transactionCode = ticketS,
                    adminEmail = "pagos@tienda.example",
                    dateExpiry = fechaExpiracionPE,
                    paymentConcept = "Nuevo CIP",
                    additionalData = "datos adicionales",
                    userEmail = comprasTicket[0].Correo,
                    userId = comprasTicket[0].IdCliente,
                    userName = comprasTicket[0].Nombres,
                    userLastName = comprasTicket[0].Apellidos,
                    userUbigeo = "",
                    userCountry = "PERU",
                    userDocumentType = "DNI",
                    userDocumentNumber = comprasTicket[0].Documento,
                    userCodeCountry = "+51",
                    serviceID = 0
                };

                // The token is passed on as text; its form is whatever getTokenPE returned.
                Modelos.TokenPE.GetObjects objAutProcess = CompraNegocios.getInstance().GetCIP(objDataPETokenRequest, Convert.ToString(token));
                // A non-empty field in the reply is taken as a failure: nothing is saved and the
                // caller gets an empty string instead of an exception.
                if (!string.IsNullOrEmpty(objAutProcess.field)) return "";

                //Registro cip generado
                Modelos.DatosPagoEfectivo pagoEfectivoData = new Modelos.DatosPagoEfectivo
                {
                    Ticket = ticketS,
                    FechaCreacion = ahora,
                    FechaExpiracion = fechaVencimiento,
                    CIP = Convert.ToString(objAutProcess.cip),
                    Monto = Convert.ToDouble(montoPE),
                    CodeStatus = objAutProcess.code
                };
                // The stored creation and expiry dates are the same values used to build the
                // request, so the database record matches what the service was sent.
                CompraNegocios.getInstance().ActualizarDatosPagoEfectivo(pagoEfectivoData);

                // The returned code is the cip from the service reply turned into text, the same
                // text stored in the CIP column above.
                resultado = objAutProcess.cip.ToString();

            }
            catch (Exception ex)
            {
                resultado = "";
                throw ex;
            }

            return resultado;
        }

        /// <summary>
        /// Deletes a purchase in three steps in a fixed order: put its products back into stock,
        /// write the change record, then delete. An exception at any step stops the later steps and
        /// is rethrown, so a failure during the delete leaves stock already increased and the log
        /// already written.
        /// </summary>
        [WebMethod]
        public static bool EliminarCompra(string ticketS, string idopS, string nombreS, string montoS, string tipoPagoS)
        {
            if (!Autorizado()) return false;


            try
            {
                // Read before any work is done so that the change record is attributed to the user
                // in the session.
                string numDocSessionT = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);


                // Must run before EliminarCompraCliente, since it reads the ticket's products to
                // know what to put back. Its return value is always true, so it carries no success
                // information.
                bool stockDevuelto = RecuperarStock(ticketS);


                #region Registro Logs modificación
                ClienteLN objClienteT = ClienteLN.getInstance();
                string numDocT = numDocSessionT.Trim();
                bool modificacionT;

                // The logged name, amount and payment type come from the client's arguments,
                // trimmed, not from the stored purchase; each of them must be non-null or Trim
                // throws before the delete is reached.
                modificacionT = objClienteT.RegistroModificaciones(numDocT, DateTime.Now.AddHours(-2).AddMinutes(-32), "Eliminar Compra", "IDOP: " + idopS.Trim() + " Nombre: " + nombreS.Trim()
                    + " Monto: " + montoS.Trim() + " TipoPagoS: " + tipoPagoS.Trim());

                #endregion



                // The method's result is exactly what EliminarCompraCliente reports.
                bool resultado = CompraNegocios.getInstance().EliminarCompraCliente(ticketS);


                return resultado;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Adds each product of a ticket back to the stock of the location it was dispatched from.
        /// It returns true in every case; an exception from either list or from IncrementarStock
        /// propagates to EliminarCompra.
        /// </summary>
        private static bool RecuperarStock(string ticket)
        {

            // Each returned row carries the product, quantity and the Despacho value used to pick
            // the stock location.
            List<Compra> detalleCompra = CompraNegocios.getInstance().ListarProductosxTicket(ticket);
            // Loaded once, before the loop, so every product line is matched against the same
            // snapshot of locations.
            List<StockCDR> listaCDRStock = StockLN.getInstance().ListarCDRStock();


            foreach (var item in detalleCompra)
            {
                // A line is matched to the first location whose CDRPS equals its Despacho after
                // trimming both, and that location's trimmed DNICDR is used. With no match
                // FirstOrDefault gives null, and null is what IncrementarStock receives for that
                // line. A null CDRPS or Despacho makes Trim throw.
                string dniCDR = listaCDRStock.Where(c => c.CDRPS.Trim() == item.Despacho.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();

                // Each line adds its own Cantidad; two lines for the same product and location
                // each add their quantity, and the per-line result is not checked before moving
                // on.
                bool resultado = StockLN.getInstance().IncrementarStock(dniCDR, item.IdProductoPais, item.Cantidad);
            }

            // Reached only when every line was processed without an exception.
            return true;
        }

        #region Codigos Php


        /// <summary>
        /// Turns purchase lines into product rows, posts them with customer and payment data to the
        /// UrlPedidos endpoint and returns the response body as the IDOP. Each row is a list of
        /// seven strings: product code, quantity, unit price with two decimals and a dot, a line
        /// label, a fixed "0", the product code again, and the traspasoo flag. Some codes expand
        /// into several component rows; any other code becomes a single row.
        /// </summary>
        private static string ObtenerIdopCompra(string dniComprador, string local, string nombreEnvia, string direccionComprador, string not,
            string dir, string ubi,
            string refe, List<DetalleCompra> listaDetalleCompra, string FormaPago, string brand, string rucS, string comprobanteS,
            string CIP, string DireccionRUC, string tipoCliente)
        {
            // Collects the rows in the order the purchase lines are visited; it is serialized to a
            // JSON array of string arrays after the loop.
            List<List<string>> listaIdPrducto = new List<List<string>>();
            List<ProductoV2> listaPS = ProductoLN.getInstance().ListaIdopXNombre();

            var idopS = "8989898";
            var pagadoTarj = "";
            var tipoFormaPago = "";
            var pagado = "0";
            var lineaSend = 100;
            // Payment mapping: "01" gives DEPOSITO, "02" or "05" give EFECTIVO, "03" with brand
            // "visa" gives POSVISA, "03" with "mastercard" gives POSMC, and everything else gives
            // ECOMERCIO, including "03" with any other brand. The brand comparison is
            // case-sensitive, so "VISA" also falls through to ECOMERCIO.
            tipoFormaPago = FormaPago == "01" ? "DEPOSITO" : FormaPago == "02" | FormaPago == "05" ? "EFECTIVO" : FormaPago == "03" && brand == "visa" ? "POSVISA" : FormaPago == "03" && brand == "mastercard" ? "POSMC" : "ECOMERCIO";
            // pagado is "1" only for payment types "03", "04" and "10"; all other types, including
            // "01" and "02", send "0".
            pagado = FormaPago == "03" | FormaPago == "04" | FormaPago == "10" ? "1" : "0";

            #region antes de guardar consultado Web Service PS
            try
            {
                // Each purchase line is handled by exactly one branch, chosen by
                // IdProductoPeruShop, and adds one or more rows.
                foreach (Modelos.DetalleCompra c in listaDetalleCompra)
                {
                    // These three values are declared inside the loop, so every purchase line
                    // starts with quantity 0, traspasoo "0" and a zero amount; a flag set for one
                    // line never carries over to the next.
                    int cantidadAcompletar = 0;
                    string traspasoo = "0";
                    double importeregalo = 0.00;
                    double totalreal = 0;
                    // This code always sends two fixed-price rows: the first for CantiPS units at
                    // 6.00, the second for twice CantiPS at 7.00. PrecioPS is not read, so the
                    // line's own price has no effect on what is sent.
                    if (c.IdProductoPeruShop == "110038")
                    {
                        totalreal = 6.00;
                        List<string> producto1 = new List<string>();
                        producto1.Add("2069");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        // ToString("F2") uses the current culture and may give "6,00"; replacing
                        // the comma makes the value "6.00" in every culture, which is the form
                        // every price in the rows uses.
                        producto1.Add(totalreal.ToString("F2").Replace(",", "."));
                        producto1.Add("1");
                        producto1.Add("0");
                        producto1.Add("2069");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                        // For CantiPS 3 the second row asks for 6 units.
                        cantidadAcompletar = c.CantiPS * 2;
                        double montooot = 7;
                        List<string> producto2 = new List<string>();
                        producto2.Add("108683");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("2");
                        producto2.Add("0");
                        producto2.Add("108683");
                        producto2.Add(traspasoo);
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0001")
                    {
                        // Branches of this shape send CantiPS times a fixed factor as quantity and
                        // spread the line total over it. With factor 12, CantiPS 2 and PrecioPS
                        // 24.00, the quantity is 24, the total 48.00 and the unit price 2.00, so
                        // quantity times price gives back the line total. The same holds for
                        // factors 50, 20, 10, 6, 3 and 2 used below.
                        cantidadAcompletar = c.CantiPS * 12;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        // totalreal is a double and cantidadAcompletar an int, so this is
                        // floating-point division. When CantiPS is 0 the quantity is 0, the result
                        // is NaN and the price string becomes "NaN".
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110107");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("3");
                        producto1.Add("0");
                        producto1.Add("110107");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0002")
                    {
                        cantidadAcompletar = c.CantiPS * 50;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("109949");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("4");
                        producto1.Add("0");
                        producto1.Add("109949");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0003")
                    {
                        cantidadAcompletar = c.CantiPS * 50;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("109948");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("5");
                        producto1.Add("0");
                        producto1.Add("109948");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0004")
                    {
                        // Branches of this shape send a fixed quantity whatever CantiPS is, and
                        // divide only PrecioPS by it. PrecioPS 0.10 over 2 gives 0.05, which meets
                        // the 0.05 limit below and sets traspasoo to "1".
                        cantidadAcompletar = 2;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        // The limit is 0.05 for codes "0004" to "0012" and 0.06 for "0013" to
                        // "0016"; a unit price exactly at the limit still sets the flag.
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("94");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("6");
                        producto1.Add("0");
                        producto1.Add("94");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0005")
                    {
                        cantidadAcompletar = 3;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("94");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("7");
                        producto1.Add("0");
                        producto1.Add("94");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0006")
                    {
                        cantidadAcompletar = 5;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("94");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("8");
                        producto1.Add("0");
                        producto1.Add("94");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0007")
                    {
                        cantidadAcompletar = 5;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("8606");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("9");
                        producto1.Add("0");
                        producto1.Add("8606");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0008")
                    {
                        cantidadAcompletar = 10;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("8606");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("10");
                        producto1.Add("0");
                        producto1.Add("8606");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0009")
                    {
                        // Same total-over-quantity shape as the branch for "0001", with factor 20.
                        cantidadAcompletar = c.CantiPS * 20;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("109645");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("11");
                        producto1.Add("0");
                        producto1.Add("109645");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0010")
                    {
                        cantidadAcompletar = c.CantiPS * 10;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("109645");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("12");
                        producto1.Add("0");
                        producto1.Add("109645");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0011")
                    {
                        cantidadAcompletar = 1;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("110208");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("13");
                        producto1.Add("0");
                        producto1.Add("110208");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0012")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .05)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("110208");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("14");
                        producto1.Add("0");
                        producto1.Add("110208");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0013")
                    {
                        // Fixed quantity of 2 divided into PrecioPS, as in the branches above,
                        // with a limit of 0.06: PrecioPS 0.12 gives 0.06 and sets the flag.
                        cantidadAcompletar = 2;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .06)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("110249");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("15");
                        producto1.Add("0");
                        producto1.Add("110249");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0014")
                    {
                        cantidadAcompletar = 1;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .06)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("110249");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("16");
                        producto1.Add("0");
                        producto1.Add("110249");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0015")
                    {
                        cantidadAcompletar = 1;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .06)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("109986");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("17");
                        producto1.Add("0");
                        producto1.Add("109986");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0016")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .06)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("109986");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("18");
                        producto1.Add("0");
                        producto1.Add("109986");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0017")
                    {
                        // Codes "0017" to "0019" ignore both CantiPS and PrecioPS: they send two
                        // rows with fixed quantities (1 and 2, 2 and 4, 4 and 8) at 0.05 each,
                        // both flagged "1".
                        totalreal = 0.05;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110301");
                        producto1.Add(Convert.ToString(1));
                        producto1.Add(totalreal.ToString("F2").Replace(",", "."));
                        producto1.Add("19");
                        producto1.Add("0");
                        producto1.Add("110301");
                        producto1.Add("1");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("327");
                        producto2.Add(Convert.ToString(2));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("20");
                        producto2.Add("0");
                        producto2.Add("327");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0018")
                    {
                        totalreal = 0.05;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110301");
                        producto1.Add(Convert.ToString(2));
                        producto1.Add(totalreal.ToString("F2").Replace(",", "."));
                        producto1.Add("21");
                        producto1.Add("0");
                        producto1.Add("110301");
                        producto1.Add("1");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("327");
                        producto2.Add(Convert.ToString(4));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("22");
                        producto2.Add("0");
                        producto2.Add("327");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0019")
                    {
                        totalreal = 0.05;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110301");
                        producto1.Add(Convert.ToString(4));
                        producto1.Add(totalreal.ToString("F2").Replace(",", "."));
                        producto1.Add("23");
                        producto1.Add("0");
                        producto1.Add("110301");
                        producto1.Add("1");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("327");
                        producto2.Add(Convert.ToString(8));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("24");
                        producto2.Add("0");
                        producto2.Add("327");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0020")
                    {
                        cantidadAcompletar = c.CantiPS * 3;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("47");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("25");
                        producto1.Add("0");
                        producto1.Add("47");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0021")
                    {

                        // Splits the line into two rows that each carry CantiPS units at half of
                        // PrecioPS. With PrecioPS 10.00 and CantiPS 3, each row is 3 units at
                        // 5.00, and 15.00 plus 15.00 gives back the 30.00 total.
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("255");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("26");
                        producto1.Add("0");
                        producto1.Add("255");
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);

                        int cantidadAcompletar1 = c.CantiPS * 2;
                        double totalreal1 = (c.PrecioPS * c.CantiPS);
                        double importeregalo1 = totalreal1 / cantidadAcompletar1;
                        List<string> producto21 = new List<string>();
                        producto21.Add("256");
                        producto21.Add(Convert.ToString(c.CantiPS));
                        producto21.Add(importeregalo1.ToString("F2").Replace(",", "."));
                        producto21.Add("27");
                        producto21.Add("0");
                        producto21.Add("256");
                        producto21.Add("0");
                        listaIdPrducto.Add(producto21);
                    }
                    else if (c.IdProductoPeruShop == "0022")
                    {
                        cantidadAcompletar = c.CantiPS * 6;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("6295");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("28");
                        producto1.Add("0");
                        producto1.Add("6295");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0023")
                    {
                        // Codes "0023", "0026", "0032" and "0039" send the line at its own
                        // quantity and price, followed by a second row with the same quantity at
                        // 0.05 and the flag "1".
                        List<string> producto1 = new List<string>();
                        producto1.Add("110242");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(c.PrecioPS.ToString("F2").Replace(",", "."));
                        producto1.Add("29");
                        producto1.Add("0");
                        producto1.Add("110242");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        // The second row's price never depends on PrecioPS.
                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("6063");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("30");
                        producto2.Add("0");
                        producto2.Add("6063");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0024")
                    {
                        cantidadAcompletar = c.CantiPS * 6;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("6295");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("31");
                        producto1.Add("0");
                        producto1.Add("6295");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0025")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = c.PrecioPS / cantidadAcompletar;
                        if (importeregalo <= .06)
                        {
                            traspasoo = "1";
                        }
                        List<string> producto1 = new List<string>();
                        producto1.Add("110324");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("32");
                        producto1.Add("0");
                        producto1.Add("110324");
                        producto1.Add("1");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0026")
                    {
                        List<string> producto1 = new List<string>();
                        producto1.Add("110245");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(c.PrecioPS.ToString("F2").Replace(",", "."));
                        producto1.Add("33");
                        producto1.Add("0");
                        producto1.Add("110245");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("110342");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("34");
                        producto2.Add("0");
                        producto2.Add("110342");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0027")
                    {
                        // Expands into ten rows with per-unit quantities 2, 2, 2, 3, 1, 2, 1, 3, 2
                        // and 1, which add up to 19, the divisor below.
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        // Dividing by CantiPS times 19 makes the ten rows add back to the line
                        // total. With CantiPS 1 and PrecioPS 95.00 every row is priced 5.00, and
                        // the 19 units come to 95.00.
                        importeregalo = totalreal / (c.CantiPS * 19);
                        List<string> producto1 = new List<string>();
                        producto1.Add("110245");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("35");
                        producto1.Add("0");
                        producto1.Add("110245");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        int cantidadAcompletar1 = c.CantiPS * 2;
                        List<string> producto2 = new List<string>();
                        producto2.Add("328");
                        producto2.Add(Convert.ToString(cantidadAcompletar1));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("36");
                        producto2.Add("0");
                        producto2.Add("328");
                        producto2.Add("0");
                        listaIdPrducto.Add(producto2);

                        int cantidadAcompletar2 = c.CantiPS * 2;
                        List<string> producto3 = new List<string>();
                        producto3.Add("1750");
                        producto3.Add(Convert.ToString(cantidadAcompletar2));
                        producto3.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto3.Add("37");
                        producto3.Add("0");
                        producto3.Add("1750");
                        producto3.Add("0");
                        listaIdPrducto.Add(producto3);

                        int cantidadAcompletar3 = c.CantiPS * 3;
                        List<string> producto4 = new List<string>();
                        producto4.Add("47");
                        producto4.Add(Convert.ToString(cantidadAcompletar3));
                        producto4.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto4.Add("38");
                        producto4.Add("0");
                        producto4.Add("47");
                        producto4.Add("0");
                        listaIdPrducto.Add(producto4);

                        int cantidadAcompletar4 = c.CantiPS;
                        List<string> producto5 = new List<string>();
                        producto5.Add("35");
                        producto5.Add(Convert.ToString(cantidadAcompletar4));
                        producto5.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto5.Add("39");
                        producto5.Add("0");
                        producto5.Add("35");
                        producto5.Add("0");
                        listaIdPrducto.Add(producto5);

                        int cantidadAcompletar5 = c.CantiPS * 2;
                        List<string> producto6 = new List<string>();
                        producto6.Add("107");
                        producto6.Add(Convert.ToString(cantidadAcompletar5));
                        producto6.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto6.Add("40");
                        producto6.Add("0");
                        producto6.Add("107");
                        producto6.Add("0");
                        listaIdPrducto.Add(producto6);

                        int cantidadAcompletar6 = c.CantiPS;
                        List<string> producto7 = new List<string>();
                        producto7.Add("69");
                        producto7.Add(Convert.ToString(cantidadAcompletar6));
                        producto7.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto7.Add("41");
                        producto7.Add("0");
                        producto7.Add("69");
                        producto7.Add("0");
                        listaIdPrducto.Add(producto7);

                        int cantidadAcompletar7 = c.CantiPS * 3;
                        List<string> producto8 = new List<string>();
                        producto8.Add("269");
                        producto8.Add(Convert.ToString(cantidadAcompletar7));
                        producto8.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto8.Add("42");
                        producto8.Add("0");
                        producto8.Add("269");
                        producto8.Add("0");
                        listaIdPrducto.Add(producto8);

                        int cantidadAcompletar8 = c.CantiPS * 2;
                        List<string> producto9 = new List<string>();
                        producto9.Add("6");
                        producto9.Add(Convert.ToString(cantidadAcompletar8));
                        producto9.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto9.Add("43");
                        producto9.Add("0");
                        producto9.Add("6");
                        producto9.Add("0");
                        listaIdPrducto.Add(producto9);

                        int cantidadAcompletar9 = c.CantiPS;
                        List<string> producto10 = new List<string>();
                        producto10.Add("81");
                        producto10.Add(Convert.ToString(cantidadAcompletar9));
                        producto10.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto10.Add("44");
                        producto10.Add("0");
                        producto10.Add("81");
                        producto10.Add("0");
                        listaIdPrducto.Add(producto10);
                    }
                    else if (c.IdProductoPeruShop == "0028")
                    {
                        // Expands into seven rows with per-unit quantities 2, 2, 2, 2, 2, 3 and 2,
                        // which add up to 15, the divisor below.
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        // With CantiPS 2 and PrecioPS 45.00 the total is 90.00, and 90.00 divided
                        // by 30 gives 3.00 per unit, across 30 units.
                        importeregalo = totalreal / (c.CantiPS * 15);
                        List<string> producto1 = new List<string>();
                        producto1.Add("110245");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("45");
                        producto1.Add("0");
                        producto1.Add("110245");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        int cantidadAcompletar1 = c.CantiPS * 2;
                        List<string> producto2 = new List<string>();
                        producto2.Add("108954");
                        producto2.Add(Convert.ToString(cantidadAcompletar1));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("46");
                        producto2.Add("0");
                        producto2.Add("108954");
                        producto2.Add("0");
                        listaIdPrducto.Add(producto2);

                        int cantidadAcompletar2 = c.CantiPS * 2;
                        List<string> producto3 = new List<string>();
                        producto3.Add("110242");
                        producto3.Add(Convert.ToString(cantidadAcompletar2));
                        producto3.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto3.Add("47");
                        producto3.Add("0");
                        producto3.Add("110242");
                        producto3.Add("0");
                        listaIdPrducto.Add(producto3);

                        int cantidadAcompletar3 = c.CantiPS * 2;
                        List<string> producto4 = new List<string>();
                        producto4.Add("47");
                        producto4.Add(Convert.ToString(cantidadAcompletar3));
                        producto4.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto4.Add("48");
                        producto4.Add("0");
                        producto4.Add("47");
                        producto4.Add("0");
                        listaIdPrducto.Add(producto4);

                        int cantidadAcompletar4 = c.CantiPS * 2;
                        List<string> producto5 = new List<string>();
                        producto5.Add("311");
                        producto5.Add(Convert.ToString(cantidadAcompletar4));
                        producto5.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto5.Add("49");
                        producto5.Add("0");
                        producto5.Add("311");
                        producto5.Add("0");
                        listaIdPrducto.Add(producto5);

                        int cantidadAcompletar5 = c.CantiPS * 3;
                        List<string> producto6 = new List<string>();
                        producto6.Add("21");
                        producto6.Add(Convert.ToString(cantidadAcompletar5));
                        producto6.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto6.Add("50");
                        producto6.Add("0");
                        producto6.Add("21");
                        producto6.Add("0");
                        listaIdPrducto.Add(producto6);

                        int cantidadAcompletar6 = c.CantiPS * 2;
                        List<string> producto7 = new List<string>();
                        producto7.Add("35");
                        producto7.Add(Convert.ToString(cantidadAcompletar6));
                        producto7.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto7.Add("51");
                        producto7.Add("0");
                        producto7.Add("35");
                        producto7.Add("0");
                        listaIdPrducto.Add(producto7);

                    }
                    else if (c.IdProductoPeruShop == "0029")
                    {
                        // The first row is CantiPS times 2 at half of PrecioPS, so it alone
                        // carries the line total; the second row adds CantiPS units at 0.05
                        // flagged "1".
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("108954");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("52");
                        producto1.Add("0");
                        producto1.Add("108954");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);


                        // This row's amount is added on top of the line total rather than taken
                        // out of it.
                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("311");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("53");
                        producto2.Add("0");
                        producto2.Add("311");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0030")
                    {
                        // Branches of this shape send one row with a fixed quantity at 0.05
                        // flagged "1", whatever CantiPS and PrecioPS are; for this code 3 units at
                        // 0.05.
                        cantidadAcompletar = 3;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("87");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("53");
                        producto2.Add("0");
                        producto2.Add("87");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0031")
                    {
                        cantidadAcompletar = 5;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("87");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("54");
                        producto2.Add("0");
                        producto2.Add("87");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);

                    }
                    else if (c.IdProductoPeruShop == "0032")
                    {
                        List<string> producto1 = new List<string>();
                        producto1.Add("110239");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(c.PrecioPS.ToString("F2").Replace(",", "."));
                        producto1.Add("55");
                        producto1.Add("0");
                        producto1.Add("110239");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("110395");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("56");
                        producto2.Add("0");
                        producto2.Add("110395");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0033")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110393");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("57");
                        producto2.Add("0");
                        producto2.Add("110393");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0034")
                    {
                        cantidadAcompletar = 4;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110393");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("58");
                        producto2.Add("0");
                        producto2.Add("110393");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0035")
                    {
                        cantidadAcompletar = 6;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110393");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("59");
                        producto2.Add("0");
                        producto2.Add("110393");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0036")
                    {
                        // Total spread over twice CantiPS; with CantiPS 1 and PrecioPS 8.00 the
                        // row is 2 units at 4.00.
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110243");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("60");
                        producto1.Add("0");
                        producto1.Add("110243");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0037")
                    {
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110100");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("61");
                        producto1.Add("0");
                        producto1.Add("110100");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0038")
                    {
                        cantidadAcompletar = c.CantiPS * 3;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("24");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("62");
                        producto1.Add("0");
                        producto1.Add("24");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0039")
                    {
                        List<string> producto1 = new List<string>();
                        producto1.Add("110241");
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(c.PrecioPS.ToString("F2").Replace(",", "."));
                        producto1.Add("63");
                        producto1.Add("0");
                        producto1.Add("110241");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110415");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("64");
                        producto2.Add("0");
                        producto2.Add("110415");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0040")
                    {
                        cantidadAcompletar = 1;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110397");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("65");
                        producto2.Add("0");
                        producto2.Add("110397");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0041")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110397");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("66");
                        producto2.Add("0");
                        producto2.Add("110397");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0042")
                    {
                        // Total spread over three times CantiPS; with CantiPS 2 and PrecioPS 9.00
                        // the row is 6 units at 3.00.
                        cantidadAcompletar = c.CantiPS * 3;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("269");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("67");
                        producto1.Add("0");
                        producto1.Add("269");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else if (c.IdProductoPeruShop == "0043")
                    {
                        cantidadAcompletar = c.CantiPS * 2;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("110240");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("68");
                        producto1.Add("0");
                        producto1.Add("110240");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);

                        double montooot = 0.05;

                        List<string> producto2 = new List<string>();
                        producto2.Add("110191");
                        producto2.Add(Convert.ToString(c.CantiPS));
                        producto2.Add(montooot.ToString("F2").Replace(",", "."));
                        producto2.Add("69");
                        producto2.Add("0");
                        producto2.Add("110191");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0044")
                    {
                        cantidadAcompletar = 1;
                        importeregalo = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("110301");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("70");
                        producto2.Add("0");
                        producto2.Add("110301");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0045")
                    {
                        cantidadAcompletar = 2;
                        importeregalo = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("110301");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("71");
                        producto2.Add("0");
                        producto2.Add("110301");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0046")
                    {
                        cantidadAcompletar = 4;
                        importeregalo = 0.05;
                        List<string> producto2 = new List<string>();
                        producto2.Add("110301");
                        producto2.Add(Convert.ToString(cantidadAcompletar));
                        producto2.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto2.Add("72");
                        producto2.Add("0");
                        producto2.Add("110301");
                        producto2.Add("1");
                        listaIdPrducto.Add(producto2);
                    }
                    else if (c.IdProductoPeruShop == "0047")
                    {
                        // Total spread over twenty times CantiPS, like the branch for "0009"; with
                        // CantiPS 1 and PrecioPS 10.00 the row is 20 units at 0.50.
                        cantidadAcompletar = c.CantiPS * 20;
                        totalreal = (c.PrecioPS * c.CantiPS);
                        importeregalo = totalreal / cantidadAcompletar;
                        List<string> producto1 = new List<string>();
                        producto1.Add("109645");
                        producto1.Add(Convert.ToString(cantidadAcompletar));
                        producto1.Add(importeregalo.ToString("F2").Replace(",", "."));
                        producto1.Add("73");
                        producto1.Add("0");
                        producto1.Add("109645");
                        producto1.Add("0");
                        listaIdPrducto.Add(producto1);
                    }
                    else
                    {
                        // Any code not handled above is sent as it is, one row with its own
                        // quantity. The line label is empty unless the line's LineaSend is one of
                        // the three values tested below.
                        var lineaA = "";

                        // lineaSend starts at 100 for each call and is shared by every line, so
                        // the first matching line is labelled "101", the next "102", and so on;
                        // non-matching lines in between do not use up a number.
                        if (c.LineaSend == "05" | c.LineaSend == "02" | c.LineaSend == "01")
                        {
                            lineaSend++;
                            lineaA = Convert.ToString(lineaSend);
                        }
                        // A price of 0.06 or less is replaced by 0.05 and flagged "1": 0.06 is
                        // sent as 0.05, while 0.07 is sent unchanged at its own value.
                        if (c.PrecioPS <= .06)
                        {
                            traspasoo = "1";
                            totalreal = .05;
                        }
                        else
                        {
                            totalreal = c.PrecioPS;
                        }

                        // Row in the same seven-field layout as the component rows, with the
                        // purchase line's own code in the first and sixth positions.
                        List<string> producto1 = new List<string>();
                        producto1.Add(c.IdProductoPeruShop);
                        producto1.Add(Convert.ToString(c.CantiPS));
                        producto1.Add(totalreal.ToString("F2").Replace(",", "."));
                        producto1.Add(lineaA);
                        producto1.Add("0");
                        producto1.Add(c.IdProductoPeruShop);
                        producto1.Add(traspasoo);
                        listaIdPrducto.Add(producto1);
                    }
                }
                // Serializes to an array of string arrays, for example
                // [["2069","1","6.00","1","0","2069","0"], ...], which is sent as the prod form
                // field.
                string FinalJson = JsonConvert.SerializeObject(listaIdPrducto);
                // Only the exact value "Boleta" uses the buyer's DNI; any other comprobante uses
                // the RUC. A null RUC then makes dni.Trim() below throw.
                var dni = comprobanteS == "Boleta" ? dniComprador : rucS;
                // Computed on every call, but the result is only sent when FormaPago is not "01".
                var idruc = ObtenerIdRUC(dni, comprobanteS, nombreEnvia, direccionComprador, DireccionRUC);
                var idpuntov = ObtenerIdPuntoVenta(local, comprobanteS);
                // Customer type "11" selects the VENTADIRECTA channel; all other customer types go
                // out as RED.
                var fpago = (tipoCliente == "11") ? "VENTADIRECTA" : "RED";
                // "1" for customer type "11" or the DeliveryCovina dispatch, otherwise "2". It is
                // sent as the comprobante field, while the tipo field below is always the fixed
                // "2".
                var tipo = (tipoCliente == "11" || local == "DeliveryCovina") ? "1" : "2";

                #region Enviar pedido a ventas directas
                // The endpoint comes from the UrlPedidos application setting; if the setting is
                // absent the URL is null and UploadValues throws before anything is sent.
                string url = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];
                var myWebClient = new WebClient();
                // The key names make up the contract with the order service; renaming one changes
                // what the service receives. razon and dir_ruc carry the sender name and buyer
                // address, not the DireccionRUC argument.
                var pars = new NameValueCollection();
                pars.Add("a", "pCatalogo");
                pars.Add("canal", fpago);
                pars.Add("tipo", "2");
                pars.Add("fpago", tipoFormaPago);
                pars.Add("pagado", pagado);
                pars.Add("ruc", dni.Trim());
                pars.Add("local", local);
                pars.Add("localorg", local);
                pars.Add("razon", nombreEnvia);
                pars.Add("dir_ruc", direccionComprador);
                pars.Add("log", "Multinivel");
                pars.Add("not", not);
                pars.Add("delivery", "0");
                pars.Add("dir", dir);
                pars.Add("ubi", ubi);
                pars.Add("ref", refe);
                pars.Add("moneda", "PEN");
                pars.Add("prod", FinalJson);
                // Payment type "01" leaves out the comprobante, point-of-sale, idruc and fpagodet
                // fields entirely rather than sending them empty.
                if (FormaPago != "01")
                {
                    pars.Add("comprobante", tipo);
                    pars.Add("idpuntov", idpuntov);
                    pars.Add("idruc", idruc);
                    pars.Add("fpagodet", CIP);
                }


                // UploadValues sends the collection as a form-encoded POST and blocks until the
                // whole response body has been read.
                byte[] responseBytes = myWebClient.UploadValues(url, "POST", pars);
                string responserequest = Encoding.UTF8.GetString(responseBytes);

                // The body is taken as the IDOP exactly as received, with no trimming or parsing,
                // so any whitespace or error text the service returns is stored and shown as the
                // IDOP.
                idopS = responserequest;
                #endregion
            }
            catch (WebException ex)
            {
                // The cast gives null when the failure produced no HTTP response, such as a
                // timeout or name lookup failure; in that case the status is not ProtocolError and
                // the block below is skipped.
                System.Net.HttpWebResponse resp = ex.Response as HttpWebResponse;
                // ProtocolError means the server did answer but with a non-success status, so a
                // response with a status code and body is available to read.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    string content = ReadContent(resp);
                    WebResponse response = new WebResponse
                    {
                        StatusCode = resp.StatusCode,
                        StatusDescription = resp.StatusDescription,
                        Content = content,
                    };
                }
                // A bare throw rethrows the original WebException with its stack trace, so
                // ReenviarCompra stops before saving any IDOP.
                throw;
            }
            #endregion

            // Reached only when the post succeeded, so the returned value is always the service's
            // response body.
            return idopS;
        }
        #endregion
    }
}
