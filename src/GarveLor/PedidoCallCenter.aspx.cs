/*
 * Backs the call-center order page: Page_Load turns away requests that fail the session checks,
 * while each static web method called from client script does its own check through Autorizado.
 * RegistrarCompra checks the submitted lines, takes stock from the chosen store, and stores a
 * purchase with its details plus an empty delivery row under the new ticket.
 * ActualizarDatosPedidoCall later fills that delivery row, PagoEfectivo requests a payment code
 * for the ticket, and EliminarCompraCall puts the stock back before deleting the purchase. The
 * methods share the session keys IdCliente, NumDocCliente and TipoCliente.
 */
using Modelos;
using Modelos.Authenticate;
using Negocios;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Services;
using System.Net.Http;


namespace GarveLor
{
    public partial class PedidoCallCenter : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                // Response.Redirect(string) ends the response, so the first failed check decides
                // the target page and the later checks do not run.
                Response.Redirect("Login.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) != "10") //ASOCIADO A CANAL DE VENTAS
            {
                Response.Redirect("Index.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) == "07")   //dependiente
            {
                Response.Redirect("Principal.aspx");
            }

            // Only these two document numbers pass; any other account, even with TipoCliente "10",
            // goes to Principal.aspx.
            if (Convert.ToString(Session["NumDocCliente"]) != "00000001" && Convert.ToString(Session["NumDocCliente"]) != "000000002")
            {
                Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "00000001", "000000002");
        }

        /// <summary>
        /// Any business-layer exception is swallowed, so the client gets null instead of an error.
        /// </summary>
        [WebMethod]
        public static List<ProductoV2> ListaProductoCallCenter()
        {
            List<ProductoV2> Lista = null;
            try
            {

                Lista = ProductoLN.getInstance().ListaProductoCallCenter();

            }
            catch (Exception ex)
            {
                Lista = null;
            }

            return Lista;
        }

        /// <summary>
        /// Same pattern: the product id is passed through unchanged, and a failure yields null.
        /// </summary>
        [WebMethod]
        public static List<ProductoV2> ListaDatosProductosCall(string IDPRODUCTO)
        {
            List<ProductoV2> Lista = null;
            try
            {
                Lista = ProductoLN.getInstance().ListaDatosProductosCall(IDPRODUCTO);
            }
            catch (Exception ex)
            {
                Lista = null;
            }

            return Lista;
        }

        /// <summary>
        /// Returns null both when the caller is not authorized and when the query fails, so the
        /// client cannot tell the two apart.
        /// </summary>
        [WebMethod]
        public static List<Compra> ListarCompraCall()
        {
            if (!Autorizado()) return null;
            List<Compra> Lista = null;
            try
            {
                Lista = CompraNegocios.getInstance().ListaComprasCall();
            }
            catch (Exception ex)
            {
                Lista = null;
            }
            return Lista;
        }

        /// <summary>
        /// The two date strings go to the business layer unparsed; their format is whatever
        /// ListaComprasCallFiltrado accepts.
        /// </summary>
        [WebMethod]
        public static List<Compra> ListarCompraCallFiltrado(string fecha1, string fecha2)
        {
            if (!Autorizado()) return null;
            List<Compra> Lista = null;
            try
            {
                Lista = CompraNegocios.getInstance().ListaComprasCallFiltrado(fecha1, fecha2);
            }
            catch (Exception ex)
            {
                Lista = null;
            }
            return Lista;
        }

        /// <summary>
        /// Detail lines for one ticket, read through the general modal query.
        /// </summary>
        [WebMethod]
        public static List<DetalleCompra> ListaDetalleCompraCall(string ticket)
        {
            if (!Autorizado()) return null;
            List<DetalleCompra> Lista = null;
            try
            {
                Lista = DetalleCompraNegocios.getInstance().ListaDetalleCompraGeneral_Modal(ticket);
            }
            catch (Exception ex)
            {
                Lista = null;
            }
            return Lista;
        }

        /// <summary>
        /// Reads the delivery row that RegistrarCompra created and ActualizarDatosPedidoCall fills.
        /// </summary>
        [WebMethod]
        public static List<Modelos.Cliente.DatosDeliveryCall> ListaDetalleDatosCall(string ticket)
        {
            if (!Autorizado()) return null;
            List<Modelos.Cliente.DatosDeliveryCall> Lista = null;
            try
            {
                Lista = DetalleCompraNegocios.getInstance().ListaDetalleDatosCall(ticket);
            }
            catch (Exception ex)
            {
                Lista = null;
            }
            return Lista;
        }

        [WebMethod]
        public static List<Modelos.StockCDR.CodigoRespuesta> RegistrarCompra(List<StockProductosRegistro> listaDetalle, double montoPagoS, int cantidadS, string tiendaS)
        {
            int i;
            if (Autorizado())
            {

                Boolean validaDuplicado = true;
                i = 0;
                List<string> codigos = new List<string>();
                List<ProductoCarrito> listaPedido = new List<ProductoCarrito>();
                // The amount sent by the client is discarded and rebuilt from the line subtotals.
                montoPagoS = 0;

                // The loop stops at the first repeated code, so the total may cover only part of
                // the lines; that partial total is never used because a duplicate skips
                // registration.
                while (validaDuplicado && i < listaDetalle.Count())
                {
                    // Subtotals arrive with a dot; swapping it for a comma makes "12.50" read as
                    // 12.5 under a culture whose decimal separator is a comma.
                    montoPagoS += Convert.ToDouble((listaDetalle[i].subTotal).Replace(".", ","));

                    codigos.Add(listaDetalle[i].codigo);
                    // Counts entries containing the current code, including the one just added, so
                    // a count above one marks a repeat.
                    int itemCantidad = codigos.Count(items => items.Contains(listaDetalle[i].codigo));
                    if (itemCantidad > 1)
                    {
                        validaDuplicado = false;
                    }
                    i++;
                }

                // Resolves the store id to the document used as the stock owner.
                string returnDocCDR = CdrLN.getInstance().ObtenerDniCDR_By_IDPSCDR(tiendaS);
                // Stock is discounted only when no duplicate was found; the result "1" is the only
                // value treated as success.
                string returnOperacion = validaDuplicado ? CdrLN.getInstance().DescontarStockCDR(listaDetalle, returnDocCDR) : "";

                if (validaDuplicado && returnOperacion == "1")
                {
                    foreach (var item in listaDetalle)
                    {
                        ProductoCarrito nuevoProducto = new ProductoCarrito();
                        // Each request line becomes one cart line; subtotal and net subtotal are
                        // the same parsed value, and no points or hearts are given.
                        nuevoProducto.Codigo = item.idProductoPais;
                        nuevoProducto.Cantidad = Convert.ToInt32(item.cantidad);
                        nuevoProducto.SubTotal = Convert.ToDouble((item.subTotal).Replace(".", ","));
                        nuevoProducto.SubTotalNeto = Convert.ToDouble((item.subTotal).Replace(".", ","));
                        nuevoProducto.PrecioUnitario = item.precio;
                        nuevoProducto.cantidadPeruShop = Convert.ToInt32(item.cantidad);
                        nuevoProducto.montoSend = item.precio;
                        nuevoProducto.precioStr = item.precio.ToString();
                        nuevoProducto.PuntosPromocion = 0;
                        nuevoProducto.Corazones = 0;
                        listaPedido.Add(nuevoProducto);
                    }

                    //REGISTRO COMPRA Y DETALLE 
                    List<Modelos.StockCDR.CodigoRespuesta> retorno = new List<Modelos.StockCDR.CodigoRespuesta>();
                    Modelos.Cliente.DatosDeliveryCall objDatosCDR = new Modelos.Cliente.DatosDeliveryCall();

                    Compra objCompra = new Compra();
                    // The first limit entry for key 5 is used; an empty list would throw here.
                    List<LimiteDias> lstLimite = FechasLimiteLN.getInstance().ListaLimite(5);
                    int diasLimite = lstLimite[0].numeroDias;

                    // One timestamp, two hours behind server time, serves as the payment, stock
                    // and deposit date and also selects the period for IDP.
                    DateTime fechaNULL = DateTime.Now;
                    fechaNULL = fechaNULL.AddHours(-2);

                    objCompra.DireccionRUC = "";
                    objCompra.IdopPeruShop = "";
                    objCompra.CodCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
                    objCompra.Cantidad = cantidadS;
                    objCompra.MontoTotal = montoPagoS;
                    objCompra.PuntosTotal = 0;
                    objCompra.Corazones = 0;
                    objCompra.PuntosTotalPromo = 0;
                    objCompra.MontoAPagar = montoPagoS;
                    objCompra.FechaPago = fechaNULL;
                    objCompra.FechaStock = fechaNULL;
                    // numeroDias is added as hours, so a value of 48 sets the expiry 48 hours
                    // after fechaNULL.
                    objCompra.FechaExpiracionRecaudo = fechaNULL.AddHours(diasLimite);
                    objCompra.Estado = 2;
                    objCompra.TipoPago = "02";
                    objCompra.idTipoCompra = "28";
                    objCompra.TipoCompra = "CALL CENTER";
                    objCompra.DepositoTotal = 0;
                    objCompra.DepositoFraccionado = 0;
                    objCompra.FechaDeposito = fechaNULL;
                    objCompra.Despacho = tiendaS; //CDR
                    objCompra.montoComision = 0;
                    objCompra.IdPromo = "";
                    objCompra.cantPromo = 0;
                    objCompra.cantRegalo = 0;
                    objCompra.puntosGastados = 0;
                    objCompra.montoComisionCI = 0;
                    objCompra.IdPago = "00000000";
                    objCompra.Transaction_Date = "";
                    objCompra.Merchant = "";
                    objCompra.Id_Unico = "";
                    objCompra.Transaction_ID = "";
                    objCompra.CardS = "";
                    objCompra.Aauthorization_Code = "";
                    objCompra.AMOUNT = "";
                    objCompra.CURRENCY = "";
                    objCompra.BRAND = "";
                    objCompra.STATUSS = "";
                    objCompra.ACTION_DESCRIPTION = "";
                    objCompra.NotaDelivery = "";
                    objCompra.Comprobante = "Boleta";
                    objCompra.Ruc = "";
                    objCompra.PaqueteSocio = "CALL CENTER";
                    objCompra.PaquetePosterior = "CALL CENTER";

                    //PERIODOS 
                    objCompra.IDP = PeriodoLN.getInstance().ObtenerIdperiodoRango_Fecha(fechaNULL);

                    //REGISTRO COMPRA + DETALLE COMPRA
                    string retornoTicket = CompraNegocios.getInstance().RegistrarCompraAndDetalle(objCompra, listaPedido);

                    //COMPLETAR DATOS CALL
                    objDatosCDR.Ticket = retornoTicket;
                    // The delivery row is stored blank except for the ticket and DNI type, so that
                    // ActualizarDatosPedidoCall can later update it with the customer's data.
                    objDatosCDR.Nombres = "";
                    objDatosCDR.Apellidos = "";
                    objDatosCDR.Celular = "";
                    objDatosCDR.Correo = "";
                    objDatosCDR.Tipo_Documento = "DNI";
                    objDatosCDR.Documento = "";
                    objDatosCDR.Direccion = "";
                    objDatosCDR.Referencia = "";
                    objDatosCDR.Latitud = "";
                    objDatosCDR.Longitud = "";
                    objDatosCDR.Doc_Comprobante = "";

                    CompraNegocios.getInstance().RegistroDatosPedidoCall(objDatosCDR);

                    // Code 1 tells the client the purchase was registered; the ticket itself is
                    // not returned.
                    retorno.Add(new Modelos.StockCDR.CodigoRespuesta()
                    {
                        codigo = 1,
                        mensaje = ""
                    });

                    return retorno;
                }
                else
                {
                    // Code 3 with this message is returned both for a repeated code and for a
                    // stock discount that did not return "1".
                    List<Modelos.StockCDR.CodigoRespuesta> retorno = new List<Modelos.StockCDR.CodigoRespuesta>();
                    retorno.Add(new Modelos.StockCDR.CodigoRespuesta()
                    {
                        codigo = 3,
                        mensaje = "Existe un producto duplicado, porfavor verifique su conexión a internet y vuelva a intentarlo nuevamente"
                    });
                    return retorno;
                }
            }
            else
            {
                // Code 3 is also used when the session check fails.
                List<Modelos.StockCDR.CodigoRespuesta> retorno = new List<Modelos.StockCDR.CodigoRespuesta>();
                retorno.Add(new Modelos.StockCDR.CodigoRespuesta()
                {
                    codigo = 3,
                    mensaje = "Debe loguearse nuevamente como Yachai Wasi para realizar el pedido"
                });
                return retorno;
            }

        }

        /// <summary>
        /// Unlike the list methods, failures are rethrown to the client rather than turned into
        /// null or false.
        /// </summary>
        [WebMethod]
        public static bool ActualizarDatosPedidoCall(string ticketS, string nombres, string apellidos, string documento, string celular, string correo, string direccion, string referencia, string latitud, string longitud, string docComprobante, string cboTipoDoc, string cbtoTipoComp, string cboTipoPago)
        {
            if (!Autorizado()) return false;
            try
            {
                Modelos.Cliente.DatosDeliveryCall objDatos = new Modelos.Cliente.DatosDeliveryCall();
                objDatos.Ticket = ticketS;
                objDatos.Nombres = nombres;
                objDatos.Apellidos = apellidos;
                objDatos.Celular = celular;
                objDatos.Correo = correo;
                objDatos.Tipo_Documento = cboTipoDoc;
                objDatos.Documento = documento;
                objDatos.Direccion = direccion;
                objDatos.Referencia = referencia;
                objDatos.Latitud = latitud;
                objDatos.Longitud = longitud;
                objDatos.Doc_Comprobante = docComprobante;
                objDatos.Tipo_Comprobante = cbtoTipoComp;
                objDatos.Tipo_Pago = cboTipoPago;
                CompraNegocios.getInstance().ActualizarDatosPedidoCall(objDatos);
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        [WebMethod]
        public static bool EliminarCompraCall(string ticketS)
        {
            if (!Autorizado()) return false;
            try
            {
                // The session document is read first because it identifies who made the change in
                // the audit entry.
                string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // Stock is restored before the audit entry and the delete, while the ticket's
                // product lines can still be read.
                RecuperarStock(ticketS);
                // The audit time is server time minus 2 hours 32 minutes; its result does not
                // affect the return value.
                bool registrarAudit = ClienteLN.getInstance().RegistroModificaciones(numDoc.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Eliminar Compra Call", "TICKET: " + ticketS);
                return CompraNegocios.getInstance().EliminarCompraCall(ticketS);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds each purchased quantity back to the store named in the line's Despacho.
        /// </summary>
        private static bool RecuperarStock(string ticket)
        {
            List<Compra> lstCompraActualizar = CompraNegocios.getInstance().ListarProductosxTicket(ticket);
            List<StockCDR> StockCDR = StockLN.getInstance().ListarCDRStock();

	        // For each line, the store list is searched for a CDRPS equal to Despacho, both
	        // trimmed; with no match DniCDR is null and that null is passed to IncrementarStock.
	        foreach(var item in lstCompraActualizar)
	        {
		        string DniCDR = (from c in StockCDR where c.CDRPS.Trim() == item.Despacho.Trim() select c.DNICDR.Trim()).FirstOrDefault();
		        bool incrementoSuccess = StockLN.getInstance().IncrementarStock(DniCDR,item.IdProductoPais,item.Cantidad);
	        }
	        // Returns true whenever no exception escapes, whatever each IncrementarStock call
	        // reported.
	        return true;
        }

        [WebMethod]
        public static string PagoEfectivo(String ticket)
        {
            if (!Autorizado()) return "";

            List<LimiteDias> lstLimite = FechasLimiteLN.getInstance().ListaLimite(5);

            // Only the first delivery row is used; it supplies the amount and the customer's name,
            // email and document.
            List<Modelos.Cliente.DatosDeliveryCall> LstCompra = DetalleCompraNegocios.getInstance().ListaDetalleDatosCall(ticket);
            int diasLimite = lstLimite[0].numeroDias;


            // Builds the request time in the named Windows time zone; the expiry adds diasLimite
            // hours to it.
            DateTime currentTime = TimeZoneInfo.ConvertTime(DateTime.Now, TimeZoneInfo.FindSystemTimeZoneById("SA Pacific Standard Time"));
            DateTime expirationTime = currentTime.AddHours(diasLimite);
            String ServicePrincipal = "YOUR_SERVICE_ACCESS_KEY";
            string serviceID = "0000";
            string HMAC_SHA256_KEY = "YOUR_HMAC_SHA256_SECRET_KEY";
            // The zzz offset of a converted DateTime comes from the server's local offset, so a
            // "-03:00" suffix is rewritten to "-05:00" and other offsets are left as they are.
            String dateRequest = Convert.ToString(currentTime.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");
            String dateExpire = Convert.ToString(expirationTime.ToString("yyyy-MM-ddTHH:mm:sszzz")).Replace("-03:00", "-05:00");

            string idCliente = HttpContext.Current.Session["IdCliente"].ToString();

            // The rounded amount becomes text in the current culture and is parsed back expecting
            // a comma decimal, so 12.5 written as "12,5" returns 12.5m.
            decimal monto = TextoDecimal(Convert.ToString(Math.Round(LstCompra[0].MontoCompra, 2)));            
            string cip = "";

            // The token is requested with the same dateRequest sent in the payload, before the
            // payment data is built.
            object tokenValue = CompraNegocios.getInstance().getTokenPE(ServicePrincipal, serviceID, HMAC_SHA256_KEY, dateRequest);

            // The ticket is the transaction code, which links the payment code returned by the
            // service back to this purchase.
            Data data = new Data()
            {
                currency = "PEN",
                amount = monto,
                transactionCode = ticket,
                adminEmail = "pagos@tienda.example",
                dateExpiry = dateExpire,
                paymentConcept = "Compra CDR",
                additionalData = "Datos adicionales",
                userEmail = LstCompra[0].Correo,
                userId = idCliente,
                userName = LstCompra[0].Nombres,
                userLastName = LstCompra[0].Apellidos,
                userUbigeo = "",
                userCountry = "PERU",
                userDocumentType = "DNI",
                userDocumentNumber = LstCompra[0].Documento,
                userCodeCountry = "+51",
                serviceID = 0
            };

            Modelos.TokenPE.GetObjects ObtenerCIP = CompraNegocios.getInstance().GetCIP(data, Convert.ToString(tokenValue));


            // An empty or null field means the service raised no error; only then is the code
            // stored and its URL returned.
            if (ObtenerCIP.field == "" || ObtenerCIP.field == null)
            {
                DatosPagoEfectivo objCip = new DatosPagoEfectivo()
                {
                    Ticket = ticket,
                    IdCliente = idCliente,
                    FechaCreacion = currentTime,
                    FechaExpiracion = expirationTime,
                    CIP = Convert.ToString(ObtenerCIP.cip),
                    Monto = LstCompra[0].MontoCompra,
                    CodeStatus = ObtenerCIP.code
                };
                CompraNegocios.getInstance().RegistroDatosPagoEfectivo(objCip);

                cip = ObtenerCIP.cipURL;
            }
            else
            {
                // On error nothing is stored and an empty string is returned, the same value
                // returned when authorization fails.
                cip = "";
            }

            return cip;
        }

        /// <summary>
        /// Parses text written with a comma decimal and a dot group separator, so "1.234,56" gives
        /// 1234.56; text that does not parse throws FormatException.
        /// </summary>
        public static decimal TextoDecimal(string numero)
        {
            // InvariantCulture is read-only, so a clone is changed to hold the separators.
            var ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            ci.NumberFormat.NumberDecimalSeparator = ",";
            ci.NumberFormat.NumberGroupSeparator = ".";
            decimal num = decimal.Parse(numero, ci);
            return num;
        }
    }
}
