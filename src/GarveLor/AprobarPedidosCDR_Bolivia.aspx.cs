/*
 * Backs an admin page where pending CDR orders in the Bolivia listing are listed by date,
 * inspected per product, approved or deleted. Every page method calls Autorizado first, because
 * Page_Load only guards the page render. Approval finds the period that contains the request date
 * and dispatches on the purchase type. For the handled types it posts the order to the endpoint in
 * the UrlPedidos app setting, stores the returned Idop on the request, records a credit-line
 * deduction or an investment entry, and adds each product's quantity to the CDR's stock. Deletion
 * returns the quantities to a stock owner chosen from the payment type, then removes the order.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace GarveLor
{
    public partial class AprobarPedidosCDR_Bolivia : System.Web.UI.Page
    {
        /// <summary>
        /// Checks run only on the first request, not on postbacks. Response.Redirect(string) ends
        /// the response, so the first failing check decides where the user goes.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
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

                // Only these four session documents may stay on the page; any other client of type
                // "10" is sent to Principal.aspx.
                if (Convert.ToString(Session["NumDocCliente"]) != "45750970" && Convert.ToString(Session["NumDocCliente"]) != "730115832" &&
                    Convert.ToString(Session["NumDocCliente"]) != "01901931" && Convert.ToString(Session["NumDocCliente"]) != "17397862")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>
        /// Passes the same client type and the same four documents that Page_Load checks, so page
        /// methods apply the same gate as the rendered page.
        /// </summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "45750970", "730115832", "01901931", "17397862");
        }

        [WebMethod]
        public static List<StockCDR> ListarSolicitudesTotales()
        {
            // An unauthorized caller gets the same null that a failed query returns.
            if (!Autorizado()) return null;
            List<StockCDR> lstProductos = null;
            try
            {
                StockLN stockLN = StockLN.getInstance();
                // Both bounds are the current date shifted two hours back, in dd/MM/yyyy, so only
                // that one day is listed. For example, at 01:30 the shift gives the previous day's
                // date.
                lstProductos = stockLN.ListarSolicitudesTotalesBolivia(DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"), DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"));
            }
            catch (Exception)
            {
                // Any exception becomes a null result, so the client cannot tell a failure from an
                // unauthorized call.
                lstProductos = null;
            }

            return lstProductos;
        }

        [WebMethod]
        public static List<StockCDR> ListarSolicitudesTotalesFiltro(string fecha1, string fecha2)
        {
            if (!Autorizado()) return null;
            List<StockCDR> lstProductos = null;
            try
            {
                StockLN stockLN = StockLN.getInstance();
                // The dates are passed on exactly as received; their format is not checked here.
                lstProductos = stockLN.ListarSolicitudesTotalesBolivia(fecha1, fecha2);
            }
            catch (Exception)
            {
                lstProductos = null;
            }

            return lstProductos;
        }

        [WebMethod]
        public static List<StockCDR> ListarProductosxSolicitud(string idSolicitud)
        {
            if (!Autorizado()) return null;
            // This parse sits outside the try, so a non-numeric id throws to the caller instead of
            // returning null.
            int idSol = Convert.ToInt32(idSolicitud);
            List<StockCDR> lstProductos = null;
            try
            {
                StockLN stockLN = StockLN.getInstance();
                lstProductos = stockLN.ListarProductosxSolicitud(idSol);                               
            }
            catch (Exception)
            {
                lstProductos = null;
            }

            return lstProductos;
        }

        [WebMethod]
        public static void EliminarSolicitudCDR(int idPedido, string documento, string TipoPagoS)
        {
            if (!Autorizado()) return;
            List<StockCDR> lstProductos = null;
            // The product lines are read before the order is deleted, because they give the
            // quantities to put back into stock.
            lstProductos = StockLN.getInstance().ListarProductosxSolicitud(idPedido);
            string Documentonow = "";

            // Picks who gets the stock back. Types "1" and "3", or document "00003", restore to
            // "99966698". Type "9" restores to the given document. Any other type restores to
            // "00003". For example, TipoPagoS "9" with documento "A" adds the quantities to A's
            // stock.
            if (TipoPagoS == "1" || TipoPagoS == "3" || documento == "00003")
            {
                Documentonow = "99966698";
            }
            else if (TipoPagoS == "9") // Caso de que el pedido sea del CDR y se realizo en nombre de otro CDR
            {
                Documentonow = documento;
            }
            else
            {
                Documentonow = "00003";
            }


            // Nothing here catches exceptions: if one increment throws, the earlier increments
            // stay applied and the order is not deleted.
            foreach (StockCDR item in lstProductos)
            {
                bool upd = StockLN.getInstance().IncrementarStock_Pedido_YW(Documentonow, item.IDProductoXPais, item.Cantidad);
            }

            // The order is removed only after every product line has been returned to stock.
            StockLN.getInstance().EliminarPedidoCDR(idPedido);
        }
        [WebMethod]
        public static bool AprobarSolicitudCDR(string idSolicitud, string dni, string fecha, double monto, string tipoCompra, string txTipoCompra)
        {
            if (!Autorizado()) return false;
            bool rpta = true;
            // Parsed before the try, so a non-numeric idSolicitud throws to the caller instead of
            // returning false.
            int idSol = Convert.ToInt32(idSolicitud);
            try
            {
                int idPeriodo = 0;
                int i = 0;
                bool contPeriodo = false;
                DateTime fechaConvert = Convert.ToDateTime(fecha);
                // Finds the first period whose inclusive range contains fecha; if none matches,
                // idPeriodo stays 0. The bounds parse as d/M/yyyy at midnight, so a fecha with a
                // time of day on the FechaFin day falls outside that period.
                List<PERIODOCDR> lstPeriodo = CdrLN.getInstance().ListaPeriodoCDR();

                while (contPeriodo == false && i < lstPeriodo.Count())
                {
                    DateTime FechaInicio = DateTime.ParseExact(lstPeriodo[i].FechaInicio, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime FechaFin = DateTime.ParseExact(lstPeriodo[i].FechaFin, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                    if (fechaConvert >= FechaInicio && fechaConvert <= FechaFin)
                    {
                        contPeriodo = true;
                        idPeriodo = lstPeriodo[i].IdPeriodo;
                    }
                    i++;
                }

                // Type 3 uses the credit-line path, which alone needs idPeriodo. Types 10, 11, 13
                // and 14 share the additional/emergency path. Type 12, and any unlisted type, does
                // no purchase work and is only logged.
                switch (Convert.ToInt32(tipoCompra))  // Definiendo que tipo de solicitud es y asignandole una defincion al tipo de compra y al concepto
                {
                    case 3:
                        CompraLineaCredito(idSol, monto, idPeriodo, dni, fecha);
                        break;

                    case 10:
                        CompraAdicional_Emergencia(idSol, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;

                    case 11:
                        CompraAdicional_Emergencia(idSol, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;

                    case 13:
                        CompraAdicional_Emergencia(idSol, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;

                    case 14:
                        CompraAdicional_Emergencia(idSol, dni, txTipoCompra, Convert.ToInt32(tipoCompra), monto, fecha);
                        break;

                    case 12:
                        break;
                }

                // The log is written only after the dispatch succeeds, so a failed approval leaves
                // no log entry.
                string DocumentoCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // The log timestamp is the current time minus 2 hours 32 minutes.
                bool registroModificaciones = ClienteLN.getInstance().RegistroModificaciones(DocumentoCliente.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Aprobar Pedidos", "IdSolicitud: " + idSolicitud.Trim() + " CDR: " + dni.Trim() + " Monto: " + monto.ToString() + " TipoPagoS: " + txTipoCompra.Trim());
            }
            catch (Exception ex)
            {
                // Exceptions rethrown by the helpers end up here as false, but any stock, status
                // or ledger changes made before the failure stay in place.
                rpta = false;
            }

            return rpta;
        }
        /// <summary>
        /// Runs in this order: post the order for its Idop, store that Idop on the request with an
        /// empty status, record an investment with IdInicial "0" and the purchase type, then add
        /// each line's quantity to the CDR's stock. Nothing here catches exceptions, so a failure
        /// stops the remaining steps.
        /// </summary>
        public static void CompraAdicional_Emergencia(int idPedido, string dniCDR, string tipoCom, int idTipoC, double monto, string fecha)
        {
            List<StockCDR> lstProductos = StockLN.getInstance().ListarProductosxSolicitud(idPedido);
            string Idop = ObtenerIdopCompraCDR_Adicional_Emergencia(dniCDR, lstProductos, idPedido, tipoCom, idTipoC);
            string estadoSol = "";
            bool reglaSQL = StockLN.getInstance().ActualizarEstadoSolicitud(idPedido, Idop, estadoSol, DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"));
            string idInicial = "0";

            InversionCDR inversionCDR = new InversionCDR();
            inversionCDR.Fecha = DateTime.Now.AddHours(-2);
            // The amount arrives as a double and is stored as a decimal in the investment record.
            inversionCDR.Monto = Convert.ToDecimal(monto);
            inversionCDR.DNICDR = dniCDR;
            inversionCDR.IdInicial = idInicial;
            inversionCDR.TipoCompra = idTipoC;
            bool rpta = CdrLN.getInstance().RegistroInversionCDR(inversionCDR);

            foreach (StockCDR item in lstProductos)
            {
                bool upd = StockLN.getInstance().IncrementarStock_Pedido_YW(dniCDR, item.IDProductoXPais, item.Cantidad);
            }
        }
        /// <summary>
        /// Follows the same order as the emergency path, but records a "LINEA CREDITO" deduction
        /// for the found period, with IdPedido 0, instead of an investment.
        /// </summary>
        public static void CompraLineaCredito(int idPedido, double montoPago, int idPeriodo, string documento, string fecha)
        {
            List<StockCDR> lstProductos = null;
            string Idop = "";
            string estadoSol = "";

            try
            {
                lstProductos = StockLN.getInstance().ListarProductosxSolicitud(idPedido);
                Idop = ObtenerIdopCompraCDR(documento, lstProductos, fecha);
                bool reglaSQL = StockLN.getInstance().ActualizarEstadoSolicitud(idPedido, Idop, estadoSol, DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy"));

                SustraccionComisionesLC registroSQL = new SustraccionComisionesLC
                {
                    IdPeriodo = idPeriodo,
                    IdPedido = 0,
                    DniCDR = documento,
                    Fecha = DateTime.Now.AddHours(-2),
                    Monto_General = montoPago,
                    Concepto = "LINEA CREDITO",
                    Descripcion = "Compra con Saldo Disponible"
                };
                bool rpta = CdrLN.getInstance().RegistrarSustraccionComisionesLC(registroSQL);

                foreach (StockCDR item in lstProductos)
                {
                    bool upd = StockLN.getInstance().IncrementarStock_Pedido_YW(documento, item.IDProductoXPais, item.Cantidad);
                }
            }
            catch (Exception ex)
            {
                // Rethrown so that AprobarSolicitudCDR catches the failure and returns false.
                throw ex;
            }
        }
        /// <summary>
        /// Builds one row per product line, posts them with the buyer's data as a form, and returns
        /// the response body as the Idop. Buyer "759124444" changes the origin, destination,
        /// channel, payment form and unit price, and adds the idruc and idpuntov fields.
        /// </summary>
        static string ObtenerIdopCompraCDR(string dniComprador, List<StockCDR> ListaPedido, string fecha)
        {
            List<List<string>> list = new List<List<string>>();
            List<DatosPersonalesCDR> datosCDR = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            List<ProductoV2> upp = ProductoLN.getInstance().ListaUP_Producto();
            // Only the first personal-data row is used; an empty list throws, which the caller
            // turns into false.
            string Nombre = datosCDR[0].Nombres + " " + datosCDR[0].ApellidoPat + " " + datosCDR[0].ApellidoMat;
            // Single quotes are removed from the address before it is sent.
            string direccion = datosCDR[0].Direccion.Replace("'", "");
            string noteStr = datosCDR[0].IdPS + " - " + fecha;
            string res = "";
            // For "759124444" the order goes from AlmacenBSF to RedAndina on DISTRIBUIDORAS with
            // EFECTIVO. Any other buyer orders from RedAndina to its own IdPS on RED2, with an
            // empty payment form.
            string localPedido = dniComprador == "759124444" ? "AlmacenBSF" : "RedAndina";
            string localDestino = dniComprador == "759124444" ? "RedAndina" : datosCDR[0].IdPS;
            string canalP = dniComprador == "759124444" ? "DISTRIBUIDORAS" : "RED2";
            string formaPago = dniComprador == "759124444" ? "EFECTIVO" : "";
            string idruc = "";
            string idpuntov =  "";
            if(localPedido == "AlmacenBSF")
            {
                idruc = "286587";
                idpuntov = "1836";
            } 
            try
            {
                foreach (StockCDR item in ListaPedido)
                {
                    int CantidadPedido = 0;
                    if (localPedido == "AlmacenBSF")
                    {
                        int UP = upp.Where(up => up.IdProducto == item.IDProducto).Select(up => up.UnidadPresentacion).FirstOrDefault();
                        CantidadPedido = item.Cantidad;
                    }
                    else
                        CantidadPedido = item.Cantidad;

                    // For "759124444" the price is the ObtenerPrecioXidPP_SD price times 0.14, so
                    // 100.00 becomes 14.00. Any other buyer gets its CDR-specific price.
                    double precio_UPP_Cdr = dniComprador == "759124444" ? StockLN.getInstance().ObtenerPrecioXidPP_SD(item.IDProductoXPais) * 0.14 : StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);
                    // Each row is a JSON array, so position carries the meaning: IDPS, quantity,
                    // price, "0", "0", IDPS again, "0".
                    List<string> p_list = new List<string>();
                    p_list.Add(item.IDPS);
                    p_list.Add(Convert.ToString(CantidadPedido));
                    // F2 formats in the current culture, so a comma decimal separator is turned
                    // into a point. For example, "14,50" becomes "14.50".
                    p_list.Add(precio_UPP_Cdr.ToString("F2").Replace(",", "."));
                    p_list.Add("0");
                    p_list.Add("0");
                    p_list.Add(item.IDPS);
                    p_list.Add("0");
                    list.Add(p_list);
                }

                // The result is an array of arrays, for example
                // [["X","2","14.00","0","0","X","0"]].
                string data = JsonConvert.SerializeObject(list);
                string uri = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];

                using (WebClient wb = new WebClient())
                {
                    NameValueCollection col = new NameValueCollection();
                    col.Add("a", "pCatalogo");
                    col.Add("canal", canalP);
                    col.Add("tipo", "2");
                    col.Add("fpago", formaPago);
                    // The order is sent as already paid ("1"); the emergency path sends "0".
                    col.Add("pagado", "1");
                    col.Add("ruc", datosCDR[0].Documento);
                    col.Add("local", localPedido);
                    col.Add("localorg", localPedido);
                    col.Add("localdst", localDestino);
                    col.Add("razon", Nombre);
                    col.Add("dir_ruc", direccion);
                    col.Add("log", "CDR");
                    col.Add("not", noteStr);
                    col.Add("delivery", "0");
                    col.Add("dir", "");
                    col.Add("ubi", "");
                    col.Add("ref", "");
                    col.Add("moneda", "PEN");
                    col.Add("prod", data);
                    // These four fields are added only for orders from AlmacenBSF.
                    if (localPedido == "AlmacenBSF")
                    {
                        col.Add("comprobante", "1");
                        col.Add("idpuntov", idpuntov);
                        col.Add("idruc", idruc);
                        col.Add("fpagodet", "");
                    }



                    // UploadValues sends the collection as a form-encoded POST, and the response
                    // bytes are read as UTF-8.
                    byte[] responsebytes = wb.UploadValues(uri, "POST", col);
                    string idop = Encoding.UTF8.GetString(responsebytes);
                    // An empty response is replaced by "8989898", so an empty Idop is never stored
                    // on the request.
                    res = idop == "" ? "8989898" : idop;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return res;
        }

        /// <summary>
        /// Differs from ObtenerIdopCompraCDR in where its data comes from. The address and
        /// destination come from the order's purchase data, not the CDR's personal data. The price
        /// is always the CDR price, the payment is DEPOSITO for types 10 and 11 and CANJE
        /// otherwise, and the order is marked unpaid.
        /// </summary>
        static string ObtenerIdopCompraCDR_Adicional_Emergencia(string dniComprador, List<StockCDR> ListaPedido, int IdPedido, string tipoCompra, int idTipoC)
        {
            List<List<string>> list = new List<List<string>>();
            List<DatosPersonalesCDR> datosCDR = CdrLN.getInstance().ListaDatosPersonalesCDR(dniComprador);
            List<DatosCompraPE_IDOP> DatosPE = CdrLN.getInstance().ListaDatosCompra_YW(IdPedido);
            string Nombre = datosCDR[0].Nombres + " " + datosCDR[0].ApellidoPat + " " + datosCDR[0].ApellidoMat;
            string direccion = DatosPE[0].Direccion.Replace("'", "");
            // The note joins the order's IdPeruShop, its order date and the purchase-type text,
            // separated by " - ".
            string noteStr = DatosPE[0].IdPeruShop + " - " + DatosPE[0].FechaPedido + " - " + tipoCompra;
            string res = "";
            string localPedido = "RedAndina";
            string formaPago = idTipoC == 10 || idTipoC == 11 ? "DEPOSITO" : "CANJE";
            string canalP = "RED2";
            var DocumentoCliente = datosCDR[0].Documento;

            try
            {
                foreach (StockCDR item in ListaPedido)
                {
                    double precio_UPP_Cdr = StockLN.getInstance().ObtenerPrecioCdrXIDPP(item.IDProductoXPais, dniComprador);
                    List<string> p_list = new List<string>();
                    p_list.Add(item.IDPS);
                    p_list.Add(Convert.ToString(item.Cantidad));
                    p_list.Add(precio_UPP_Cdr.ToString("F2").Replace(",", "."));
                    p_list.Add("0");
                    p_list.Add("0");
                    p_list.Add(item.IDPS);
                    p_list.Add("0");
                    list.Add(p_list);
                }

                string data = JsonConvert.SerializeObject(list);
                string uri = System.Configuration.ConfigurationManager.AppSettings["UrlPedidos"];

                using (WebClient wb = new WebClient())
                {
                    NameValueCollection col = new NameValueCollection();
                    col.Add("a", "pCatalogo");
                    col.Add("canal", canalP);
                    col.Add("tipo", "2");
                    col.Add("fpago", formaPago);
                    col.Add("pagado", "0");
                    col.Add("ruc", DocumentoCliente);
                    col.Add("local", localPedido);
                    col.Add("localorg", localPedido);
                    col.Add("localdst", DatosPE[0].IdPeruShop);
                    col.Add("razon", Nombre);
                    col.Add("dir_ruc", direccion);
                    col.Add("log", "CDR");
                    col.Add("not", noteStr);
                    col.Add("delivery", "0");
                    col.Add("dir", "");
                    col.Add("ubi", "");
                    col.Add("ref", "");
                    col.Add("moneda", "PEN");
                    col.Add("prod", data);

                    byte[] responsebytes = wb.UploadValues(uri, "POST", col);
                    string idop = Encoding.UTF8.GetString(responsebytes);
                    res = idop == "" ? "8989898" : idop;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return res;
        }
    }
}
