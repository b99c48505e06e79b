/*
 * Backs a page where a fixed set of accounts lists, approves or deletes CDR stock requests.
 * Page_Load turns other users away on the first load, and every static web method repeats the
 * check through Autorizado before it calls StockLN, CdrLN, ProductoLN or ClienteLN. To approve a
 * request, the code finds the period that holds the purchase date and then picks a path by
 * purchase type: the line of credit, or an additional purchase. Both paths post the order to the
 * service named by the UrlPedidos setting and store the identifier it returns on the request. They
 * then record the money movement and add the products to the buyer's stock.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Services;
using Newtonsoft.Json;

namespace GarveLor
{
    public partial class AprobarPedidosCDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first GET, so a postback alone never re-evaluates them.
            // The web methods below are static and do not pass through here, which is why each one
            // calls Autorizado itself.
            if (!IsPostBack)
            {
                if (!System.Web.HttpContext.Current.Request.IsAuthenticated)
                {
                    // Response.Redirect(string) ends the response, so once a check redirects, the
                    // checks after it do not run for that request.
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
                // Only these four document numbers may stay on the page; Autorizado passes the
                // same type code and numbers to Acceso.Admite.
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "100000002" && Convert.ToString(Session["NumDocCliente"]) != "10000003" && Convert.ToString(Session["NumDocCliente"]) != "10000004")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }




        /// <summary>
        /// Every web method calls this first. When it returns false, the method returns null, false
        /// or nothing without doing any work.
        /// </summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "100000002", "10000003", "10000004");
        }

        [WebMethod]
        public static List<StockCDR> ListarSolicitudesTotales()
        {
            // Without filters, this lists a single day: both bounds are the same date, two hours
            // before now. At 01:30 on the 5th, both become the 4th.
            if (!Autorizado()) return null;
            List<StockCDR> listado = null;
            try
            {
                StockLN stocklen = StockLN.getInstance();

                var fecha = DateTime.Now;
                fecha = fecha.AddHours(-2);
                string fechaNueva1 = fecha.ToString("dd/MM/yyyy");
                fecha = DateTime.Now;
                fecha = fecha.AddHours(-2);
                listado = stocklen.ListarSolicitudesTotales(fechaNueva1, fecha.ToString("dd/MM/yyyy"));
            }
            catch (Exception ex)
            {
                // Any failure in the lookup reaches the client as null, the same value an
                // unauthorized caller gets.
                listado = null;
            }
            return listado;
        }

        [WebMethod]
        public static List<StockCDR> ListarSolicitudesTotalesFiltro(string fecha1, string fecha2)
        {
            if (!Autorizado()) return null;
            List<StockCDR> listado = null;
            try
            {
                // The two strings go through unchanged; the default listing above passes them in
                // dd/MM/yyyy form.
                listado = StockLN.getInstance().ListarSolicitudesTotales(fecha1, fecha2);
            }
            catch (Exception ex)
            {
                listado = null;
            }
            return listado;
        }

        [WebMethod]
        public static List<StockCDR> ListarProductosxSolicitud(string idSolicitud)
        {
            if (!Autorizado()) return null;
            // This conversion sits outside the try, so a non-numeric id throws to the caller
            // instead of returning null; a null id converts to 0.
            int id = Convert.ToInt32(idSolicitud);
            List<StockCDR> listado = null;
            try
            {
                listado = StockLN.getInstance().ListarProductosxSolicitud(id);
            }
            catch (Exception ex)
            {
                listado = null;
            }
            return listado;
        }

        [WebMethod]
        public static void EliminarSolicitudCDR(int idPedido, string documento, string TipoPagoS)
        {
            if (!Autorizado()) return;
            List<StockCDR> listado = null;
            listado = StockLN.getInstance().ListarProductosxSolicitud(idPedido);

            // Chooses which account gets the stock back. TipoPagoS "1" or "3", or documento
            // "00003", gives "99966698"; otherwise TipoPagoS "9" gives the caller's documento, and
            // anything else gives "00003". For example, TipoPagoS "9" with documento "123" returns
            // stock to "123".
            string RUC = TipoPagoS == "1" || TipoPagoS == "3" || documento == "00003" ? "99966698" : (TipoPagoS == "9" ? documento : "00003");
            // regresar stock CDR
            foreach (StockCDR item in listado)
            {
                // Each product's ordered quantity is added back to the chosen account.
                bool retornostockLOC = StockLN.getInstance().IncrementarStock_Pedido_YW(RUC, item.IDProductoXPais, item.Cantidad);
            }

            // The products are read before EliminarPedidoCDR runs, so the quantities restocked are
            // those of the order being removed.
            StockLN.getInstance().EliminarPedidoCDR(idPedido);
        }

        [WebMethod]
        public static bool AprobarSolicitudCDR(string idSolicitud, string dni, string fecha, double monto, string tipoCompra, string txTipoCompra)
        {
            if (!Autorizado()) return false;
            bool retorno = true;
            // Converted outside the try: a bad idSolicitud throws to the client instead of
            // returning false.
            int id = Convert.ToInt32(idSolicitud);
            try
            {
                int idPeriodo = 0;
                int i = 0;
                bool encontrado = false;
                // The purchase date is parsed with the server culture, while the period bounds
                // below use exact d/M/yyyy with the invariant culture.
                DateTime fechaCOM = Convert.ToDateTime(fecha);
                var ListPerido = CdrLN.getInstance().ListaPeriodoCDR();
                // The first period whose bounds contain the date wins, and both ends are
                // inclusive. If no period matches, idPeriodo stays 0 and is still passed on.
                while (!encontrado && i < ListPerido.Count())
                {
                    DateTime fechaInicio = DateTime.ParseExact(ListPerido[i].FechaInicio, "d/M/yyyy", CultureInfo.InvariantCulture);
                    DateTime fechaFin = DateTime.ParseExact(ListPerido[i].FechaFin, "d/M/yyyy", CultureInfo.InvariantCulture);

                    if (fechaCOM >= fechaInicio & fechaCOM <= fechaFin)
                    {
                        encontrado = true;
                        idPeriodo = ListPerido[i].IdPeriodo;
                    }
                    i++;
                }
                // Type 3 takes the line-of-credit path, and 10, 11, 13 and 14 take the additional
                // path. Any other type does nothing here but is still logged and returns true.
                switch (Convert.ToInt32(tipoCompra))
                {
                    case 3:
                        CompraLineaCredito(id, monto, idPeriodo, dni, fecha);
                        break;
                    case 10:
                        CompraAdicional_Emergencia(id, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;
                    case 11:
                        CompraAdicional_Emergencia(id, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;
                    case 13:
                        CompraAdicional_Emergencia(id, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;
                    case 14:
                        CompraAdicional_Emergencia(id, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;
                    default:
                        break;
                }

                var DniCom = Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);
                // The approver's document from the session is logged with a time shifted by two
                // hours and 32 minutes. A failure in the steps above skips this log.
                var registro = ClienteLN.getInstance().RegistroModificaciones(DniCom.Trim(),DateTime.Now.AddHours(-2).AddMinutes(-32), "Aprobar Pedidos", "IdSolicitud: " + idSolicitud.Trim() + " CDR: " + dni.Trim() + " Monto: " + monto.ToString() + " TipoPagoS: " + txTipoCompra.Trim());
            }
            catch (Exception ex)
            {
                // Exceptions from either purchase path end up here. Steps those paths already
                // finished, such as the posted order or a stock update, stay in place.
                retorno = false;
            }
            return retorno;
        }

        public static void CompraAdicional_Emergencia(int idPedido, string dniCDR, string tipoCom, int idTipoC, double monto, string fecha)
        {
            // The same product list feeds the posted order and the stock update, so both cover the
            // same items.
            List<StockCDR> listado = StockLN.getInstance().ListarProductosxSolicitud(idPedido);

            // This posts the order to the external service; its reply becomes the identifier
            // stored by ActualizarEstadoSolicitud.
            string nuevoid = ObtenerIdopCompraCDR_Adicional_Emergencia(dniCDR, listado, idPedido, tipoCom, idTipoC);

            string saldoLC = "";
            // The saldo value is always empty on this path, and the state date is now minus two
            // hours as dd/MM/yyyy.
            bool modificarpedido = StockLN.getInstance().ActualizarEstadoSolicitud(idPedido, nuevoid, saldoLC, DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"));

            string IdInicial = "0";

            // Records the approved amount as an investment of the chosen type, with IdInicial
            // fixed at "0".
            InversionCDR inrCDR = new InversionCDR
            {
                Fecha = DateTime.Now.AddHours(-2),
                Monto = Convert.ToDecimal(monto),
                DNICDR = dniCDR,
                IdInicial = IdInicial,
                TipoCompra = idTipoC
            };

            bool inversioncdr = CdrLN.getInstance().RegistroInversionCDR(inrCDR);

            foreach (StockCDR item in listado)
            {
                int cantid = item.Cantidad;
                // For types 10 and 13, the stock added is in units: quantity times the product's
                // UnidadPresentacion. For example, 3 × 12 adds 36. A product missing from the list
                // gets 0 from FirstOrDefault, so nothing is added. The posted order itself still
                // carries the raw quantity.
                if (idTipoC == 10 || idTipoC == 13)
                {
                    var ListalcUP = ProductoLN.getInstance().ListaUP_Producto();
                    var UPxID = ListalcUP.Where(up => up.IdProducto == item.IDProducto).Select(up => up.UnidadPresentacion).FirstOrDefault();
                    cantid = item.Cantidad * UPxID;
                }
                bool retornostockLOC = StockLN.getInstance().IncrementarStock_Pedido_YW(dniCDR, item.IDProductoXPais, cantid);
            }

        }

        /// <summary>
        /// This is the type 3 path; the amount charged is the full montoPago against the period
        /// found by the caller.
        /// </summary>
        public static void CompraLineaCredito(int idPedido, double montoPago, int idPeriodo, string documento, string fecha)
        {
            List<StockCDR> ListadoPedido = null;
            string nuevoid = "";
            string saldoLC = "";

            try
            {
                ListadoPedido = StockLN.getInstance().ListarProductosxSolicitud(idPedido);
                nuevoid = ObtenerIdopCompraCDR(documento, ListadoPedido, fecha);

                // The request is marked approved only after the external order returns its
                // identifier; if the post throws, the state stays unchanged.
                bool modificarpedido = StockLN.getInstance().ActualizarEstadoSolicitud(idPedido, nuevoid, saldoLC, DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"));

                //Registrar Sustraccion Monto aprobado - saldo

                SustraccionComisionesLC sus = new SustraccionComisionesLC()
                {
                    IdPeriodo = idPeriodo,
                    IdPedido = 0,
                    DniCDR = documento,
                    Fecha = DateTime.Now.AddHours(-2),
                    Monto_General = montoPago,
                    Concepto = "LINEA CREDITO",
                    Descripcion = "Compra con Saldo Disponible",
                };
                // The deduction is recorded with IdPedido 0, so it ties to the buyer and period,
                // not to this request.
                bool retornoComision = CdrLN.getInstance().RegistrarSustraccionComisionesLC(sus);

                foreach (StockCDR item in ListadoPedido)
                {
                    // On this path the stock added is the raw ordered quantity for the buyer's
                    // document.
                    bool retornostockLOC = StockLN.getInstance().IncrementarStock_Pedido_YW(documento, item.IDProductoXPais, item.Cantidad);
                }
            }
            catch (Exception ex)
            {
                // This rethrows to AprobarSolicitudCDR, which turns it into a false result.
                throw ex;
            }

        }

        /// <summary>
        /// Builds the order rows, posts them and returns the service's reply as the new order
        /// identifier. Only the first personal-data row is used, so an empty result throws.
        /// </summary>
        private static string ObtenerIdopCompraCDR(string dniComprador, List<StockCDR> ListaPedido, string fecha)
        {
            var ListaProductos = new List<List<string>>();
            var CDRdata = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            var ListalcUP = ProductoLN.getInstance().ListaUP_Producto();

            var nombreCliente = CDRdata[0].Nombres + " " + CDRdata[0].ApellidoPat + " " + CDRdata[0].ApellidoMat;
            // Single quotes are stripped from the address before it is sent.
            var DirCliente = CDRdata[0].Direccion.Replace("'", "");

            var nota = CDRdata[0].IdPS + " - " + fecha;
            var idOrPeruShop = "";

            // One hardcoded buyer document switches origin, destination, sales channel and payment
            // mode together. All other buyers ship from RedCovina to their own IdPS.
            string LocalOrigen = dniComprador == "759124444" ? "AlmacenBSF" : "RedCovina";
            string LocalDestino = dniComprador == "759124444" ? "RedCovina" : CDRdata[0].IdPS;
            string CanalVenta = dniComprador == "759124444" ? "DISTRIBUIDORAS" : "RED2";
            string modoPago = dniComprador == "759124444" ? "EFECTIVO" : "";

            string rucemisor = ""; // local
            string puntoventa = ""; // local

            if (LocalOrigen == "AlmacenBSF")
            {
                // These fixed issuer and point-of-sale ids are sent only for the AlmacenBSF
                // origin, along with the receipt flag below.
                rucemisor = "286587";
                puntoventa = "1836";
            }

            try
            {
                foreach (StockCDR item in ListaPedido)
                {
                    int cantid = 0;
                    if (LocalOrigen == "AlmacenBSF")
                    {
                        var UPxID = ListalcUP.Where(up => up.IdProducto == item.IDProducto).Select(up => up.UnidadPresentacion).FirstOrDefault();
                        cantid = item.Cantidad;
                    }
                    else
                    {
                        cantid = item.Cantidad;
                    }

                    string sireingresar = "0";

                    // For the hardcoded buyer, the price is the ObtenerPrecioXidPP_SD price times
                    // 0.14; everyone else gets their CDR price for the product.
                    double precioSinIGV = dniComprador == "759124444" ? StockLN.getInstance().ObtenerPrecioXidPP_SD(item.IDProductoXPais) * 0.14 : StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);
                    // Prices at or below 0.06 are raised to 0.05 and the row is flagged "1". For
                    // example, 0.04 becomes 0.05 with flag "1", while 0.10 stays as it is with
                    // flag "0".
                    if (precioSinIGV <= 0.06)
                    {
                        sireingresar = "1";
                        precioSinIGV = 0.05;
                    }

                    List<string> itemproducto = new List<string>();
                    itemproducto.Add(item.IDPS);
                    itemproducto.Add(Convert.ToString(cantid));
                    // F2 follows the server culture, so a comma decimal such as "12,50" is turned
                    // into "12.50" before it is sent.
                    itemproducto.Add(precioSinIGV.ToString("F2").Replace(",", ".")); // PRECIO BASE !!!
                    itemproducto.Add("0");
                    itemproducto.Add("0");
                    itemproducto.Add(item.IDPS);
                    itemproducto.Add(sireingresar);
                    // Each row holds seven strings: IDPS, quantity, price, two zeros, IDPS again
                    // and the flag. It is serialized as a JSON array of arrays.
                    ListaProductos.Add(itemproducto);


                }

                string productos = JsonConvert.SerializeObject(ListaProductos);
                string urlFinal = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];
                using (var webClient = new WebClient())
                {
                    var pars = new NameValueCollection();
                    pars.Add("a", "pCatalogo");
                    pars.Add("canal", CanalVenta); //DISTRIBUIDORAS
                    pars.Add("tipo", "2");
                    pars.Add("fpago", modoPago);
                    pars.Add("pagado", "1");
                    pars.Add("ruc", CDRdata[0].Documento);
                    pars.Add("local", LocalOrigen);           //Local
                    pars.Add("localorg", LocalOrigen);
                    pars.Add("localdst", LocalDestino);
                    pars.Add("razon", nombreCliente);
                    pars.Add("dir_ruc", DirCliente);
                    pars.Add("log", "CDR");
                    pars.Add("not", nota);
                    pars.Add("delivery", "0");
                    pars.Add("dir", "");
                    pars.Add("ubi", "");
                    pars.Add("ref", "");
                    pars.Add("moneda", "PEN");
                    pars.Add("prod", productos);
                    if (LocalOrigen == "AlmacenBSF")
                    {
                        pars.Add("comprobante", "1");
                        pars.Add("idpuntov", puntoventa);
                        pars.Add("idruc", rucemisor);
                        pars.Add("fpagodet", "");
                    }
                    // The form is posted URL-encoded, and the UTF-8 reply is taken whole as the
                    // identifier. An empty reply is replaced by a fixed constant.
                    var response = webClient.UploadValues(urlFinal, "POST", pars);
                    string utf8 = System.Text.Encoding.UTF8.GetString(response);
                    idOrPeruShop = utf8 != "" ? utf8 : "8989898";
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return idOrPeruShop;
        }



        /// <summary>
        /// Posts an additional purchase, unpaid, to the same service. The address, note and
        /// destination come from the purchase record for IdPedido, not from the buyer's personal
        /// data.
        /// </summary>
        private static string ObtenerIdopCompraCDR_Adicional_Emergencia(string dniComprador, List<StockCDR> ListaPedido, int IdPedido, string tipoCompra, int idTipoC)
        {
            var ListaProductos = new List<List<string>>();
            var CDRdata = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            var CargaCompra = CdrLN.getInstance().ListaDatosCompra_YW(IdPedido);

            var nombreCliente = CDRdata[0].Nombres + " " + CDRdata[0].ApellidoPat + " " + CDRdata[0].ApellidoMat;
            var DirCliente = CargaCompra[0].Direccion.Replace("'", "");

            var nota = CargaCompra[0].IdPeruShop + " - " + CargaCompra[0].FechaPedido + " - " + tipoCompra;
            var idOrPeruShop = "";

            // CANJE Y DEPOSITO
            string LocalOrigen = "RedCovina";
            // Types 10 and 11 are sent as DEPOSITO and the others as CANJE; this value goes in the
            // payment field.
            string LocalDestino = (idTipoC == 10 || idTipoC == 11) ? "DEPOSITO" : "CANJE";
            string CanalVenta = "RED2";
            string IDSDNICDR = CDRdata[0].Documento;

            try
            {
                foreach (StockCDR item in ListaPedido)
                {
                    int cantid = 0;
                    cantid = item.Cantidad;
                    // There is no minimum price here, and every row's flag is "0".
                    double precioSinIGV = StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);

                    List<string> itemproducto = new List<string>();
                    itemproducto.Add(item.IDPS);
                    itemproducto.Add(Convert.ToString(cantid));
                    itemproducto.Add(precioSinIGV.ToString("F2").Replace(",", ".")); // PRECIO BASE !!!
                    itemproducto.Add("0");
                    itemproducto.Add("0");
                    itemproducto.Add(item.IDPS);
                    itemproducto.Add("0");
                    ListaProductos.Add(itemproducto);

                }

                string productos = JsonConvert.SerializeObject(ListaProductos);
                string urlFinal = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];
                using (var webClient = new WebClient())
                {
                    var pars = new NameValueCollection();
                    pars.Add("a", "pCatalogo");
                    pars.Add("canal", CanalVenta);
                    pars.Add("tipo", "2");
                    pars.Add("fpago", LocalDestino);
                    // Unlike the line-of-credit order, this one is marked unpaid and sends no
                    // receipt or issuer fields.
                    pars.Add("pagado", "0");
                    pars.Add("ruc", IDSDNICDR);
                    pars.Add("local", LocalOrigen);           //Local
                    pars.Add("localorg", LocalOrigen);
                    pars.Add("localdst", CargaCompra[0].IdPeruShop);
                    pars.Add("razon", nombreCliente);
                    pars.Add("dir_ruc", DirCliente);
                    pars.Add("log", "CDR");
                    pars.Add("not", nota);
                    pars.Add("delivery", "0");
                    pars.Add("dir", "");
                    pars.Add("ubi", "");
                    pars.Add("ref", "");
                    pars.Add("moneda", "PEN");
                    pars.Add("prod", productos);
                    var response = webClient.UploadValues(urlFinal, "POST", pars);
                    string utf8 = System.Text.Encoding.UTF8.GetString(response);
                    // The empty-reply fallback is the same constant as on the line-of-credit path,
                    // so both paths store it the same way.
                    idOrPeruShop = utf8 != "" ? utf8 : "8989898";
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return idOrPeruShop;
        }
    }
}
