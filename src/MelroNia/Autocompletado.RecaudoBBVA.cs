/*
 * Exposes several web methods on the Autocompletado service: an automatic restocking run for each
 * CDR, a PDF of an order's lines, a RUC lookup against an external API, product name filtering,
 * three BBVA collection endpoints (consulta, pago, extorno), and a PagoEfectivo payment
 * notification. The restocking run chains business calls in a fixed order: size the order to the
 * CDR's budget, register the request and its lines, create the purchase order, update the request,
 * record the credit spent, then raise stock. The three BBVA endpoints share one pattern. Each
 * validates the reference through the business layer, nests response models around the request's
 * cabecera, logs the exchange, and writes the JSON straight to the HTTP response. The notification
 * checks an HMAC signature over the raw body before updating either a customer purchase or a CDR
 * request.
 */
namespace MelroNia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Web;
    using System.Security.Cryptography;
    using System.Web.Services;
    using System.Web.Http.Cors;
    using Modelos;
    using static Modelos.Cliente.CDR;
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using System.Net;
    using RestRequest = RestSharp.RestRequest;
    using RestClient = RestSharp.RestClient;
    using static Modelos.Compra;
    using static MelroNia.MetodosComunes;
    using System.Text.RegularExpressions;
    using System.Net.Http;
    using Modelos.TokenPE.Notification;


    /// <summary>
    /// Summary description for Autocompletado
    /// </summary>
    public partial class Autocompletado : System.Web.Services.WebService
    {
        /// <summary>
        /// Processes every CDR returned by ListaCDR_Reposicion in turn. For each one it orders the
        /// presentations needed to cover negative stock, within a budget. Any exception stops the
        /// whole run, and the CDRs already handled keep everything they wrote.
        /// </summary>
        [WebMethod]
        public string PedidoReposicion(string prueba)
        {
            try
            {
                // The list order is the processing order. A failure in one CDR prevents every CDR
                // after it from being processed.
                List<StockCDR> listaCDR = Negocios.StockLN.getInstance().ListaCDR_Reposicion();
                
                foreach (StockCDR cdr in listaCDR)
                {
                    // Per-product rows whose cantidad is read below as a stock balance. A negative
                    // value is a shortfall to cover.
                    List<StockCDR.Reposicion> listaProducto = Negocios.StockLN.getInstance().ListaProductos_Reposicion(cdr.DNICDR);
                    List<ComisionLineaCDR> listaComisionesLC = Negocios.CdrLN.getInstance().ListaComisionLineaByCDR(cdr.DNICDR);
                    List<SustraccionComisionesLC> listaSustraccionesLC = Negocios.CdrLN.getInstance().ListaSustraccionComisionLineaByCDR(cdr.DNICDR);
                    // Only the first row of each list is used, so both lists must be non-empty or
                    // indexing throws into the outer catch. Example: LineaCredito 1000 and
                    // Monto_LC 250 give 750.
                    double lineaCredito = listaComisionesLC[0].LineaCredito - listaSustraccionesLC[0].Monto_LC;

                    List<LimiteSD> listaLimite = Negocios.CdrLN.getInstance().ListaLimite_DNICDR(cdr.DNICDR);

                    List<StockProductosRegistro> listaProductosRegistro = new List<StockProductosRegistro>();
                    List<StockCDR.Reposicion> productoX = new List<StockCDR.Reposicion>();
                    List<StockCDR> listaStockCDR = new List<StockCDR>();
                    
                    // Investment figure used only when the CDR's limit row is active.
                    double inversion = Negocios.CdrLN.getInstance().CalculoInversionCDR(cdr.DNICDR);
                    // With the limit inactive (Estado false) the budget is the remaining credit
                    // line. Otherwise it is the investment raised by Limite percent. Example:
                    // inversion 500 and Limite 20 give 1.2 × 500 = 600, whatever the credit line
                    // is.
                    double lineaCreditoConDescuentos = (listaLimite[0].Estado == false) ? lineaCredito : (1 + (Convert.ToDouble(listaLimite[0].Limite) / 100)) * inversion; ;
                    
                    // Running total of accepted rows, compared against the budget on every
                    // product.
                    double subTotal = 0;

                    // Greedy selection in list order: a row that would overflow the budget is
                    // skipped, but later cheaper rows can still be accepted.
                    foreach (StockCDR.Reposicion SD in listaProducto)
                    {
                        // Units per presentation, the divisor below. A value of zero makes
                        // cantExacta infinite or NaN, and the Int32 conversion below then throws.
                        int cantUnidad = Negocios.StockLN.getInstance().UnidadPorPresentacionXProducto(SD.IdProducto);// cantinad de unidad que contiene la siguiente

                        // Negates the stock balance so a shortfall becomes positive, measured in
                        // presentations. Example: cantidad -7 with 6 units gives 7/6 ≈ 1.17.
                        double cantExacta = (Convert.ToDouble(SD.cantidad) * -1) / cantUnidad;

                        // Rounds up to whole presentations, then back to units. 1.17 becomes 2, so
                        // 12 units. A surplus gives zero or a negative value: cantidad 5 gives
                        // ceil(-0.83) = 0, and cantidad 7 gives ceil(-1.17) = -1, which is -6
                        // units.
                        int cantidadIdeal = (Convert.ToInt32(Math.Ceiling(cantExacta)) * cantUnidad); //Cantidad Ideal de productos solicitados

                        // Price of this row at the CDR price. It is negative or zero when the
                        // product has no shortfall.
                        double precioFila = Convert.ToDouble(cantidadIdeal) * SD.precioCDR;

                        // A negative precioFila always passes this check, which is why the
                        // positivity test below is needed.
                        if ((subTotal + precioFila) <= lineaCreditoConDescuentos)
                        {
                            // Only positive rows are accepted, so surplus products never lower the
                            // subtotal or enter the order.
                            if(precioFila > 0)
                            {
                                // The subtotal grows only for accepted rows, so the budget check
                                // applies to the cumulative order.
                                subTotal = subTotal + precioFila;
                                StockProductosRegistro sP = new StockProductosRegistro();
                                // Quantity is stored as text here and parsed back to Int32 when
                                // the StockCDR rows are built.
                                sP.codigo = SD.IdProducto;
                                sP.PS = SD.IDPS;
                                sP.cantidad = cantidadIdeal.ToString();
                                sP.idProductoPais = SD.IdProductoXPais;
                                listaProductosRegistro.Add(sP);
                            }
                        }

                    }


                    // REGISTRO DE SOLICITUD
                    string Idsolicitud = Negocios.StockLN.getInstance().GenerarIDSolicitud(cdr.DNICDR, DateTime.Now.Date.ToShortDateString(), "12", Math.Round(subTotal, 2));
                    
                    // The request is created even when no product fit, giving a request with
                    // subtotal 0 and no lines. Idsolicitud must be numeric, because each line and
                    // later steps call Convert.ToInt32 on it.
                    foreach (Modelos.StockProductosRegistro sp in listaProductosRegistro)
                    {
                        // These rows are saved as request lines and also collected into
                        // listaStockCDR. That same list later feeds the purchase order and the
                        // stock increments, so all three steps see the same quantities.
                        StockCDR stockCDRtemp = new StockCDR
                        {
                            DNICDR = cdr.DNICDR,
                            IDProducto = sp.codigo,
                            IDPS = sp.PS,
                            Cantidad = Convert.ToInt32(sp.cantidad),
                            IDProductoXPais = sp.idProductoPais,
                            IdSolicitud = Convert.ToInt32(Idsolicitud)
                        };

                        // Collected before the save call, so the row is used by the later steps
                        // whatever RegistroProductoSolicitud returns.
                        listaStockCDR.Add(stockCDRtemp);

                        // One persistence call per product line, made in the order the products
                        // were accepted.
                        bool bol = Negocios.StockLN.getInstance().RegistroProductoSolicitud(stockCDRtemp);
                    }

                    //Realizar OPC

                    string Idopc = ObtenerIdopCompraCDR_Reposicion(cdr.DNICDR, listaStockCDR, DateTime.Now.Date.ToShortDateString());


                    //Actualizar estado y mensajes solicitud YW

                    string saldoLC = "";

                    // Links the request to the purchase order id. The date is shifted back two
                    // hours and formatted explicitly as dd/MM/yyyy, while the earlier calls pass
                    // ToShortDateString, which follows the server culture.
                    bool actualizarSoYW = Negocios.StockLN.getInstance().ActualizarEstadoSolicitud(Convert.ToInt32(Idsolicitud), Idopc, saldoLC, DateTime.Now.AddHours(-2).ToString(("dd/MM/yyyy")));

                    // Records the rounded order total against the CDR's commission line, keyed by
                    // the request id as IdPeriodo, with IdPedido fixed at 0.
                    SustraccionComisionesLC registroSutraccionLC = new SustraccionComisionesLC
                    {
                        IdPeriodo = Convert.ToInt32(Idsolicitud),
                        IdPedido = 0,
                        DniCDR = cdr.DNICDR,
                        Fecha = DateTime.Now.AddHours(-2),
                        Monto_General = Math.Round(subTotal, 2),
                        Concepto = "REPOSICION",
                        Descripcion = "Compra de reposición"
                    };

                    // Runs only after the request was updated. An exception here leaves the
                    // request and purchase order in place without the stock increment.
                    bool registrarSutraccionLC = Negocios.CdrLN.getInstance().RegistrarSustraccionComisionesLC(registroSutraccionLC);


                    //Transaccion Stock YW

                    foreach (StockCDR sp in listaStockCDR)
                    {
                        // Stock is raised by exactly the ordered unit quantity of each line,
                        // addressed by IDProductoXPais.
                        bool bol = Negocios.StockLN.getInstance().IncrementarStock_Pedido_YW(cdr.DNICDR, sp.IDProductoXPais, sp.Cantidad);
                    }

                }


                // Reached only when every CDR finished. Failures come back as the exception
                // message string, not as an exception, so callers must compare the text against
                // "OK".
                return "OK";
            }
            catch (Exception e)
            {
                // Returns only the message, so the failing CDR and step are not reported.
                return e.Message;
            }
        }

        /// <summary>
        /// Writes the PDF to ~/pdf/YW-{idPedido}.pdf on the server and returns nothing. The file is
        /// the only output, and the same idPedido overwrites an earlier file because of
        /// FileMode.Create.
        /// </summary>
        [WebMethod]
        [EnableCorsAttribute("*", "*", "*")]
        public void GenerarPDF(List<StockProductosRegistro> listaPR, string yachai, string monto, string tipoPedido, string idPedido)
        {
            MemoryStream msPdf = new MemoryStream();
            // Does nothing when the folder already exists, so repeated calls are fine.
            Directory.CreateDirectory(Server.MapPath("~/pdf/"));
            // The file name is built directly from idPedido.
            FileStream fsPdf = new FileStream(Server.MapPath("~/pdf/YW-" + idPedido + ".pdf"), FileMode.Create);
            // Letter page with 20-point margins on every side.
            Document doc = new Document(PageSize.Letter, 20, 20, 20, 20);
            // The writer binds the document to the file stream. It has to exist before Open so the
            // content goes to disk.
            PdfWriter write = PdfWriter.GetInstance(doc, fsPdf);


            // Content can only be added after Open.
            doc.Open();

            // Six-point font used only for the spacer paragraphs, keeping the blank lines small.
            Font fuente = FontFactory.GetFont("Arial", 6f);
            // Tamaño de la fuente.

            PdfPTable tabla = new PdfPTable(5);
            // Texto central
            Paragraph textCentro = new Paragraph(String.Format("DETALLE DE PEDIDO"), new Font(Font.HELVETICA, 16f));

            // Pushes the title 200 points down the page before anything else is drawn.
            textCentro.SpacingBefore = 200;
            textCentro.SpacingAfter = 0;

            // Only the title is centred. The date paragraph below is right-aligned.
            textCentro.Alignment = Element.ALIGN_CENTER;

            // Added before the data paragraphs, so the title always appears first.
            doc.Add(textCentro);

            doc.Add(Chunk.Newline);

            // Texto Derecho
            Paragraph textDerecho = new Paragraph(DateTime.Now.AddHours(-2).ToString());

            // Timestamp shifted two hours back, in the server culture's default format.
            textDerecho.Alignment = Element.ALIGN_RIGHT;

            // Changes the font size after construction, so the date prints at 12 points.
            textDerecho.Font.Size = 12;

            // The date follows the title and newline, so it appears above the Yachai Wasi line.
            doc.Add(textDerecho);

            // Small spacer paragraph between the date and the first data line.
            doc.Add(new Paragraph("\n", fuente));

            // The yachai, monto and tipoPedido values are printed as received, with no formatting
            // or checks.
            doc.Add(new Paragraph(String.Format("Yachai Wasi: " + yachai), new Font(Font.COURIER, 13f, Font.BOLD)));

            doc.Add(new Paragraph("\n\n", fuente));

            doc.Add(new Paragraph(String.Format("Monto Neto: " + monto), new Font(Font.COURIER, 13f, Font.BOLD)));

            doc.Add(new Paragraph("\n\n", fuente));

            doc.Add(new Paragraph(String.Format("Tipo de Pedido: " + tipoPedido), new Font(Font.COURIER, 13f, Font.BOLD)));

            doc.Add(new Paragraph("\n\n", fuente));

            // Five header cells match the five columns declared for tabla. Cells wrap row by row,
            // so each product must add exactly five cells to keep the columns aligned.
            tabla.AddCell(new Paragraph("Codigo Producto"));
            tabla.AddCell(new Paragraph("Producto PS"));
            tabla.AddCell(new Paragraph("Nombre Producto"));
            tabla.AddCell(new Paragraph("Cantidad"));
            tabla.AddCell(new Paragraph("Sub Total"));

            // An empty listaPR produces a table with only the header row.
            foreach (StockProductosRegistro SP in listaPR)
            {
                tabla.AddCell(new Paragraph(SP.codigo));
                tabla.AddCell(new Paragraph(SP.PS));
                tabla.AddCell(new Paragraph(SP.nombre));
                tabla.AddCell(new Paragraph(SP.cantidad));
                // subTotal is converted with the current culture, so the decimal separator depends
                // on the server.
                tabla.AddCell(new Paragraph(Convert.ToString(SP.subTotal)));
            }

            // The table is added last, after all the paragraphs.
            doc.Add(tabla);

            // Close finishes the PDF structure. Without it the file on disk is incomplete.
            doc.Close();

        }

        /// <summary>
        /// Posts the RUC as JSON to the URL in the UrlRuc app setting with a bearer token, and
        /// returns the service's reply deserialized as ResponseRUC.
        /// </summary>
        [WebMethod]
        [EnableCorsAttribute("*", "*", "*")]
        public object ValidarRUC(string ruc)
        {
            bool response = false;
            string token = "YOUR_API_TOKEN";
            // Endpoint comes from configuration, so the target can change without code changes.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["UrlRuc"]);
            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/json";
            // The token travels in the Authorization header as "Bearer <token>".
            httpWebRequest.Headers.Add("Authorization", "Bearer " + token);

            // The using block closes the request stream, which must happen before GetResponse
            // sends the request.
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                // The body is the serialized ConsultarRuc built from the RUC and true.
                ConsultarRuc dataPost = new ConsultarRuc(ruc, true);
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(dataPost);
                streamWriter.Write(json);
            }

            // HttpWebResponse throws a WebException for non-success status codes, and nothing here
            // catches it, so the error reaches the caller.
            var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();

            var responseText = "";

            using (var streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                // Reads the whole reply body as text before deserializing.
                responseText = streamReader.ReadToEnd();
            }

            // The result is null when the body is empty, and a body that is not JSON throws.
            ResponseRUC result = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseRUC>(responseText);

            response = result.status == "online" ? false : true;

            // The whole deserialized object goes back to the caller.
            return result;

        }
        /// <summary>
        /// Passes the five filters straight to the business layer.
        /// </summary>
        [WebMethod]
        public List<string> FiltrarNombreProductos(string palabra, string tipoCliente, string tipoCompra, string tienda, string idCliente)
        {
            // Stores the result in the class-level listaNombreProductos before returning it.
            listaNombreProductos = Negocios.ProductoNegocios.getInstance().FiltrarNombreProductos(palabra, tipoCliente, tipoCompra, tienda, idCliente);
            return listaNombreProductos;
        }

        /// <summary>
        /// Answers BBVA's debt inquiry. The HTTP response is built by hand instead of returned, so
        /// the JSON shape is exactly the serialized model.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void ConsultaBBBVA(Modelos.RecaudoBBVA.requestBVVA ConsultarDeuda)
        {
            // The debt reference drives validation, data lookup and the log entry.
            string codigoReferencia = ConsultarDeuda.recaudosRq.detalle.transaccion.numeroReferenciaDeuda; //Lo que enviamos a BBVA al Ws ContemporeneoCajeroDolares 
            // At least one row must come back, because only confirmarTicketCompra[0] is read. Its
            // codigo chooses the branch and is echoed to BBVA.
            List<ConsultaCompraBBVA> confirmarTicketCompra = Negocios.CompraNegocios.getInstance().ValidarTicket_Recaudo(codigoReferencia);

            // Codes 0101 and 3009 get the error shape with no transaction data. Every other code
            // gets the full debt document.
            if (confirmarTicketCompra[0].codigo == "0101" || confirmarTicketCompra[0].codigo == "3009")
            {
                // The nesting builds outward: respuesta, then detalle, then recaudoRs, which
                // carries the request's own cabecera back, then BBVA, then response.
                var respuesta = new Modelos.RecaudoBBVA.respuestaResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detalleResponseError(respuesta);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudorsResponseError(ConsultarDeuda.recaudosRq.cabecera, detalle);

                var BBVA = new Modelos.RecaudoBBVA.BBVAResponseError(recaudoRs);

                var response = new Modelos.RecaudoBBVA.ResponseErrorConsulta(BBVA);

                // Serialized with Json.NET defaults, so property names follow the model classes.
                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(ConsultarDeuda.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "CONSULTA");


                // Clear discards anything already buffered, so the JSON is the only body.
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                // End stops the request here. Under ASP.NET it raises ThreadAbortException, so
                // nothing after this line runs.
                HttpContext.Current.Response.End();
            }
            else
            {

                /*CASO UTILIZADO PARA ENVIAR EL TICKET DE PAGO Y RESPUESTA PARA BBVA EN MODELOS (NO HAY ERROR)*/
                List<Compra> datosCompra = Negocios.CompraNegocios.getInstance().ListaDatosComprasRecaudo(codigoReferencia);

                // Holds a single document: the first purchase row.
                List<Modelos.RecaudoBBVA.DocumentoArrayResponse> listDocumentoArray = new List<Modelos.RecaudoBBVA.DocumentoArrayResponse>();
    

                // Dates are formatted as yyyyMMdd by formatting with slashes and then removing
                // them.
                string fechaFEXP = datosCompra[0].FechaExpiracionRecaudo.ToString("yyyy/MM/dd").Replace("/", "");
                string fechaFPago = datosCompra[0].FechaPago.ToString("yyyy/MM/dd").Replace("/", "");
                
                // Each run of characters other than word characters, whitespace and the listed
                // symbols becomes one space, so 'A#~B' becomes 'A B'.
                string nombreLimpio = Regex.Replace(datosCompra[0].NombreCliente, @"[^\w\s.!@$%^&*()\-\/]+", " ");

                // The amount is sent twice, and any comma decimal separator is replaced with a
                // dot. For example, 12,5 becomes 12.5.
                Modelos.RecaudoBBVA.DocumentoArrayResponse listDocumento = new Modelos.RecaudoBBVA.DocumentoArrayResponse(codigoReferencia,
                                                                                                                            datosCompra[0].TipoCompra,
                                                                                                                            fechaFPago,
                                                                                                                            fechaFEXP,
                                                                                                                            (datosCompra[0].MontoAPagar).ToString().Replace(',','.'),
                                                                                                                            (datosCompra[0].MontoAPagar).ToString().Replace(',', '.'),
                                                                                                                            "0", 
                                                                                                                            "0");

                // Only this one document is wrapped in the array that BBVA receives.
                listDocumentoArray.Add(listDocumento);


                // The document list is wrapped in an object before being placed in the
                // transaction.
                Modelos.RecaudoBBVA.DocumentoObjectResponse documentoObject = new Modelos.RecaudoBBVA.DocumentoObjectResponse(listDocumentoArray);

                // The transaction repeats the reference and carries NombreCliente as stored, with
                // fixed values for the remaining fields.
                Modelos.RecaudoBBVA.transaccionResponse transaccion = new Modelos.RecaudoBBVA.transaccionResponse(codigoReferencia, 
                                                                                                                   datosCompra[0].NombreCliente, "", "0", "1", "",
                                                                                                                   documentoObject);

                 
                // The success shape adds the transaction next to the respuesta. The rest of the
                // nesting mirrors the error branch.
                var respuesta = new Modelos.RecaudoBBVA.respuestaResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detalleResponse(respuesta, transaccion);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudorsResponse(ConsultarDeuda.recaudosRq.cabecera, detalle);

                var BBVA = new Modelos.RecaudoBBVA.BBVAResponse(recaudoRs);

                // The top-level Response type differs from ResponseErrorConsulta, so the two
                // branches serialize to different shapes.
                var response = new Modelos.RecaudoBBVA.Response(BBVA);

                // The success JSON is built before logging and is written unchanged after it.
                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(ConsultarDeuda.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          ConsultarDeuda.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "CONSULTA");

                // VALOR DEL CONTENT-TYPE Y ERROR 
                HttpContext.Current.Response.Clear();
                // Same manual write as the error branch: clear, set JSON content type, write,
                // flush, end.
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// Handles BBVA's payment notice. A success both logs the exchange and marks the purchase
        /// completed before the reply is written.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void PagoBBBVA(Modelos.RecaudoBBVA.requestBVVA NotificarPago)
        {
            // Same reference path as the inquiry, but validated through ValidarTicketPagoBBVA.
            string codigoReferencia = NotificarPago.recaudosRq.detalle.transaccion.numeroReferenciaDeuda; //Lo que enviamos a BBVA al Ws ContemporeneoCajeroDolares 
            // The first row's codigo decides between rejecting and accepting the payment.
            List<ConsultaCompraBBVA> confirmarTicketCompra = Negocios.CompraNegocios.getInstance().ValidarTicketPagoBBVA(codigoReferencia);

            // Codes 3002 and 0106 are rejected, and the purchase state is left unchanged.
            if (confirmarTicketCompra[0].codigo == "3002" || confirmarTicketCompra[0].codigo == "0106")
            {
                var respuesta = new Modelos.RecaudoBBVA.respuestaResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detalleResponseError(respuesta);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudorsResponseError(NotificarPago.recaudosRq.cabecera, detalle);

                var BBVA = new Modelos.RecaudoBBVA.BBVAResponseError(recaudoRs);

                // The payment error wrapper, which ExtornoBBBVA also uses.
                var response = new Modelos.RecaudoBBVA.ResponseErrorPago(BBVA);

                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(NotificarPago.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "PAGO");

                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                // End stops execution, so the rejection branch never reaches the state update.
                HttpContext.Current.Response.End();
            }
            else
            {
                /*CASO UTILIZADO PARA ENVIAR EL TICKET DE PAGO Y RESPUESTA PARA BBVA EN MODELOS (NO HAY ERROR)*/

                List<Compra> datosCompra = Negocios.CompraNegocios.getInstance().ListaDatosComprasRecaudo(codigoReferencia);

                // The payment reply carries only the reference and two empty fields, not the debt
                // document.
                Modelos.RecaudoBBVA.transaccionPagoResponse transaccion = new Modelos.RecaudoBBVA.transaccionPagoResponse(codigoReferencia, "", "");

                // Payment-specific respuesta and detalle types give this reply its own JSON shape.
                var respuesta = new Modelos.RecaudoBBVA.respuestaPagoResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detallePagoResponse(respuesta, transaccion);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudoRSPagoResponse(NotificarPago.recaudosRq.cabecera, detalle);

                var BBVA = new Modelos.RecaudoBBVA.NotificarPagoResponse(recaudoRs);

                // ResponsePago is the outer wrapper for a successful payment.
                var response = new Modelos.RecaudoBBVA.ResponsePago(BBVA);

                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(NotificarPago.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          NotificarPago.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "PAGO");


                /*ACTUALIZAR ESTADO COMPRA - COMPLETADO*/
                Negocios.CompraNegocios.getInstance().ActualizaEstadoCompraRecaudo(codigoReferencia);

                // The reply is written only after the log and the state update succeed. An
                // exception in either escapes before any JSON is sent.
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }

        }

        /// <summary>
        /// Handles BBVA's reversal. It mirrors PagoBBBVA but uses reversal validation and marks the
        /// purchase as reversed.
        /// </summary>
        [WebMethod]
        [System.Web.Script.Services.ScriptMethod(ResponseFormat = System.Web.Script.Services.ResponseFormat.Json)]
        public void ExtornoBBBVA(Modelos.RecaudoBBVA.requestBVVA ExtornarPago)
        {
            string codigoReferencia = ExtornarPago.recaudosRq.detalle.transaccion.numeroReferenciaDeuda; //Lo que enviamos a BBVA al Ws ContemporeneoCajeroDolares 
            // Reversal validation uses its own business call, and its first row's codigo decides
            // the branch.
            List<ConsultaCompraBBVA> confirmarTicketCompra = Negocios.CompraNegocios.getInstance().ValidarTicketExtornoBBVA(codigoReferencia);

            // Only code 3014 is rejected. Every other code reverses the purchase.
            if (confirmarTicketCompra[0].codigo == "3014")
            {
                var respuesta = new Modelos.RecaudoBBVA.respuestaResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detalleResponseError(respuesta);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudorsResponseError(ExtornarPago.recaudosRq.cabecera, detalle);

                var BBVA = new Modelos.RecaudoBBVA.BBVAResponseError(recaudoRs);

                // Reuses the payment error wrapper, so a rejected reversal has the same JSON shape
                // as a rejected payment.
                var response = new Modelos.RecaudoBBVA.ResponseErrorPago(BBVA);

                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(ExtornarPago.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "EXTORNO");

                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }
            else
            {

                /*CASO UTILIZADO PARA ENVIAR EL TICKET DE PAGO Y RESPUESTA PARA BBVA EN MODELOS (NO HAY ERROR)*/

                List<Compra> datosCompra = Negocios.CompraNegocios.getInstance().ListaDatosComprasRecaudo(codigoReferencia);

                // Same reduced transaction as the payment reply: the reference plus two empty
                // fields.
                Modelos.RecaudoBBVA.transaccionPagoResponse transaccion = new Modelos.RecaudoBBVA.transaccionPagoResponse(codigoReferencia, "", "");

                var respuesta = new Modelos.RecaudoBBVA.respuestaPagoResponse(confirmarTicketCompra[0].codigo, confirmarTicketCompra[0].descripcion);

                var detalle = new Modelos.RecaudoBBVA.detallePagoResponse(respuesta, transaccion);

                var recaudoRs = new Modelos.RecaudoBBVA.recaudoRSPagoResponse(ExtornarPago.recaudosRq.cabecera, detalle);

                // ExtornarPagoResponse and ResponseExtorno give the successful reversal its own
                // outer shape.
                var BBVA = new Modelos.RecaudoBBVA.ExtornarPagoResponse(recaudoRs);

                var response = new Modelos.RecaudoBBVA.ResponseExtorno(BBVA);

                string respuestaBBVA = Newtonsoft.Json.JsonConvert.SerializeObject(response);

                /*GUARDAR RESPUESTA Y REQUEST*/
                Negocios.CompraNegocios.getInstance().RegistroRequestBBVA(ExtornarPago.recaudosRq.cabecera.operacion.codigoOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.numeroOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.fechaOperacion,
                                                                          ExtornarPago.recaudosRq.cabecera.operacion.horaOperacion,
                                                                          confirmarTicketCompra[0].codigo,
                                                                          codigoReferencia, DateTime.Now.AddHours(-2), "EXTORNO");


                /*ACTUALIZAR ESTADO COMPRA - EXTORNADO*/
                Negocios.CompraNegocios.getInstance().ActualizaEstadoCompraExtornoRecaudo(codigoReferencia);

                // Written after the EXTORNO log entry and the reversal state update. An exception
                // in either means BBVA gets no JSON body.
                HttpContext.Current.Response.Clear();
                HttpContext.Current.Response.ContentType = "application/json; charset=utf-8";
                HttpContext.Current.Response.Write(respuestaBBVA);
                HttpContext.Current.Response.Flush();
                HttpContext.Current.Response.End();
            }

        }

        /// <summary>
        /// Handles a PagoEfectivo notification. It returns false and changes nothing when the
        /// signature check fails, and otherwise updates either a customer purchase or a CDR
        /// request.
        /// </summary>
        [WebMethod]
        [EnableCorsAttribute("*", "*", "*")]
        public bool Notificacion(string eventType, string operationNumber, DataE data)
        {


            // A missing header gives null, which the check below rejects.
            var signatureHeader = HttpContext.Current.Request.Headers["PE-Signature"];

            // PagoEfectivo signs the body it posts with the service's secret key (HMAC-SHA256, in hex); a notification
            // without that signature did not come from it and marks nothing paid.
            Stream cuerpo = HttpContext.Current.Request.InputStream;
            // Rewinds the body so the hash covers every byte, even after the framework has read
            // the stream to bind the method parameters.
            cuerpo.Position = 0;
            // The HMAC key is the UTF-8 bytes of the PagoEfectivoSecretKey app setting.
            using (var hmac = new HMACSHA256(System.Text.Encoding.UTF8.GetBytes(System.Configuration.ConfigurationManager.AppSettings["PagoEfectivoSecretKey"])))
            {
                // BitConverter produces uppercase hex with dashes. The dashes are stripped and the
                // comparison ignores case, so lowercase or uppercase header values both match.
                if (signatureHeader == null || !signatureHeader.Equals(BitConverter.ToString(hmac.ComputeHash(cuerpo)).Replace("-", ""), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            // The ValidacionNumero result on transactionCode chooses which record the payment
            // belongs to.
            bool validarNumPedido = ValidacionNumero(data.transactionCode);

            if (validarNumPedido == false)
            {

                // On false, the customer purchase is identified by the cip and gets the payment
                // date and operation number.
                bool porcesoEnviado = Negocios.CompraNegocios.getInstance().ActualizarDatosCompraPE(data.cip, data.paymentDate, operationNumber);
            }
            else
            {

                // On true, transactionCode is parsed as Int32 and used as the CDR purchase key. A
                // non-numeric value throws here.
                bool porcesoEnviado = Negocios.CdrLN.getInstance().ActualizarDatosCompraPE_CDR(Convert.ToInt32(data.transactionCode), data.paymentDate, operationNumber);

                // The same number is treated as the request id. The purchase order and saldo are
                // sent empty, with a date shifted two hours back.
                bool actualizarSoYW = Negocios.StockLN.getInstance().ActualizarEstadoSolicitud(Convert.ToInt32(data.transactionCode), "", "", DateTime.Now.AddHours(-2).ToString(("dd/MM/yyyy")));

            }

            // Reached only after the signature matched and the branch's updates ran without
            // throwing.
            return true;
        }

    }
}
