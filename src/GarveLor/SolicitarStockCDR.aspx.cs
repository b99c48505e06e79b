/*
 * Serves the stock-request page for clients whose session type is "07". On first load it checks
 * login and terms acceptance and shows the available balance; on every request it fills the
 * payment-type list and disables options by weekday and last-purchase rules. Static page methods
 * feed the client script with product lists, past requests and limit checks. RegistrarStock is the
 * main path: it recomputes the total from server prices, rejects duplicates and over-balance
 * orders, deducts stock, stores the request and its lines, asks the site's PDF service for a
 * document, then hands off to PagoEfectivo or CompletedPayTupay by payment type. All methods share
 * state only through the ASP.NET session (NumDocCliente, Pais, IdCliente, Correo, TipoCliente and
 * others), so login must have filled those keys first.
 */
using Modelos;
using Modelos.Authenticate;
using static Modelos.Cliente.CDR;
using Modelos.TokenPE;
using Modelos.TupayInfo;
using Negocios;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.Script.Serialization;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using static GarveLor.Context.PurchaseContext;
using GarveLor.Context;
using static Negocios.CdrLN;
using static Negocios.ClienteLN;
using static Negocios.ProductoLN;
using System.Text;

namespace GarveLor
{
    public partial class SolicitarStockCDR : System.Web.UI.Page
    {
        /// <summary>
        /// Controls declared in the page markup; ASP.NET assigns them by matching ID, so a control
        /// renamed or removed in the markup leaves its field null at runtime.
        /// </summary>
        protected DropDownList cboTipoPago;
        protected HtmlButton btnModals;
        protected Label txtSaldoComision;
        protected Label txtLineaCredito;
        protected Label txtTotPagar;
        protected Label txtFecha;
        protected Label SD;
        protected HtmlSelect cboProductoCDR;
        protected Label lblNameCDR;
        protected Label lblMontoTo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Authentication, role and terms checks and the balance labels run only on the first
            // GET; on postbacks the labels keep their text through view state.
            if (!IsPostBack)
            {
                // Response.Redirect(string) ends the response, so none of the following lines run
                // for an anonymous user or for a client type other than "07".
                if (!HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
                if (Convert.ToString(Session["TipoCliente"]) != "07") Response.Redirect("Index.aspx");

                var idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
                var aprobacionTerminosCDR = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(idCliente);

                // Only the exact text "NO EXISTE" sends the user to Principal.aspx; any other
                // returned value lets the page continue.
                if (aprobacionTerminosCDR == "NO EXISTE")
                {
                    Response.Redirect("Principal.aspx");
                }

                this.lblNameCDR.Text = Convert.ToString(Session["NombrePS"]).Trim();

                // The balance is looked up with the trimmed session document; the commission label
                // is fixed at zero on this page.
                var saldoDisponibleOK = CdrLN.getInstance().Get_Monto_SD_YW(Convert.ToString(Session["NumDocCliente"]).Trim());
                this.txtLineaCredito.Text = saldoDisponibleOK.ToString();
                this.txtSaldoComision.Text = "0";
            }
            // Runs on postbacks too, so the payment list is rebound and its enabled items are
            // recomputed on every request.
            IniciarLlenadoCombo();

        }

        private void IniciarLlenadoCombo()
        {
            // Last purchase date as text; an empty string means no previous purchase and is
            // treated below as a Sunday.
            var ultimaFechaCompra = CdrLN.getInstance().GetUltimaFechaCompraCDR(Session["NumDocCliente"].ToString());

            var pais = Convert.ToString(HttpContext.Current.Session["Pais"]);

            // Weekday lists for credit-line and emergency purchases; each entry's IDDias is
            // compared as text against a weekday number.
            var numeroDiasLineaCredito = CdrLN.getInstance().ListaDiasActivosLineaCreditoCDR();
            var numeroDiasEmergencia = CdrLN.getInstance().ListaDiasActivosEmergencia();
            var daysComision = CdrLN.getInstance().ListaFechasEvaluacionPedidoCDR();

            // Current time shifted two hours back; RegistrarStock and Validar_SD_2000 use the same
            // offset, so the weekday rules and stored request dates agree.
            DateTime fechaActual = DateTime.Now.AddHours(-2);

            // Example: a last purchase on a Tuesday gives 2; an empty date gives Sunday (0), which
            // the next lines remap to 7.
            int dayUltimaCompra = (int)(ultimaFechaCompra == "" ? DayOfWeek.Sunday : Convert.ToDateTime(ultimaFechaCompra).DayOfWeek);

            int diaActual = (int)fechaActual.DayOfWeek;
            // DayOfWeek numbers Sunday as 0; remapping it gives Monday=1 through Sunday=7, the
            // numbering used in the text comparisons below.
            diaActual = diaActual == 0 ? 7 : diaActual; //domingo
            dayUltimaCompra = dayUltimaCompra == 0 ? 7 : dayUltimaCompra;

            // Counts entries whose IDDias text contains today's digit, so an IDDias of 135 would
            // match on Monday, Wednesday and Friday; 0 means the credit-line types are off today.
            var dayLC = numeroDiasLineaCredito.Count(dias => Convert.ToString(dias.IDDias).Contains(Convert.ToString(diaActual)));
            // Same test as above, but against the weekday of the last purchase instead of today.
            var dayEmergencia = numeroDiasEmergencia.Count(dias => Convert.ToString(dias.IDDias).Contains(dayUltimaCompra.ToString()));

            var productos = CdrLN.getInstance().ListaTipoCompraCDR(pais, Session["NumDocCliente"].ToString());

            cboTipoPago.DataSource = productos;
            cboTipoPago.DataTextField = "Descripcion";
            cboTipoPago.DataValueField = "IDTipoCompra";
            cboTipoPago.DataBind();
            // The placeholder is inserted after DataBind because binding replaces the whole item
            // collection.
            cboTipoPago.Items.Insert(0, new ListItem("SELECCIONE", "0"));

            // When the client's types include 15, none of the day rules apply and every bound
            // option stays enabled.
            var validacionTipoCompra15 = productos.Select(x => x.IDTipoCompra).Contains(15);

            if (!validacionTipoCompra15)
            {
                // Precondition: values 10, 13, 16 and 3 must be among the bound types, because
                // FindByValue returns null for a missing value and setting Enabled would then
                // throw.
                if (dayLC <= 0)
                {
                    cboTipoPago.Items.FindByValue("10").Enabled = false;
                    cboTipoPago.Items.FindByValue("13").Enabled = false;
                    cboTipoPago.Items.FindByValue("16").Enabled = false;
                    cboTipoPago.Items.FindByValue("3").Enabled = false;
                }
                // Emergency types stay enabled only when the last purchase fell on an emergency
                // weekday and is no older than seven days; a purchase nine days ago disables them
                // even on a matching weekday. An empty date short-circuits before
                // Convert.ToDateTime is reached.
                if (dayEmergencia <= 0 || (ultimaFechaCompra == "" || Convert.ToDateTime(ultimaFechaCompra) < fechaActual.AddDays(-7)))
                {
                    cboTipoPago.Items.FindByValue("11").Enabled = false;
                    cboTipoPago.Items.FindByValue("14").Enabled = false;
                    cboTipoPago.Items.FindByValue("17").Enabled = false;
                }
            }
        }

        /// <summary>
        /// Binds the CDR product list to the product select, with NombreProducto as text and
        /// IdProducto as value; unlike ListaProductosCombo it does not vary by country.
        /// </summary>
        private void ListaProductos()
        {
            List<ProductoV2> sampleList;

            sampleList = ProductoLN.getInstance().ListaProductoCDR();

            cboProductoCDR.DataSource = sampleList;
            cboProductoCDR.DataTextField = "NombreProducto";
            cboProductoCDR.DataValueField = "IdProducto";
            cboProductoCDR.DataBind();
        }

        /// <summary>
        /// Shared gate for the page methods below. They are static and are called without the page
        /// lifecycle, so Page_Load's checks have not run; they repeat the client-type check through
        /// Acceso.Admite.
        /// </summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("07");
        }

        /// <summary>
        /// Page method called from client script; being static, it reads all client context from
        /// HttpContext.Current.Session.
        /// </summary>
        [WebMethod]
        public static List<ProductoV2> ListaProductosCombo(string tipoCompra)
        {
            // Unauthorized callers get null, the same value returned on any failure, so the client
            // cannot tell the two apart.
            if (!Autorizado()) return null;
            List<ProductoV2> lista = null;
            try
            {
                var pais = Convert.ToString(HttpContext.Current.Session["Pais"]);

                // Country "01" gets the CDR list; any other country value, including an empty
                // session entry, gets the Bolivia list.
                lista = pais == "01" ? ProductoLN.getInstance().ListaProductoCDR() : ProductoLN.getInstance().ListaProductoCDR_Bolivia();

                // For country "01", product P0383 is offered only with purchase types 2, 11, 14
                // and 17. Type "10" removes it, type "11" keeps it, and other countries always
                // keep it.
                if (tipoCompra != "2" && tipoCompra != "11" && tipoCompra != "14" && tipoCompra != "17" && pais == "01")
                {
                    lista.RemoveAll(x => x.IdProducto == "P0383");
                }
            }
            catch (Exception)
            {
                // Any failure, including a missing session value, yields null rather than an empty
                // list.
                lista = null;
            }
            return lista;
        }

        [WebMethod]
        public static List<ProductoV2> ListarDatosProductosCDR(string IDPRODUCTO)
        {
            if (!Autorizado()) return null;
            List<ProductoV2> lista = null;
            try
            {
                var documentoCDR = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // The lookup uses both the product id and the session client's document, so the
                // same product can return different data per client.
                lista = ProductoLN.getInstance().ListaDatosProductosCDR(IDPRODUCTO, documentoCDR);
            }
            catch (Exception)
            {
                lista = null;
            }
            return lista;
        }
        
        [WebMethod]
        public static List<StockCDR> ListarSolicitudesGeneradas()
        {
            //Lista de Operaciones
            List<StockCDR> lstSolicitudesGeneradas = null;
            //Logica para mostrar las solicitudes de stock generadas
            //En el caso de CDR solo requiero el codigo de DNI que viene de session, el metodo retorna las diferentes solicitudes al igual que sus estados respectivos
            try
            {
                // Convert.ToString turns a missing session entry into an empty string, so Trim
                // does not throw and the lookup runs with an empty document.
                var docIdentidad = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                lstSolicitudesGeneradas = StockLN.getInstance().ListarSolicitudesGeneradas(docIdentidad.Trim());
            }
            catch (Exception)
            {
                lstSolicitudesGeneradas = null;
            }
            return lstSolicitudesGeneradas;//Retorna la lista de solicitudes que se pasa al DataTable
        }

        [WebMethod]
        public static StockCDR.RequestValidacion CantidadPendientesCDR_TipoPago(int TipoPago)
        {
            // Validation amounts are read on every call. Only the first entry is used, and only
            // for country "01"; other countries use a fixed threshold of 5000. For "01" the list
            // must therefore not be empty.
            var monto = CdrLN.getInstance().ListaMontoValidacion_YW();

            var docIdentidad = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            var pais = Convert.ToString(HttpContext.Current.Session["Pais"]);

            var montoValidacion = pais == "01" ? monto[0].Monto : 5000;

            // The pending-request result for this document and payment type goes to the client
            // unchanged in pendientes.
            bool validacion = CdrLN.getInstance().CantidadPendientesCDR_TipoPago(docIdentidad, TipoPago);

            var respuesta = new StockCDR.RequestValidacion();

            respuesta.pendientes = validacion;
            respuesta.montoValidacion = montoValidacion;

            return respuesta;
        }

        [WebMethod]
        public static List<StockCDR.CodigoRespuesta> RegistrarStock(List<StockProductosRegistro> prueba, string TipoPagoS, double montoPagoS, double montoLCS, double montoComisionS, string tipoPagotx)
        {
            int i;
            // The role check reads the session directly rather than calling Autorizado. Every exit
            // returns a list: codigo 3 for rejections and errors, 2 for a stock failure, and 1 for
            // success.
            if (Convert.ToString(HttpContext.Current.Session["TipoCliente"]) == "07" && HttpContext.Current.Request.IsAuthenticated)
            {
                string documentoIdentidad = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                //Generacion de Pedido
                string btnPagoEFC = "";
                string pais = Convert.ToString(HttpContext.Current.Session["Pais"]);
            
                bool estado = true;
                i = 0;

                List<string> codes = new List<string>();
                // The amount sent by the client is discarded and the total is rebuilt from
                // server-side prices, so a browser-side total never reaches the request or the
                // payment.
                montoPagoS = 0;
                //Logica para calcular el monto total AUTOMATIZADO
                while (estado && i < prueba.Count())
                {
                    // Each line adds quantity × unit factor × server price. For example, cantidad
                    // "3", 12 units per presentation and price 2.5 give 90; with type "1" the
                    // factor is 1, giving 7.5. Convert.ToInt32 throws on non-numeric cantidad.
                    montoPagoS += Convert.ToInt32(prueba[i].cantidad) * (TipoPagoS == "1" ? 1 : StockLN.getInstance().UnidadPorPresentacionXProducto(prueba[i].codigo)) * StockLN.getInstance().ObtenerPrecioCdrXIDPP(prueba[i].idProductoPais, documentoIdentidad);
                    codes.Add(prueba[i].codigo);
                    // Counts collected codes that contain the current one as a substring, itself
                    // included, so any count above 1 marks a repeat; a code contained in an
                    // earlier, longer code also counts.
                    int repetition = codes.Count(items => items.Contains(prueba[i].codigo));
                    if (repetition > 1)
                    {
                        estado = false;
                    }
                    i++;
                }

                // Only type "3" is checked against the available balance; a result of 1 rejects
                // the order before any stock is touched.
                int respuesta = TipoPagoS != "3" ? 0 : CdrLN.getInstance().ValidacionMontoPedidoYW(documentoIdentidad, montoPagoS);

                if (respuesta == 1 && TipoPagoS == "3")
                {
                    var codigo = new List<StockCDR.CodigoRespuesta>();
                    codigo.Add(new StockCDR.CodigoRespuesta { codigo = 3, mensaje = "El pedido supera el monto de su Saldo Disponible" });
                    return codigo;
                }

                if (estado)
                {
                    // Payment types 9 and 18 use the client's own document. All other types use a
                    // fixed id chosen by country: "01" gives 99966698, "02" gives 00005874, and
                    // any other country falls back to 99966698.
                    string IdClienteBantotal = TipoPagoS != "9" && TipoPagoS != "18" && pais == "01" ? "99966698" : (TipoPagoS != "9" && TipoPagoS != "18" && pais == "02" ? "00005874" : (TipoPagoS == "9" || TipoPagoS == "18" ? documentoIdentidad : "99966698"));
                    //MOMENTO DE VALIDACIÓN DE PAGOS (VALIDACIÓN STOCK (FORM + EN BASE DE DATOS))

                    //Se verifica si los productos tienen stock, se descuenta la cantidad y la lista devuelve el DNI del cliente correspondiente
                    var ok = CdrLN.getInstance().DescontarStockCDR(prueba, IdClienteBantotal);

                    var listado = new List<StockCDR.CodigoRespuesta>();

                    Cliente cliente;
                    // The session client object must be present. Its apodo is only read after
                    // stock, request and lines are already stored, so a missing object fails at
                    // that point.
                    cliente = (Cliente)HttpContext.Current.Session["ObjCliente"];

                    // DescontarStockCDR returns "1" when stock was deducted; any other text is
                    // sent back as the message with codigo 2, and nothing further is stored.
                    if (ok == "1")
                    {
                        //Se genera el ID del Pedido
                        var idPedido = StockLN.getInstance().GenerarIDSolicitud(documentoIdentidad, DateTime.Now.AddHours(-2).Date.ToShortDateString(), TipoPagoS, montoPagoS);

                        // The PDF name comes from the new request id, so id 1520 gives
                        // YW-1520.pdf; it is recorded before the product lines.
                        StockLN.getInstance().RegistrarPDF_CDR("YW-" + idPedido + ".pdf", Convert.ToInt32(idPedido));

                        var montoTransabono = montoPagoS - montoLCS;
                        var montoComisionTransabono = montoPagoS - montoComisionS;

                        foreach (var item in prueba)
                        {
                            // Same unit factor as in the total: type "1" counts single units, and
                            // other types multiply by units per presentation, so stored quantities
                            // are in units.
                            int resultado = TipoPagoS == "1" ? 1 : (StockLN.getInstance().UnidadPorPresentacionXProducto(item.codigo));

                            StockCDR obj = new StockCDR()
                            {
                                DNICDR = documentoIdentidad.Trim(),
                                IDProducto = item.codigo,
                                IDPS = item.PS,
                                Cantidad = Convert.ToInt32(item.cantidad) * resultado,
                                IDProductoXPais = item.idProductoPais,
                                IdSolicitud = Convert.ToInt32(idPedido)
                            };

                            bool CantProductoSol = StockLN.getInstance().RegistroProductoSolicitud(obj);
                        }

                        // The PDF service call is synchronous; an HTTP error from it throws out of
                        // RegistrarStock before any payment is created.
                        ConsumirWS_PDF(prueba, cliente.apodo.Trim(), montoPagoS.ToString(), tipoPagotx, idPedido);

                        // Types 1, 2 and 9 go to PagoEfectivo, and types 16, 17 and 18 go to
                        // CompletedPayTupay. Any other type creates no payment, so btnPagoEFC
                        // stays empty, which still yields codigo 1 with an empty message.
                        switch (Convert.ToInt32(TipoPagoS))
                        {
                            case 1:
                                btnPagoEFC = PagoEfectivo(documentoIdentidad, montoPagoS, Convert.ToInt32(idPedido));
                                break;
                            case 2:
                                btnPagoEFC = PagoEfectivo(documentoIdentidad, montoPagoS, Convert.ToInt32(idPedido));
                                break;
                            case 9:
                                btnPagoEFC = PagoEfectivo(documentoIdentidad, montoPagoS, Convert.ToInt32(idPedido));
                                break;
                            case 16:
                                btnPagoEFC = CompletedPayTupay(montoPagoS, idPedido);
                                break;
                            case 17:
                                btnPagoEFC = CompletedPayTupay(montoPagoS, idPedido);
                                break;
                            case 18:
                                btnPagoEFC = CompletedPayTupay(montoPagoS, idPedido);
                                break;
                        }
                        // The payment result becomes the success message (for PagoEfectivo, the
                        // CIP URL); only "101" and "102" count as failure. Stock, request and
                        // lines stay stored in both cases.
                        if (btnPagoEFC != "101" && btnPagoEFC != "102")
                        {
                            listado.Add(new StockCDR.CodigoRespuesta
                            {
                                codigo = 1,
                                mensaje = btnPagoEFC
                            });
                        }
                        else
                        {
                            listado.Add(new StockCDR.CodigoRespuesta
                            {
                                codigo = 3,
                                mensaje = "Ocurrió un error inesperado, porfavor vuelva a dar click en Comprar"
                            });
                        }
                    }
                    else
                    {
                        listado.Add(new StockCDR.CodigoRespuesta
                        {
                            codigo = 2,
                            mensaje = ok
                        });
                    }
                    return listado;
                }
                else
                {
                    // Reached only when the loop found a repeated code; nothing has been deducted
                    // or stored at this point.
                    var codigo = new List<StockCDR.CodigoRespuesta>();
                    codigo.Add(new StockCDR.CodigoRespuesta { codigo = 3, mensaje = "Existe un producto duplicado, porfavor verifique su conexión a internet y vuelva a intentarlo nuevamente" });
                    return codigo;
                }
            }
            else
            {
                // Reached when the session is not an authenticated type "07" client.
                var prodsinstk = new List<StockCDR.CodigoRespuesta>();
                prodsinstk.Add(new StockCDR.CodigoRespuesta { codigo = 3, mensaje = "Debe loguearse nuevamente como Yachai Wasi para realizar el pedido" });
                return prodsinstk;
            }
        }

        public static void ConsumirWS_PDF(List<StockProductosRegistro> listaPR, string yachai, string monto, string tipoPedido, string idPedido)
        {
            // The target is the UrlSitio app setting with the ASMX path appended directly, so
            // UrlSitio must end with a slash.
            WebRequest req = WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UrlSitio"] + "Autocompletado.asmx/GenerarPDF");
            req.Method = "POST";
            req.ContentType = "application/json";
            using (var streamWriter = new StreamWriter(req.GetRequestStream()))
            {
                // The anonymous object's member names become the JSON keys, so renaming a
                // parameter of this method changes the payload the service receives.
                var obj = new
                {
                    listaPR,
                    yachai,
                    monto,
                    tipoPedido,
                    idPedido
                };
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
                streamWriter.Write(json);
            }
            // GetResponse throws WebException on an error status; the response body is read to the
            // end and then discarded.
            var httpResponse = (HttpWebResponse)req.GetResponse();
            var result = "";
            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                result = streamReader.ReadToEnd();
            }
        }

        public static void CompraComisiones(int idPedido, double montoPago, int idPeriodo)
        {
        }

        private static string CompletedPayTupay(double monto, string idPedido)
        {
            // Correo and IdCliente must be in the session, since ToString on a missing entry
            // throws; NumDocCliente instead falls back to empty text.
            var documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            var email = HttpContext.Current.Session["Correo"].ToString();
            var idCliente = HttpContext.Current.Session["IdCliente"].ToString();

            var datosCDR = CdrLN.getInstance().ListaDatosPersonalesCDR(documento);
            // Limit row 10 supplies numeroDias; it is multiplied by 60 and sent as text, so 24
            // becomes "1440".
            var finalizacion = FechasLimiteLN.getInstance().ListaLimite(10);
            var numeroDias = finalizacion[0].numeroDias;

            // The amount is rounded to two decimals before the cast, so 150.456 is sent as 150.46;
            // the payer data comes from the first personal-data row.
            var tupayRequest = new DepositRequest()
            {
                Amount = (decimal)Math.Round(monto, 2),
                Expiration = (numeroDias * 60).ToString(),
                Payer = new Payer()
                {
                    DocumentType = "DNI",
                    Document = datosCDR[0].DniCDR,
                    FirstName = datosCDR[0].Nombres,
                    LastName = datosCDR[0].ApellidoPat + " " + datosCDR[0].ApellidoMat,
                    Email = email,
                }
            };

            // PurchaseTupay's string is returned unchanged; RegistrarStock treats "101" and "102"
            // as failure and anything else as success.
            var respuesta = new PurchaseContext().PurchaseTupay(tupayRequest, idPedido, idCliente, numeroDias, documento, true);

            return respuesta;
        }

        //PagoEfectivo
        public static string PagoEfectivo(string documento, double montoPago, int idPedido)
        {
            //GENERACION DE LOS DIAS DE END DATE Y START DATE
            var finalizacion = FechasLimiteLN.getInstance().ListaLimite(4);
            // Personal data comes from the session document, not from the documento argument,
            // which is only stored in the payment record.
            var datosPersonales = CdrLN.getInstance().ListaDatosPersonalesCDR(Convert.ToString(HttpContext.Current.Session["NumDocCliente"]));
            // Limit row 4 gives the validity period, which is added as hours to the start time.
            var numeroDias = finalizacion[0].numeroDias;

            // The start time is converted to the Windows zone SA Pacific Standard Time, which is
            // UTC-05:00 with no daylight saving.
            var dateStart = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time"));
            var dateEnd = dateStart.AddHours(numeroDias);

            //LOS 3 DATOS DE CABEZERA : ID DE INTEGRACION , KEY Y EL TOKEN
            var IdIntegracion = "YOUR_PAGOEFECTIVO_ACCESS_KEY"; //AMBIENTE DE PRODUCCION
            var idServicio = 8434;   //El id del servicio de pagoefectivos
            var key = "YOUR_PAGOEFECTIVO_SECRET_KEY";
            // For this non-UTC value, zzz prints the server's local offset, not the converted
            // zone's. The Replace rewrites only an offset of -03:00, so 14:30:00-03:00 becomes
            // 14:30:00-05:00, and any other offset is left as is.
            var dateStartFormat = Convert.ToString(dateStart.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var dateEndFormat = Convert.ToString(dateEnd.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var idCliente = HttpContext.Current.Session["IdCliente"].ToString();
            var email = HttpContext.Current.Session["Correo"].ToString();
            // The rounded amount's text form follows the thread culture; TextoDecimal then reads
            // it with a comma as the decimal separator.
            decimal monto = TextoDecimal(Convert.ToString(Math.Round(montoPago, 2)));

            //Se genera el codigo de acceso del cliente PagoEfectivo

            var idTokenPE = CompraNegocios.getInstance().getTokenPE(IdIntegracion, Convert.ToString(idServicio), key, dateStartFormat);

            // Body of the GetCIP request. transactionCode ties the payment code to the request id,
            // which is also stored as IdDatos below.
            Data objTokenPE = new Data()
            {
                currency = "PEN",
                amount = monto,
                transactionCode = idPedido.ToString(),
                adminEmail = "pagos.admin@mail.example",
                dateExpiry = dateEndFormat,
                paymentConcept = "Compra CDR",
                additionalData = "Datos adicionales",
                userEmail = email,
                userId = idCliente,
                userName = datosPersonales[0].Nombres,
                userLastName = datosPersonales[0].ApellidoPat + " " + datosPersonales[0].ApellidoMat,
                userUbigeo = "",
                userCountry = "PERU",
                userDocumentType = "DNI",
                userDocumentNumber = datosPersonales[0].Documento,
                userCodeCountry = "+51",
                serviceID = idServicio
            };
            //para consumir el servicio CIP
            var procesoCIP = CompraNegocios.getInstance().GetCIP(objTokenPE, Convert.ToString(idTokenPE));

            //EN CASO LA COMPRA SEA EXITOSA PROCEDEMOS A REGISTRAR EN SOLICITUDPAGOCDR

            var nuevoPagoEf = new DatosPagoEfectivoCDR()
            {
                IdDatos = idPedido,
                DniCDR = documento,
                FechaCreacion = dateStart,
                FechaExpiracion = dateEnd,
                CIP = Convert.ToString(procesoCIP.cip),
                Monto = montoPago,
                CodeStatus = procesoCIP.code
            };

            // There is no try block here, so a failure in the token, CIP or storage call
            // propagates to RegistrarStock; the record is written only after GetCIP has returned.
            CdrLN.getInstance().RegistroDatosPagoEfectivoCDR(nuevoPagoEf);

            // RegistrarStock passes this URL to the client as the success message.
            return procesoCIP.cipURL;
        }

        /// <summary>
        /// Same flow as PagoEfectivo, with two differences. The start time is unconverted server
        /// time, and a credit-line deduction of montoLC is recorded before the payment record.
        /// Failures inside the try return the text "error"; the limit and personal-data lookups
        /// above it are outside the try and still throw.
        /// </summary>
        public static string LineaCPagoEfectivo(string documento, double montoPago, int idPedido, int idPeriodo, double montoLC)
        {
            //GENERACION DE LOS DIAS DE END DATE Y START DATE
            var finalizacion = FechasLimiteLN.getInstance().ListaLimite(4);
            var datosPersonales = CdrLN.getInstance().ListaDatosPersonalesCDR(Convert.ToString(HttpContext.Current.Session["NumDocCliente"]));
            var numeroDias = finalizacion[0].numeroDias;

            // Local server time, so the -03:00 replacement below changes the text only when the
            // server itself runs at that offset.
            var dateStart = DateTime.Now;
            var dateEnd = dateStart.AddHours(numeroDias);

            //LOS 3 DATOS DE CABEZERA : ID DE INTEGRACION , KEY Y EL TOKEN
            var IdIntegracion = "YOUR_PAGOEFECTIVO_ACCESS_KEY"; //AMBIENTE DE PRODUCCION
            var idServicio = 8434;   //El id del servicio de pagoefectivos
            var key = "YOUR_PAGOEFECTIVO_SECRET_KEY";
            var dateStartFormat = Convert.ToString(dateStart.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var dateEndFormat = Convert.ToString(dateEnd.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var idCliente = HttpContext.Current.Session["IdCliente"].ToString();
            var email = HttpContext.Current.Session["Correo"].ToString();
            decimal monto = TextoDecimal(Convert.ToString(Math.Round(montoPago, 2)));

            //Se genera el codigo de acceso del cliente PagoEfectivo
            try
            {
                var idTokenPE = CompraNegocios.getInstance().getTokenPE(IdIntegracion, Convert.ToString(idServicio), key, dateStartFormat);

                Data objTokenPE = new Data()
                {
                    currency = "PEN",
                    amount = monto,
                    transactionCode = idPedido.ToString(),
                    adminEmail = "pagos.admin@mail.example",
                    dateExpiry = dateEndFormat,
                    paymentConcept = "Compra CDR",
                    additionalData = "Datos adicionales",
                    userEmail = email,
                    userId = idCliente,
                    userName = datosPersonales[0].Nombres,
                    userLastName = datosPersonales[0].ApellidoPat + " " + datosPersonales[0].ApellidoMat,
                    userUbigeo = "",
                    userCountry = "PERU",
                    userDocumentType = "DNI",
                    userDocumentNumber = datosPersonales[0].Documento,
                    userCodeCountry = "+51",
                    serviceID = idServicio
                };
                //para consumir el servicio CIP
                var procesoCIP = CompraNegocios.getInstance().GetCIP(objTokenPE, Convert.ToString(idTokenPE));

                //EN CASO PagoEfectivo SEA EXITOSO SE DESCUENTA LA LC Y SE GENERA UN REGISTRO DE LOS COSTOS DE LA COMPRA
                var linea = new SustraccionComisionesLC()
                {
                    IdPeriodo = idPeriodo,
                    IdPedido = idPedido,
                    DniCDR = documento,
                    Fecha = DateTime.Now.AddHours(-2),
                    Monto_General = montoLC,
                    Concepto = "LINEA CREDITO",
                    Descripcion = "Compra con Saldo Disponible - PAGOEFECTIVO",
                };

                // Recorded right after GetCIP, so a CIP failure leaves no deduction; a failure
                // while storing the payment record afterwards leaves the deduction in place.
                var exitoLinea = CdrLN.getInstance().RegistrarSustraccionComisionesLC(linea);

                //EN CASO LA COMPRA SEA EXITOSA PROCEDEMOS A REGISTRAR EN SOLICITUDPAGOCDR

                var nuevoPagoEf = new DatosPagoEfectivoCDR()
                {
                    IdDatos = idPedido, //El ID del pedido siempre será el mismo que el ID de MetodoPago 
                    DniCDR = documento,
                    FechaCreacion = dateStart,
                    FechaExpiracion = dateEnd,
                    CIP = Convert.ToString(procesoCIP.cip),
                    Monto = montoPago,
                    CodeStatus = procesoCIP.code
                };

                CdrLN.getInstance().RegistroDatosPagoEfectivoCDR(nuevoPagoEf);

                return procesoCIP.cipURL;

            }
            catch (Exception)
            {
                return "error";
            }
        }

        /// <summary>
        /// Mirrors LineaCPagoEfectivo, but records montoComision under the COMISIONES concept
        /// instead of the credit line. The deduction and payment record are written in the same
        /// order, and failures inside the try also return "error".
        /// </summary>
        public static string ComisionesPagoEfectivo(string documento, double montoPago, int idPedido, int idPeriodo, double montoComision)
        {
            //GENERACION DE LOS DIAS DE END DATE Y START DATE
            var finalizacion = FechasLimiteLN.getInstance().ListaLimite(4);
            var datosPersonales = CdrLN.getInstance().ListaDatosPersonalesCDR(Convert.ToString(HttpContext.Current.Session["NumDocCliente"]));
            var numeroDias = finalizacion[0].numeroDias;

            var dateStart = DateTime.Now;
            var dateEnd = dateStart.AddHours(numeroDias);

            //LOS 3 DATOS DE CABEZERA : ID DE INTEGRACION , KEY Y EL TOKEN
            var IdIntegracion = "YOUR_PAGOEFECTIVO_ACCESS_KEY"; //AMBIENTE DE PRODUCCION
            var idServicio = 8434;   //El id del servicio de pagoefectivos
            var key = "YOUR_PAGOEFECTIVO_SECRET_KEY";
            var dateStartFormat = Convert.ToString(dateStart.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var dateEndFormat = Convert.ToString(dateEnd.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            var idCliente = HttpContext.Current.Session["IdCliente"].ToString();
            var email = HttpContext.Current.Session["Correo"].ToString();
            // Nombres and Apellidos_Full must be in the session, because ToString on a missing
            // entry throws before the try block is entered.
            var Nombres = HttpContext.Current.Session["Nombres"].ToString();
            var Apellidos = HttpContext.Current.Session["Apellidos_Full"].ToString();
            decimal monto = TextoDecimal(Convert.ToString(Math.Round(montoPago, 2)));

            //Se genera el codigo de acceso del cliente PagoEfectivo
            try
            {
                var idTokenPE = CompraNegocios.getInstance().getTokenPE(IdIntegracion, Convert.ToString(idServicio), key, dateStartFormat);

                Data objTokenPE = new Data()
                {
                    currency = "PEN",
                    amount = monto,
                    transactionCode = idPedido.ToString(),
                    adminEmail = "pagos.admin@mail.example",
                    dateExpiry = dateEndFormat,
                    paymentConcept = "Compra CDR",
                    additionalData = "Datos adicionales",
                    userEmail = email,
                    userId = idCliente,
                    userName = datosPersonales[0].Nombres,
                    userLastName = datosPersonales[0].ApellidoPat + " " + datosPersonales[0].ApellidoMat,
                    userUbigeo = "",
                    userCountry = "PERU",
                    userDocumentType = "DNI",
                    userDocumentNumber = datosPersonales[0].Documento,
                    userCodeCountry = "+51",
                    serviceID = idServicio
                };
                //para consumir el servicio CIP
                var procesoCIP = CompraNegocios.getInstance().GetCIP(objTokenPE, Convert.ToString(idTokenPE));

                //EN CASO PagoEfectivo SEA EXITOSO SE DESCUENTA LA LC Y SE GENERA UN REGISTRO DE LOS COSTOS DE LA COMPRA
                var linea = new SustraccionComisionesLC()
                {
                    IdPeriodo = idPeriodo,
                    IdPedido = idPedido,
                    DniCDR = documento,
                    Fecha = DateTime.Now.AddHours(-2),
                    Monto_General = montoComision,
                    Concepto = "COMISIONES",
                    Descripcion = "Compra con Saldo Comisiones - PAGOEFECTIVO",
                };

                // The deduction is dated two hours behind server time, like the request dates in
                // RegistrarStock.
                var exitoLinea = CdrLN.getInstance().RegistrarSustraccionComisionesLC(linea);

                //EN CASO LA COMPRA SEA EXITOSA PROCEDEMOS A REGISTRAR EN SOLICITUDPAGOCDR

                var nuevoPagoEf = new DatosPagoEfectivoCDR()
                {
                    IdDatos = idPedido, //El ID del pedido siempre será el mismo que el ID de MetodoPago 
                    DniCDR = documento,
                    FechaCreacion = dateStart,
                    FechaExpiracion = dateEnd,
                    CIP = Convert.ToString(procesoCIP.cip),
                    Monto = montoPago,
                    CodeStatus = procesoCIP.code
                };

                CdrLN.getInstance().RegistroDatosPagoEfectivoCDR(nuevoPagoEf);

                return procesoCIP.cipURL;

            }
            catch (Exception)
            {
                return "error";
            }
        }

        /// <summary>
        /// Parses with a comma as the decimal separator and a period as the group separator, so
        /// "1.234,56" gives 1234.56 and "12,5" gives 12.5. decimal.Parse throws FormatException for
        /// text it cannot read.
        /// </summary>
        public static decimal TextoDecimal(string numero)
        {
            CultureInfo cultureInfo = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            cultureInfo.NumberFormat.NumberDecimalSeparator = ",";
            cultureInfo.NumberFormat.NumberGroupSeparator = ".";
            decimal value = decimal.Parse(numero, cultureInfo);
            return value;
        }

        /// <summary>
        /// Builds a plain-text UTF-8 notice naming the session's NombrePS and sends it over SMTP on
        /// port 25 with fixed credentials; recipients are set only as CC and BCC.
        /// </summary>
        public static void EnviarCorreo()
        {
            bool correoExito = true;
            string respuesta;

            string nombreCDR = Convert.ToString(HttpContext.Current.Session["NombrePS"]);

            System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
            mail.CC.Add(new MailAddress("supervisor.cdr@corp.example"));
            mail.Bcc.Add(new MailAddress("vouchers.archivo@mail.example"));
            mail.From = new MailAddress("vouchers@shop.example", "Tienda Voucher", System.Text.Encoding.UTF8);
            mail.Subject = "Nuevo pedido de " + nombreCDR;
            mail.SubjectEncoding = System.Text.Encoding.UTF8;
            mail.Body = "Un nuevo pedido ha sido ingresado, porfavor acceda a la plataforma para poder aprobar la solicitud de " + nombreCDR;
            mail.BodyEncoding = System.Text.Encoding.UTF8;
            mail.IsBodyHtml = false;
            SmtpClient client = new SmtpClient("shop.example", 25);
            client.Credentials = new System.Net.NetworkCredential("vouchers@shop.example", "YOUR_SMTP_PASSWORD");
            client.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
            try
            {
                client.Send(mail);
            }
            catch (System.Net.Mail.SmtpException ex)
            {
                correoExito = false;
                respuesta = ex.Message.ToString();
            }

        }


        //VALIDACION PARA VISUALIZAR LOS PRODUCTOS DENTRO DEL PEDIDO
        [WebMethod]
        public static List<StockCDR> ListarProductosxSolicitud(string idSolicitud)
        {
            // Convert.ToInt32 runs outside the try, so non-numeric text throws out of the method,
            // while null becomes 0.
            int idSol = Convert.ToInt32(idSolicitud);//Id de la Solicitud
            List<StockCDR> lstPedido = null;
            try
            {
                // Acceso.PedidoPropio gates access by request id; a rejection returns null, the
                // same value as an exception.
                if (!Acceso.PedidoPropio(idSol)) return null;
                lstPedido = StockLN.getInstance().ListarProductosxSolicitud(idSol);//Lista de Los productos que están dentro del Pedido
            }
            catch (Exception)
            {
                lstPedido = null;
            }
            return lstPedido;
        }

        [WebMethod]
        public static bool ValidarLimiteSD(double montoPagoS, double montoSD)
        {
            bool respuesta = false;
            var docIdentidad = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            // Both lookups use the session document, and the limit list must have at least one
            // row.
            var limiteSD = CdrLN.getInstance().ListaLimite_DNICDR(docIdentidad);
            var calculoInversionCDR = CdrLN.getInstance().CalculoInversionCDR(docIdentidad);

            // With Limite 100 and an investment of 1500, the cap is (1 + 1) × 1500 = 3000.
            double limite = (1 + ((limiteSD[0].Limite) / 100)) * calculoInversionCDR;

            // Estado picks the cap. When false, the order must fit montoSD as sent by the caller;
            // when true, it must fit the computed cap. For example, Estado true, cap 3000 and an
            // order of 2800 give true.
            respuesta = ((!limiteSD[0].Estado && montoPagoS <= montoSD) || (limiteSD[0].Estado && montoPagoS <= limite)) ? true : false;
            return respuesta;
        }

        [WebMethod]
        public static bool Validar_SD_2000(double montoPagoS)
        {
            bool respuesta = false;

            var montoValidacion = CdrLN.getInstance().ListaMontoValidacion_YW();

            var pais = Convert.ToString(HttpContext.Current.Session["Pais"]);
            var docIdentidad = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

            // Outside country "01" the threshold is 0, so any positive weekly total returns true.
            var montoS_D = pais == "01" ? montoValidacion[0].Monto : 0;

            DateTime fechaActual = DateTime.Now.AddHours(-2);
            int diaSemana = (int)fechaActual.DayOfWeek;
            diaSemana = diaSemana == 0 ? 7 : diaSemana; //Domingo
            // Offset back to Monday: Wednesday (3) gives -2 and Sunday (7) gives -6, so the window
            // always starts on the Monday of the current week.
            int restaInicio = 1 - diaSemana;//Lunes

            DateTime fechaInicio = fechaActual.AddDays(restaInicio);
            // The window ends on the next Monday. Both ends are sent as short date strings, so the
            // time of day is dropped and the format follows the thread culture.
            DateTime fechaFin = fechaInicio.AddDays(7);

            var monto = CdrLN.getInstance().CalculoAdicionalCDR_Fecha(docIdentidad, fechaInicio.ToShortDateString(), fechaFin.ToShortDateString());

            // True means this week's purchases plus this order exceed the threshold. With
            // threshold 2000, 1500 already bought this week and an order of 600, 2100 > 2000 gives
            // true.
            respuesta = (montoPagoS + monto) > montoS_D ? true : false;
            return respuesta;
        }
    }
}
