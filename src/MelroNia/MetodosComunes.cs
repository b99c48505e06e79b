// What the purchase pages (ReporteCompras, DetalleDeCompra) and the Autocompletado web service share (callers import it
// with "using static").
using Modelos;
using Negocios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace MelroNia
{
    /// <summary>
    /// Plain holder for an HTTP status code, a body text and a status description; nothing in this
    /// file sets or reads it.
    /// </summary>
    public class WebResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Content { get; set; }
        public string StatusDescription { get; set; }
    }

    public static class MetodosComunes
    {
        /// <summary>
        /// Reads the whole response body as one string. It returns an empty string, not null, when
        /// the response gives no stream. The using block disposes the stream once the text has been
        /// read.
        /// </summary>
        public static string ReadContent(HttpWebResponse webResponse)
        {
            using (Stream responseStream = webResponse.GetResponseStream())
            {
                if (responseStream == null)
                {
                    return string.Empty;
                }
                StreamReader reader = new StreamReader(responseStream);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Builds the full series from the voucher kind and the branch's stored series, then asks
        /// the orders service for that branch's points of sale. It returns the id of the first
        /// point whose series matches, or null when none does.
        /// </summary>
        public static string ObtenerIdPuntoVenta(string cdrVenta, string Comprobante)
        {
            #region consultando los datos del ws

            string idPuntoVenta = "";
            string Serie = "";
            string serieComp = "";

            // Any value other than exactly "Factura" is treated as a "B" series. For example, a
            // stored series of " 001 " with "Factura" gives "F001".
            serieComp = Comprobante == "Factura" ? "F" : "B";

            Serie = serieComp + CdrLN.getInstance().ObtenerSerieCDR(cdrVenta).Trim();

            List<Cliente.CDR.DatoSeriePS> listaPuntVenta = new List<Cliente.CDR.DatoSeriePS>();
            string url = ConfigurationManager.AppSettings["UrlPedidos"];
            var myWebClient = new WebClient();
            var pars = new NameValueCollection();

            // The action value is sent exactly as written here.
            pars.Add("a", "puntosvemta");
            pars.Add("local", cdrVenta);

            byte[] responseBytes = myWebClient.UploadValues(url, "POST", pars);
            string responserequest = Encoding.UTF8.GetString(responseBytes);

            JavaScriptSerializer js = new JavaScriptSerializer();

            Cliente.CDR.ListaCDRPuntoVenta listaPS = js.Deserialize<Cliente.CDR.ListaCDRPuntoVenta>(responserequest);
            // Each entry in puntos is a positional list: index 0 is the document type, 1 is the
            // series and 2 is the point-of-sale id.
            foreach (System.Collections.IList c in listaPS.puntos)
            {

                var puntoVenta = new Cliente.CDR.DatoSeriePS();
                puntoVenta.TipoDoc = c[0].ToString();
                puntoVenta.SerieDoc = c[1].ToString();
                puntoVenta.IdPuntoVenta = c[2].ToString();
                listaPuntVenta.Add(puntoVenta);
            }

            // Both sides are compared after trimming, and the comparison is case-sensitive.
            idPuntoVenta = listaPuntVenta.Where(c => c.SerieDoc.Trim() == Serie).Select(c => c.IdPuntoVenta.Trim()).FirstOrDefault();
            #endregion

            return idPuntoVenta;
        }

        /// <summary>
        /// Returns the id already stored locally for the document. Only when that lookup gives ""
        /// does it build a name and address, register them with the orders service, and store the
        /// returned id locally.
        /// </summary>
        public static string ObtenerIdRUC(string documento, string comprobante, string nombreDNI, string direccionDNI, string DireccionRUC, string origen = "socio")
        {
            string idruc = "";
            string nombre = "";
            string direccion = "";
            string correo = "";
            string tipoComprobante = "";

            // Exactly "Boleta" maps to type "1"; every other voucher kind maps to "6".
            tipoComprobante = comprobante == "Boleta" ? "1" : "6";

            idruc = CompraNegocios.getInstance().ConsultaIdRUC(documento);

            if (idruc == "")
            {
                if (comprobante == "Factura")
                {
                    // For invoices, the name and address come from the RUC lookup service. If that
                    // service returns no data, nombre stays "" and nothing is registered.
                    var datoRUC = DatosFacturaWS(documento);

                    if (datoRUC.data != null)
                    {
                        nombre = datoRUC.data.name;
                        // An address that is null, "" or "-" falls back to the caller's
                        // DireccionRUC. Otherwise the address is built as region / province /
                        // district / address with apostrophes removed.
                        direccion = datoRUC.data.address == null || datoRUC.data.address == "" || datoRUC.data.address == "-" ? DireccionRUC : (datoRUC.data.region.Replace("'", "") + " / " + datoRUC.data.province.Replace("'", "") + " / " + datoRUC.data.district.Replace("'", "") + " / " + datoRUC.data.address.Replace("'", ""));
                    }
                }
                else
                {
                    nombre = nombreDNI;
                    direccion = direccionDNI;
                }

                // With no name, the method returns the empty id from the local lookup and makes no
                // remote call.
                if (nombre != "")
                {
                    #region consultando los datos del ws

                    string url = ConfigurationManager.AppSettings["UrlPedidos"];
                    var myWebClient = new WebClient();
                    var pars = new NameValueCollection();

                    pars.Add("a", "addruc");
                    // The same document number is sent as both login and ruc, and mail is always
                    // sent empty.
                    pars.Add("login", documento);
                    pars.Add("ruc", documento);
                    pars.Add("razon", nombre);
                    pars.Add("dir_ruc", direccion);
                    pars.Add("tipod", tipoComprobante);
                    pars.Add("mail", correo);

                    byte[] responseBytes = myWebClient.UploadValues(url, "POST", pars);
                    string responserequest = Encoding.UTF8.GetString(responseBytes);

                    // The raw response body is used as the id, with no parsing or trimming.
                    idruc = responserequest;

                    #endregion

                    if (documento != "")
                    {
                        // The id is stored with the current local time minus two hours. The
                        // returned flag is not checked.
                        bool registroidRuc = CompraNegocios.getInstance().RegistroIdRuc(documento, idruc, DateTime.Now.AddHours(-2));
                    }
                }
            }
            return idruc;
        }

        public static Compra.ResponseRUC DatosFacturaWS(string documento)
        {
            bool estadoAPIRUC = false;
            string valueApi = "YOUR_PERUAPIS_TOKEN";
            #region API RUC
            var requestA = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["UrlRuc"]);
            requestA.Method = "POST";
            requestA.ContentType = "application/json";
            requestA.Headers.Add("Authorization", "Bearer " + valueApi);

            // The writer must be disposed before GetResponse so that the JSON body is completed
            // before the request is sent.
            using (var streamWriter = new StreamWriter(requestA.GetRequestStream()))
            {
                var ob = new Compra.ConsultarRuc(documento, true);

                string json = JsonConvert.SerializeObject(ob);
                streamWriter.Write(json);
            }

            // GetResponse throws a WebException on an error status or a network failure, and this
            // method does not catch it.
            var httpResponseA = (HttpWebResponse)requestA.GetResponse();

            string resultadoA = "";
            using (var streamReaderA = new StreamReader(httpResponseA.GetResponseStream()))
            {
                resultadoA = streamReaderA.ReadToEnd();
            }



            // Callers must check data for null, because the service can answer without company
            // details.
            var objDatoEmpresa = JsonConvert.DeserializeObject<Compra.ResponseRUC>(resultadoA);
            estadoAPIRUC = objDatoEmpresa.status == "online" ? false : true;

            #endregion

            return objDatoEmpresa;
        }

        public static bool ValidacionNumero(string num)
        {
            try
            {
                // Parse accepts surrounding spaces and a sign, so " -5 " returns true. Null,
                // non-digits and values beyond the Int32 range, such as "3000000000", make Parse
                // throw, and the method returns false.
                int newNum = Int32.Parse(num);
                return true;
            } catch { return false; }
        }

        /// <summary>
        /// Searches the three periods from ListarPeriodoComisionTop3 in list order for the first
        /// one containing the date. It then maps that period's id through
        /// ObtenerIdperiodoRango_Comi.
        /// </summary>
        public static int getPeriodoRango_Comision(DateTime fechaSimple)
        {
            int i = 0;
            bool encontrado = false;
            // If no period matches, this stays 0 and 0 is still passed to
            // ObtenerIdperiodoRango_Comi.
            int idPeriodoComision = 0;
            DateTime dtInicio = DateTime.Now;
            DateTime dtFin = DateTime.Now;
            List<Periodo> LP = PeriodoLN.getInstance().ListarPeriodoComisionTop3();


            while (!encontrado && i < LP.Count())
            {
                // Period bounds must be text in day/month/year form. Any other format makes
                // ParseExact throw.
                dtInicio = DateTime.ParseExact(LP[i].fechaInicio, "d/M/yyyy", CultureInfo.InvariantCulture);
                dtFin = DateTime.ParseExact(LP[i].fechaFin, "d/M/yyyy", CultureInfo.InvariantCulture);
                // Adding one day makes the range half-open, so any time on the last day, up to the
                // next midnight, still counts.
                dtFin = dtFin.AddDays(1);
                if (fechaSimple >= dtInicio && fechaSimple < dtFin)
                {
                    encontrado = true;
                    idPeriodoComision = LP[i].idPeriodoComision;
                }
                i++;
            }
            int idPC = PeriodoLN.getInstance().ObtenerIdperiodoRango_Comi(idPeriodoComision);
            return idPC;
        }
    }
}
