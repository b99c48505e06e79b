/*
 * Builds and posts purchase, restock and deposit requests to the order service configured under
 * "UrlPedidos", then books CDR line commissions and network points. The two order methods turn a
 * list of StockCDR items into rows of seven strings. They serialize those rows as JSON, post them
 * with buyer and local fields as a form, and return the response body as the idop.
 * EnviarArchivoCSV writes an "idop.csv" file with per-item quantities. The commission and points
 * methods resolve periods from a date and call the business-layer singletons once per item or per
 * period. None of these methods keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.IO;
using System.Data;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.UI;
using Modelos;
using static Modelos.Cliente;
using static Modelos.Cliente.CDR;
using Negocios;
using static MelroNia.MetodosComunes;
using NPOI.HSSF.Record.Chart;
using System.Collections.Specialized;
using System.Web.UI.WebControls;
using System.Text;
using System.Security.Policy;
using static Org.BouncyCastle.Math.EC.ECCurve;
using System.Net.Http.Headers;

namespace MelroNia
{
    public partial class Autocompletado : System.Web.Services.WebService
    {
        /// <summary>
        /// Reads buyer data by dni, order data by IdPedido and the presentation units of all
        /// products, and uses the first row of the first two lookups, so both must return at least
        /// one row. tipoCompra "9" or "18" ships from the order's IdPeruShop on canal RED3. Any
        /// other value ships from "RedCovina" on RED2.
        /// </summary>
        private string ObtenerIdopCompraCDR(string dniComprador, List<StockCDR> ListaPedido, int IdPedido, string tipoCompra, string CIP, string TipoPago)
        {
            List<List<string>> productosSaidsa = new List<List<string>>();

            string ListaProductosPC;
            string urlSaidsa;

            List<DatosPersonalesCDR> datosCDR = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            List<DatosCompraPE_IDOP> datosCompraPeIdop = CdrLN.getInstance().ListaDatosCompra_YW(IdPedido);
            List<ProductoV2> ListaUnidadPresentacion = ProductoLN.getInstance().ListaUP_Producto();

            string nombreCompleto = datosCDR[0].Nombres + " " + datosCDR[0].ApellidoPat + " " + datosCDR[0].ApellidoMat;
            string direccion = datosCompraPeIdop[0].Direccion.Replace("'", "");

            // Joins the order's IdPeruShop, FechaPedido, TipoPago, CIP and tipoCompra with " - ",
            // except that CIP and tipoCompra are joined by a single space.
            string notas = datosCompraPeIdop[0].IdPeruShop + " - " + datosCompraPeIdop[0].FechaPedido + " - " + TipoPago + " - " + CIP + " " + tipoCompra;

            string idop = "";
            string local = tipoCompra == "9" || tipoCompra == "18" ? datosCompraPeIdop[0].IdPeruShop : "RedCovina";
            string canal = tipoCompra == "9" || tipoCompra == "18" ? "RED3" : "RED2";

            //Sacar el id del ruc del extorno

            string doExt = datosCompraPeIdop[0].DocExtorno;

            // The billing identity comes from the reversal fields: DocExtorno is sent as "ruc",
            // and the name and address built above are replaced by RazonExtorno and DirExtorno.
            string idRuc = ObtenerIdRUC(doExt, "Factura", datosCompraPeIdop[0].RazonExtorno, datosCompraPeIdop[0].DirExtorno, datosCompraPeIdop[0].DirExtorno, "yw");
            string idPuntoVenta = ObtenerIdPuntoVenta(local, "Factura");
            nombreCompleto = datosCompraPeIdop[0].RazonExtorno;
            direccion = datosCompraPeIdop[0].DirExtorno;

            try
            {
                foreach (StockCDR item in ListaPedido)
                {

                    int CantUnitaria = 0;
                    string alerta = "0";
                    double precio_Actualizado = 0;

                    // FirstOrDefault yields 0 when the product has no presentation entry, so a
                    // tipoCompra "1" line then sends quantity 0.
                    int UnidadPresentacion = ListaUnidadPresentacion.Where(up => up.IdProducto.Equals(item.IDProducto)).Select(up => up.UnidadPresentacion).FirstOrDefault();

                    // Converts quantity between units and presentations. With 12 units per
                    // presentation, tipo "9" turns 24 into 2 and 25 into 2, because integer
                    // division truncates. Tipo "1" turns 2 into 24, and any other tipo sends the
                    // quantity unchanged.
                    if (tipoCompra == "9" || tipoCompra == "18")
                    {
                        CantUnitaria = item.Cantidad / UnidadPresentacion;

                    }
                    else if (tipoCompra == "1")
                    {
                        CantUnitaria = item.Cantidad * UnidadPresentacion;
                    }
                    else
                    {
                        CantUnitaria = item.Cantidad;
                    }

                    ///Codigo para hacer el descuento en el caso de codigo invalido
                    double precioBusqueda = StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);
                    // Prices at or below 0.06, including 0 or a negative lookup result, are sent
                    // as 0.05 with alerta "1", so the service receives a flagged nominal price
                    // instead of zero.
                    if (precioBusqueda <= 0.06)
                    {
                        alerta = "1";
                        precio_Actualizado = 0.05;
                    }
                    else
                    {
                        precio_Actualizado = precioBusqueda;
                    }

                    // Each row holds IDPS, quantity, price, two "0" fields, IDPS again and the
                    // alert flag, in the order the service reads them.
                    List<string> producto = new List<string>();
                    producto.Add(item.IDPS);
                    producto.Add(Convert.ToString(CantUnitaria));
                    // F2 writes no group separators; a comma decimal separator is turned into a
                    // dot, so 1234.5 is sent as "1234.50".
                    producto.Add(precio_Actualizado.ToString("F2").Replace(",", "."));
                    producto.Add("0");
                    producto.Add("0");
                    producto.Add(item.IDPS);
                    producto.Add(alerta);
                    productosSaidsa.Add(producto);
                }

                // Produces a JSON array of string arrays, e.g.
                // [["A1","2","10.50","0","0","A1","0"]], sent as the "prod" field.
                ListaProductosPC = Newtonsoft.Json.JsonConvert.SerializeObject(productosSaidsa);

                urlSaidsa = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];

                WebClient client = new WebClient();
                NameValueCollection postData = new NameValueCollection()
                {
                    { "a", "pCatalogo" },
                    { "canal", canal },
                    { "tipo", "2" },
                    { "fpago", "ECOMERCIO" },
                    { "pagado", "1" },
                    { "ruc", doExt },
                    { "local", local },
                    { "localorg", local },
                };

                // Only the RED2 flow names a destination, the order's IdPeruShop. For "9" and "18"
                // that shop is already the origin local.
                if (tipoCompra != "9" && tipoCompra != "18")
                {
                    postData.Add("localdst", datosCompraPeIdop[0].IdPeruShop);
                }

                postData.Add("razon", nombreCompleto);
                postData.Add("dir_ruc", direccion);
                postData.Add("log", "CDR");
                postData.Add("not", notas);
                postData.Add("delivery", "0");
                postData.Add("dir", "");
                postData.Add("ubi", "");
                postData.Add("ref", "");
                postData.Add("moneda", "PEN");
                postData.Add("prod", ListaProductosPC);
                postData.Add("comprobante", "1");
                postData.Add("idpuntov", idPuntoVenta);
                postData.Add("idruc", idRuc);
                postData.Add("fpagodet", CIP);
                
                // UploadValues sends the fields URL-encoded in a POST and throws WebException when
                // the service answers with an error status or cannot be reached.
                byte[] response = client.UploadValues(urlSaidsa, "POST", postData);
                string result = System.Text.Encoding.UTF8.GetString(response);

                // An empty reply is replaced by a fixed literal, so callers always receive a
                // non-empty idop on success.
                idop = result != "" ? result : "8989898";
            }
            catch (WebException webex)
            {
                // A failed order call reaches the caller as an exception, with the service's
                // status and error body when it answered one; no empty idop is returned.
                var response = webex.Response as HttpWebResponse;
                // ProtocolError means the server did answer, so the response object is read here.
                // A 500 reply becomes a message like "500 Internal Server Error: <body>", with the
                // original exception kept as the inner one.
                if (webex.Status == WebExceptionStatus.ProtocolError)
                {
                    var content = ReadContent(response);
                    var webResponse = new WebResponse
                    {
                        StatusCode = response.StatusCode,
                        StatusDescription = response.StatusDescription,
                        Content = content
                    };
                    throw new WebException((int)webResponse.StatusCode + " " + webResponse.StatusDescription + ": " + webResponse.Content, webex, webex.Status, webex.Response);
                }
                // Timeouts, connection failures and other statuses rethrow the original exception
                // with its stack unchanged.
                throw;
            }
            return idop;
        }

        /// <summary>
        /// Posts a restock order for a CDR and returns the service reply as the idop. Unlike the
        /// purchase flow, quantities are never converted by presentation units and the alert flag
        /// is always "0". Any exception is rethrown to the caller.
        /// </summary>
        private string ObtenerIdopCompraCDR_Reposicion(string dniComprador, List<StockCDR> ListaPedido, string fecha)
        {

            List<List<string>> productosSaidsa = new List<List<string>>();

            string ListaProductosPC;
            string urlSaidsa;
            string idop = "";

            List<DatosPersonalesCDR> datosCDR = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            List<ProductoV2> ListaUnidadPresentacion = ProductoLN.getInstance().ListaUP_Producto();

            string nombreCompleto = datosCDR[0].Nombres + " " + datosCDR[0].ApellidoPat + " " + datosCDR[0].ApellidoMat;
            string direccion = datosCDR[0].Direccion.Replace("'", "");

            string notas = datosCDR[0].IdPS + " - " + fecha + "- Reposición";

            // A single fixed dni switches the whole order to the warehouse flow. Origin is
            // "AlmacenBSF" and destination "RedCovina", with canal DISTRIBUIDORAS and payment
            // EFECTIVO. Every other dni ships from "RedCovina" to its own IdPS on RED2 with an
            // empty payment form.
            string local = dniComprador == "759124444" ? "AlmacenBSF" : "RedCovina";
            string localDestino = dniComprador == "759124444" ? "RedCovina" : datosCDR[0].IdPS;
            string canal = dniComprador == "759124444" ? "DISTRIBUIDORAS" : "RED2";

            string fpago = dniComprador == "759124444" ? "EFECTIVO" : "";

            string idRuc = "";
            string idPuntoVenta = "";
            // Fixed ruc and point-of-sale ids are set only for the warehouse flow. For other dnis
            // they stay empty and are never posted.
            if (local == "AlmacenBSF")
            {
                idRuc = "286587";
                idPuntoVenta = "1836";
            }

            try
            {
                foreach (StockCDR item in ListaPedido)
                {

                    int CantUnitaria = 0;
                    double precio_producto = 0;

                    // Both branches send the quantity as stored.
                    if (local == "AlmacenBSF")
                    {
                        int UnidadPresentacion = ListaUnidadPresentacion.Where(up => up.IdProducto.Equals(item.IDProducto)).Select(up => up.UnidadPresentacion).FirstOrDefault();
                        CantUnitaria = item.Cantidad;
                    }
                    else
                    {
                        CantUnitaria = item.Cantidad;
                    }

                    // In the warehouse flow, the product-country price is scaled by 0.14, so
                    // 100.00 is sent as "14.00". Other dnis use the CDR price for that buyer.
                    precio_producto = dniComprador == "759124444" ? StockLN.getInstance().ObtenerPrecioXidPP_SD(item.IDProductoXPais)*.14 : StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);

                    List<string> producto = new List<string>();
                    producto.Add(item.IDPS);
                    producto.Add(Convert.ToString(CantUnitaria));
                    producto.Add(precio_producto.ToString("F2").Replace(",", "."));
                    producto.Add("0");
                    producto.Add("0");
                    producto.Add(item.IDPS);
                    producto.Add("0");
                    productosSaidsa.Add(producto);
                }

                ListaProductosPC = Newtonsoft.Json.JsonConvert.SerializeObject(productosSaidsa);

                urlSaidsa = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];

                WebClient client = new WebClient();
                NameValueCollection postData = new NameValueCollection()
                {
                    { "a", "pCatalogo" },
                    { "canal", canal },
                    { "tipo", "2" },
                    { "fpago", fpago },
                    { "pagado", "1" },
                    { "ruc", datosCDR[0].Documento },
                    { "local", local },
                    { "localorg", local },
                    { "localdst", localDestino },
                };

                postData.Add("razon", nombreCompleto);
                postData.Add("dir_ruc", direccion);
                postData.Add("log", "CDR");
                postData.Add("not", notas);
                postData.Add("delivery", "0");
                postData.Add("dir", "");
                postData.Add("ubi", "");
                postData.Add("ref", "");
                postData.Add("moneda", "PEN");
                postData.Add("prod", ListaProductosPC);
                // Receipt, point of sale, ruc id and payment detail are posted only in the
                // warehouse flow. The RED2 restock omits these four fields entirely.
                if (local == "AlmacenBSF")
                {
                    postData.Add("comprobante", "1");
                    postData.Add("idpuntov", idPuntoVenta);
                    postData.Add("idruc", idRuc);
                    postData.Add("fpagodet", "");
                }

                byte[] response = client.UploadValues(urlSaidsa, "POST", postData);
                string result = System.Text.Encoding.UTF8.GetString(response);

                // Same fallback as the purchase flow: an empty body still yields a non-empty idop.
                idop = result != "" ? result : "8989898";

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return idop;
        }
        /// <summary>
        /// Registers a deposit with action "pDepositos", fixed client and document values, and the
        /// given date, amount and local, then returns the idmove from the reply. The reply must be
        /// JSON, because JavaScriptSerializer throws on malformed input.
        /// </summary>
        private string ObtenerIdMove(string numOperacion, string fechaOperacion, string monto, string idLocal)
        {
            string respuesta = "";

            string pathDefault = Server.MapPath("~/imagenes/CONCENTRADO_DE_NONI.png");
            string image = Conversor(pathDefault);

            string urlSaidsa = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];
            WebClient client = new WebClient();
            NameValueCollection postData = new NameValueCollection()
            {
                { "a", "pDepositos" },
                { "idc", "227" },
                { "validado", "1" },
                { "nrodoc", "235662" },
                { "fechadep", fechaOperacion },
                { "monto", monto },
                { "local", idLocal },
                { "det", "" },
                { "tipopago", "2" },
                { "canales", "RED" },
                { "imag64", "" },
            };

            byte[] responseIDMOVE = client.UploadValues(urlSaidsa, "POST", postData);
            respuesta = System.Text.Encoding.UTF8.GetString(responseIDMOVE);

            var js = new System.Web.Script.Serialization.JavaScriptSerializer();
            var datos = js.Deserialize<Compra.GetIdMove>(respuesta);

            return datos.idmove;
        }
        /// <summary>
        /// Reads the whole file into memory and returns it as Base64, so 3 bytes become 4
        /// characters. File.ReadAllBytes throws if the path does not exist.
        /// </summary>
        private string Conversor(string Path)
        {
            var base64String = "";

            Byte[] bytes = File.ReadAllBytes(Path);
            base64String = Convert.ToBase64String(bytes);

            return base64String;
        }
        /// <summary>
        /// Finds the CDR period that contains fechaActual, then records a commission and a
        /// credit-line amount for each purchased item against that period.
        /// </summary>
        private void Comisiones_Linea_CDR(List<DetalleCompra> listaDetalleCompra, string CDR, DateTime fechaActual)
        {
            int idPeriodoCDR = 0;
            int j = 0;
            bool auxlinea = false;

            List<PERIODOCDR> lista_Periodos = CdrLN.getInstance().ListaPeriodoCDR();

            // Stops at the first period whose range contains the date. If none matches,
            // idPeriodoCDR stays 0 and the updates still run with that value.
            while (auxlinea == false && j < lista_Periodos.Count())
            {
                DateTime fechaInicioSemana = DateTime.ParseExact(lista_Periodos[j].FechaInicio, "d/M/yyyy", CultureInfo.InvariantCulture);
                // Dates are parsed as day/month/year. Adding one day to the end date and comparing
                // with "<" makes the whole last day belong to the period, up to midnight.
                DateTime fechaFinSemana = DateTime.ParseExact(lista_Periodos[j].FechaFin, "d/M/yyyy", CultureInfo.InvariantCulture).AddDays(1);

                if (fechaActual >= fechaInicioSemana && fechaActual < fechaFinSemana)
                {
                    auxlinea = true;
                    idPeriodoCDR = lista_Periodos[j].IdPeriodo;
                }
                j++;
            }

            foreach (DetalleCompra item in listaDetalleCompra)
            {
                // Only the first line-price row for the product is used, so the lookup must return
                // at least one row.
                List<Modelos.ProductoPais.Linea_PrecioCDR> LadPreCDR = ProductoLN.getInstance().ObtenerLineaPrecioCDR_By_IdProductoPais(item.CodigoProductoDC);
                // The CDR dni depends only on the CDR argument, so every item gets the same value.
                string DNI_CDR = CdrLN.getInstance().ObtenerDniCDR_By_IDPSCDR(CDR);

                double porcentajeLineaSM = ProductoLN.getInstance().ObtenerPorcentajeLineaCDR(DNI_CDR, LadPreCDR[0].idLinea) / 100;
                Modelos.Cliente.CDR.ComisionLineaCDR objcomisionLineaCDR = new ComisionLineaCDR()
                {
                    Comision = LadPreCDR[0].PrecioCDR * porcentajeLineaSM * item.Cantidad,
                    LineaCredito = item.Cantidad * LadPreCDR[0].PrecioCDR,
                    IDPeriodoCDR = idPeriodoCDR,
                    DniCDR = DNI_CDR
                };

                // The success flag is not checked, so a failed update for one item does not stop
                // the remaining items.
                bool EsComisionCDR = CdrLN.getInstance().ActualizarComisionLineaCDR(objcomisionLineaCDR);
            }
        }
        /// <summary>
        /// Creates the "recaudo" folder if needed and writes "idop.csv" with one "IDPS,quantity"
        /// line per item. File.CreateText overwrites an earlier file for the same idop.
        /// </summary>
        private void EnviarArchivoCSV(List<StockCDR> ListaPedido, string idop)
        {
            Directory.CreateDirectory(Server.MapPath("~/recaudo/"));
            string fullPath = Path.Combine(Server.MapPath("~/recaudo/"), idop + ".csv");

            using (StreamWriter sw = File.CreateText(fullPath))
            {
                foreach (StockCDR item in ListaPedido)
                {
                    // Converts units back to presentations: 24 units at 12 per presentation is
                    // written as 2.
                    string cant = (item.Cantidad / StockLN.getInstance().UnidadPorPresentacionXProducto(item.IDProducto)).ToString();
                    sw.Write(item.IDPS + "," + cant);
                    sw.WriteLine();
                }
            }
        }
        /// <summary>
        /// Spreads a purchase's points over each period returned for fechaSimple, then adds VIP
        /// points, VIP totals and hearts once in the commission period. Both VIP amounts come from
        /// PuntosTotal, and all promo amounts from PuntosTotalPromo.
        /// </summary>
        private void actualizarPuntos(string dni, string dniFactorComision, string dniPatrocinador, string packetesocio, Compra compraPC, DateTime fechaSimple, string idCliente)
        {
            // Se creo este método porque el proceso era muy extenso y tardaba mucho en dar respuesta en la vista.

            double puntosVIP = compraPC.PuntosTotal;
            double puntosVPR = compraPC.PuntosTotal;
            double puntosCMR = compraPC.PuntosTotalPromo;
            double puntosCMRAux = compraPC.PuntosTotalPromo;
            double puntosCDMVIP = compraPC.PuntosTotalPromo;
            string dniR = dni;
            int cantidadLado = 0;

            // perComi is the commission period mapped from the rank period of the purchase date.
            // It is used only by the updates after the loop.
            int idPeriodoRango = getPeriodoRango_Comision(fechaSimple);

            int perComi = PeriodoLN.getInstance().ObtenerIdperiodoRango_Comi(idPeriodoRango);

            //Traemos los dos periodos para agregar los puntos y otros en debito sumado a compra
            List<Periodo> ListaIdPeriodo = PeriodoLN.getInstance().ListarIdPeriodoPuntosFecha(fechaSimple);

            // Actualizamos en debito sumando con la compra en ambos periodos
            foreach (Periodo item in ListaIdPeriodo)
            {
                // The chain walk starts again from the buyer in every period, because uplines are
                // resolved per period.
                dniR = dni;
                cantidadLado = 0;

                // Pack "29" skips the factor-commission chain and credits only the direct-sale
                // upline.
                if (packetesocio != "29")
                {
                    List<string> ListaPadres = new List<string>();

                    // Walks up the factor-commission chain until an empty dni, in each period.
                    while (dniR != "")
                    {
                        dniR = ClienteLN.getInstance().ListarFactorComision(dniR, item.idPeriodo);
                        if (dniR != "")
                        {
                            ListaPadres.Add(dniR);
                        }

                    }

                    // The buyer receives the promo points in the third and fifth argument
                    // positions for this period.
                    CompraNegocios.getInstance().ActualizarPuntosComisiones(dni, 0, puntosCMRAux, 0, puntosCDMVIP, 0, item.idPeriodo);

                    foreach (string DniPadre in ListaPadres)
                    {
                        // For packs "05" and "06", the first upline gets only the fifth-position
                        // points. Every later upline, and every upline for other packs, also gets
                        // puntosCMR in the fourth position.
                        if ((packetesocio == "05" | packetesocio == "06") && cantidadLado == 0)
                        {
                            CompraNegocios.getInstance().ActualizarPuntosComisiones(ListaPadres[cantidadLado], 0, 0, 0, puntosCDMVIP, 0, item.idPeriodo);
                        }
                        else if (packetesocio != "29")
                        {
                            CompraNegocios.getInstance().ActualizarPuntosComisiones(ListaPadres[cantidadLado], 0, 0, puntosCMR, puntosCDMVIP, 0, item.idPeriodo);
                        }
                        cantidadLado++;
                    }
                    // VPR is recalculated for the factor-commission dni except for packs "05",
                    // "06" and "29".
                    if (packetesocio != "05" && packetesocio != "06" && packetesocio != "29")
                    {
                        //Actualiza los puntos VPR
                        bool respVPR = CompraNegocios.getInstance().ActualizarVPR(dniFactorComision, item.idPeriodo);
                    }

                    // For packs "05" and "06" with a factor-commission dni, the sponsor also
                    // receives the promo points in the third position.
                    if ((packetesocio == "05" || packetesocio == "06") && dniFactorComision != "")
                    {
                        CompraNegocios.getInstance().ActualizarPuntosComisiones(dniPatrocinador, 0, puntosCMRAux, 0, 0, 0, item.idPeriodo);
                    }
                }
                else
                {
                    // The direct-sale upline is looked up from the buyer's dni for this period.
                    string dniNuevo = ClienteLN.getInstance().ListarUpline_VentaDirecta(dniR, item.idPeriodo);

                    CompraNegocios.getInstance().ActualizarPuntosComisiones(dniNuevo, 0, puntosCMRAux, 0, 0, 0, item.idPeriodo);
                }
                //Registrar datos Rango Individual
                PuntosNegocios.getInstance().RegistrarDatosRangoIndividual(dni, item.idPeriodo);

            }

            //Actualiza los puntos VIP
            CompraNegocios.getInstance().ActualizarPuntosComisiones(dni, puntosVIP, 0, 0, 0, 0, perComi);

            //Actualiza los puntos VIP
            bool respVIP = CompraNegocios.getInstance().ActualizarPuntosVIP(dni, puntosVPR, perComi);

            //Actualiza los corazones
            CompraNegocios.getInstance().ActualizarCorazonesRed(perComi, idCliente, compraPC.Corazones);

            // The sponsor of a "05" or "06" purchase also receives the buyer's VIP total in the
            // commission period.
            if ((packetesocio == "05" || packetesocio == "06") && dniFactorComision != "")
            {
                bool respVIPVC = CompraNegocios.getInstance().ActualizarPuntosVIP(dniPatrocinador, puntosVPR, perComi);
            }
        }
    }
}
