/*
 * Creates deposits on the payment API and looks up their status, signing each request with an HMAC
 * over the date, the login key and the JSON body. PurchaseTupay builds a body from the caller's
 * request, posts it, and on success stores the returned deposit through SaveTupayData before
 * returning the redirect URL. GetValidationResponse sends a GET with no body, signed the same way.
 * Both methods use the URL, login key and signing secret that the constructor reads from app
 * settings. Both log failures against the document number held in the session.
 */
using Modelos;
using Modelos.TupayInfo;
using Negocios;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace GarveLor.Context
{
    public class PurchaseContext
    {
        /// <summary>
        /// This prefix goes before the hex digest in the Authorization header. Its trailing space
        /// separates the scheme from the digest.
        /// </summary>
        public static readonly string D24_AUTHORIZATION_SCHEME = "D24 ";
        private readonly HttpClient httpClient;
        private readonly string apiUrl;
        private readonly string apiKey;
        private readonly string apiSignature;
        /// <summary>
        /// Settings are read once per instance. If UrlTupay is missing, the Uri constructor throws
        /// here.
        /// </summary>
        public PurchaseContext()
        {
            apiUrl = System.Configuration.ConfigurationManager.AppSettings["UrlTupay"];
            apiKey = System.Configuration.ConfigurationManager.AppSettings["TupayApiKey"];
            apiSignature = System.Configuration.ConfigurationManager.AppSettings["TupayApiSignature"];

            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl);
        }

        /// <summary>
        /// Returns the redirect URL on success, "102" when the reply has no payment_info, and "101"
        /// when any step throws. Callers must tell these codes apart from a URL. The ticket doubles
        /// as the idempotency key, so a repeated call with the same ticket sends the same key.
        /// </summary>
        public string PurchaseTupay(DepositRequest data, string ticket, string idCliente, int horasAdd, string dniCDR = "", bool isYW = false)
        {
            try
            {
                string service = "/v3/deposits";

                var body = BodyData(data);

                string apiKey = this.apiKey;

                string jsonFormat = JsonConvert.SerializeObject(body);

                // The same UTC timestamp is sent in X-Date and used in the signature. The two must
                // match exactly, so the timestamp is formatted only once.
                string xdate = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

                string idempotency_key = ticket;

                string authorization = BuildDepositKeySignature(this.apiSignature, xdate, apiKey, jsonFormat);

                var restClient = new RestClient(apiUrl);

                var request = new RestRequest(service, Method.Post);

                request.AddHeader("Authorization", authorization);
                request.AddHeader("X-Login", apiKey);
                request.AddHeader("X-Date", xdate);
                request.AddHeader("X-Idempotency-Key", idempotency_key);

                request.AddParameter("application/json", jsonFormat, ParameterType.RequestBody);

                var response = restClient.Execute(request);

                var respuesta = JsonConvert.DeserializeObject<PaymontNotificationTupay>(response.Content);


                // A reply without payment_info counts as a failed deposit, and nothing is stored.
                if (respuesta.payment_info == null)
                {
                    return "102";
                }

                // Saving happens before the URL is returned. If saving fails, control goes to the
                // catch and the caller gets "101", even though the deposit was already created
                // remotely.
                SaveTupayData(respuesta, ticket, idCliente, horasAdd, dniCDR, isYW);

                return respuesta.redirect_url;
            }
            catch (Exception ex)
            {
                // Logging reads NumDocCliente from the session. The log time is shifted back two
                // hours, like the stored dates.
                ClienteLN.getInstance().RegistroModificaciones(
                        HttpContext.Current.Session["NumDocCliente"].ToString(),
                        DateTime.Now.AddHours(-2),
                        "Error Sistema",
                        ex.Message);
                return "101";
            }
        }

        /// <summary>
        /// Records the new deposit with status CREATED in one of two stores. When isYW is set, the
        /// record is keyed by the ticket as request id plus dniCDR; otherwise it is keyed by ticket
        /// and idCliente.
        /// </summary>
        private void SaveTupayData(PaymontNotificationTupay response, string ticket, string idCliente, int horasAdd, string dniCDR, bool isYW = false)
        {
            // Creation time is stored as local time minus two hours. Expiry therefore uses
            // horasAdd minus two, so it stays horasAdd after creation. For horasAdd 24, expiry is
            // Now plus 22 hours, which is 24 hours after the stored creation time.
            horasAdd = horasAdd - 2;
            if (isYW)
            {
                DatosTupay datosTupayYW = new DatosTupay()
                {
                    IdSolicitud_CDR = ticket,
                    DNI_CDR = dniCDR,
                    DepositID = response.deposit_id,
                    FechaCreacion = DateTime.Now.AddHours(-2),
                    FechaExpiracion = DateTime.Now.AddHours(horasAdd),
                    Monto = response.payment_info.amount,
                    Status = "CREATED",
                    Reference = response.payment_info.metadata.reference,
                    URL = response.redirect_url
                };

                CompraNegocios.getInstance().RegistroDatosTupay_CDR(datosTupayYW);
            }
            else
            {
                DatosTupay datosTupay = new DatosTupay()
                {
                    Ticket = ticket,
                    IdCliente = idCliente,
                    DepositID = response.deposit_id,
                    FechaCreacion = DateTime.Now.AddHours(-2),
                    FechaExpiracion = DateTime.Now.AddHours(horasAdd),
                    Monto = response.payment_info.amount,
                    Status = "CREATED",
                    Reference = response.payment_info.metadata.reference,
                    URL = response.redirect_url
                };

                CompraNegocios.getInstance().RegistroDatosTupay(datosTupay);
            }
        }

        /// <summary>
        /// Keys HMAC-SHA256 with the UTF-8 bytes of the secret and hashes the joined date, login
        /// and payload. Returns the prefix plus the 32-byte digest as 64 lowercase hex characters.
        /// </summary>
        public static string BuildDepositKeySignature(string apiSignature, string xDate, string depositKey, string jsonPayload)
        {
            byte[] authorization = null;
            byte[] key = Encoding.UTF8.GetBytes(apiSignature);
            var hmac = new HMACSHA256(key);
            authorization = hmac.ComputeHash(BuildByteArray(xDate, depositKey, jsonPayload));
            return D24_AUTHORIZATION_SCHEME + ToHexString(authorization).ToLower();
        }

        /// <summary>
        /// Writes the date, the key and then the payload with no separators. Changing the order or
        /// adding separators changes the digest.
        /// </summary>
        private static byte[] BuildByteArray(string xDate, string apiKey, string jsonPayload)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    byte[] xDateBytes = Encoding.UTF8.GetBytes(xDate);
                    byte[] apiKeyBytes = Encoding.UTF8.GetBytes(apiKey);
                    stream.Write(xDateBytes, 0, xDateBytes.Length);
                    stream.Write(apiKeyBytes, 0, apiKeyBytes.Length);
                    // A blank or whitespace payload adds no bytes, so a GET signature covers only
                    // the date and the key.
                    if (!string.IsNullOrWhiteSpace(jsonPayload))
                    {
                        byte[] jsonPayloadBytes = Encoding.UTF8.GetBytes(jsonPayload);
                        stream.Write(jsonPayloadBytes, 0, jsonPayloadBytes.Length);
                    }
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private static string ToHexString(byte[] bytes)
        {
            // BitConverter produces uppercase pairs joined by dashes, for example "0A-FF".
            // Removing the dashes gives "0AFF", which the caller then lowercases.
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        /// <summary>
        /// Copies only the amount, expiration and payer fields from the input. Country, currency
        /// and payment method are fixed. The four callback URLs are made by appending page names to
        /// UrlSitio, so that setting must end with a slash to form valid paths.
        /// </summary>
        private DepositRequest BodyData(DepositRequest data)
        {
            string sitio = System.Configuration.ConfigurationManager.AppSettings["UrlSitio"];
            var body = new DepositRequest
            {
                Country = "PE",
                Currency = "PEN",
                Amount = data.Amount,
                PaymentMethod = "XA",
                Expiration = data.Expiration,
                Payer = new Payer
                {
                    DocumentType = data.Payer.DocumentType,
                    Document = data.Payer.Document,
                    FirstName = data.Payer.FirstName,
                    LastName = data.Payer.LastName,
                    Email = data.Payer.Email,
                },
                NotificationUrl = sitio + "Autocompletado.asmx/NotificationTupay",
                BackUrl = sitio + "DetalleDeCompra.aspx",
                SuccessUrl = sitio + "MisComprasV2.aspx",
                ErrorUrl = sitio + "PaginaError.aspx"
            };

            return body;
        }

        /// <summary>
        /// On any exception, logs the error and returns an empty ValidationResponse. Callers get
        /// default fields rather than an exception.
        /// </summary>
        public ValidationResponse GetValidationResponse(int deposit_id)
        {
            try
            {
                string service = "/v3/deposits/" + deposit_id;

                string apiKey = this.apiKey;

                // An empty body makes BuildByteArray skip the payload, which matches a GET sent
                // without a body.
                string jsonFormat = "";

                string xdate = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

                string authorization = BuildDepositKeySignature(this.apiSignature, xdate, apiKey, jsonFormat);

                var restClient = new RestClient(apiUrl);

                var request = new RestRequest(service, Method.Get);

                request.AddHeader("Authorization", authorization);
                request.AddHeader("X-Login", apiKey);
                request.AddHeader("X-Date", xdate);

                var response = restClient.Execute(request);

                return JsonConvert.DeserializeObject<ValidationResponse>(response.Content);
            }
            catch (Exception ex)
            {
                ClienteLN.getInstance().RegistroModificaciones(
                       HttpContext.Current.Session["NumDocCliente"].ToString(),
                       DateTime.Now.AddHours(-2),
                       "Error Sistema",
                       ex.Message);
                return new ValidationResponse();
            }
        }
    }
}
