/*
 * Talks to the PagoEfectivo API and records Tupay deposits. getTokenPE signs the credentials and
 * obtains a token, and GetCIP then sends that token as a Bearer header to create a payment code.
 * Both go through PagoEfectivo, which posts JSON and parses the reply even when the service
 * answers with an HTTP error. The two Tupay inserts each write one row per deposit, to DatosTupay
 * or DatosTupay_CDR.
 */
using Dapper;
using Modelos;
using Modelos.Authenticate;
using Modelos.TokenPE;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Negocios
{
    public partial class CompraNegocios
    {
        /// <summary>Asks PagoEfectivo (appSettings UrlPagoEfectivo) for an access token; answers the token, or null when refused.</summary>
        public object getTokenPE(string accessKey, string idService, string secretKey, string dateRequest)
        {
            string firma;
            using (var sha = SHA256.Create())
            {
                // The signature is SHA-256 over idService, accessKey, secretKey and dateRequest
                // joined by dots, written as 64 lowercase hex digits (a byte 0x0A becomes "0a").
                // The secret itself is not part of the request body.
                firma = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(idService + "." + accessKey + "." + secretKey + "." + dateRequest)).Select(b => b.ToString("x2")));
            }
            var respuesta = PagoEfectivo("v1/authorizations", null, new { accessKey, idService, dateRequest, hashString = firma });
            // SelectToken gives null when the reply has no data.token, which is how a refusal
            // reaches the caller.
            return (string)respuesta.SelectToken("data.token");
        }

        /// <summary>Asks PagoEfectivo for a CIP (a payment code) with the token; answers the CIP and its payment URL, or the error.</summary>
        public GetObjects GetCIP(Data datos, string token)
        {
            var respuesta = PagoEfectivo("v1/cips", token, datos);
            var resultado = new GetObjects { code = (string)respuesta["code"], message = (string)respuesta["message"] };
            // A data array is read as the list of rejected fields. Only the first entry is kept,
            // and if it has no message, the top-level message is used instead.
            if (respuesta["data"] is JArray errores)
            {
                resultado.field = (string)errores.First?["field"];
                resultado.error = (string)errores.First?["message"] ?? resultado.message;
            }
            else
            {
                // A reply without data.cip leaves cip at 0.
                resultado.cip = (long?)respuesta.SelectToken("data.cip") ?? 0;
                resultado.cipURL = (string)respuesta.SelectToken("data.cipUrl");
            }
            return resultado;
        }

        private static JObject PagoEfectivo(string servicio, string token, object cuerpo)
        {
            using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
            {
                cliente.Headers[HttpRequestHeader.ContentType] = "application/json";
                if (token != null) cliente.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                try
                {
                    // The service path is appended to the configured base URL as plain text, so
                    // the base must end with a slash for "v1/..." to join correctly.
                    return JObject.Parse(cliente.UploadString(ConfigurationManager.AppSettings["UrlPagoEfectivo"] + servicio, JsonConvert.SerializeObject(cuerpo)));
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // An HTTP error that carries a body is parsed like a success, so callers see
                    // the service's own code and message. A failure with no response, or a body
                    // that is not JSON, still throws.
                    using (var lector = new System.IO.StreamReader(ex.Response.GetResponseStream())) return JObject.Parse(lector.ReadToEnd());
                }
            }
        }

        public bool RegistroDatosTupay_CDR(DatosTupay datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Answers true when the row was inserted. ActualizarDatosTupay_YW later updates
                // this table by DepositID.
                return cn.Execute("INSERT INTO DatosTupay_CDR (IdSolicitud_CDR, DNI_CDR, DepositID, FechaCreacion, FechaExpiracion, Monto, Status, Reference, URL) " +
                    "VALUES (@IdSolicitud_CDR, @DNI_CDR, @DepositID, @FechaCreacion, @FechaExpiracion, @Monto, @Status, @Reference, @URL)", datos) > 0;
            }
        }

        public bool RegistroDatosTupay(DatosTupay datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO DatosTupay (Ticket, IdCliente, DepositID, FechaCreacion, FechaExpiracion, Monto, Status, Reference, URL) " +
                    "VALUES (@Ticket, @IdCliente, @DepositID, @FechaCreacion, @FechaExpiracion, @Monto, @Status, @Reference, @URL)", datos) > 0;
            }
        }
    }
}
