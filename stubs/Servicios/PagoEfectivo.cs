// Stand-in for PagoEfectivo (billing): issues access tokens (POST v1/authorizations) and CIPs, the payment codes
// (POST v1/cips with "Authorization: Bearer <token>"), each with its payment URL (GET cip/<cip> shows it). A CIP stays
// unpaid; only a test's own call POST cip/<cip>/pagar marks it paid, and, when that call's JSON names a "url", notifies
// it as PagoEfectivo notifies a shop: {eventType, operationNumber, data: {cip, currency, amount, transactionCode,
// paymentDate}}, the body signed in the header PE-Signature (HMAC-SHA256 with the secret key, hex; the key is the
// site's PagoEfectivoSecretKey setting). What it issues is kept in <carpeta>/cips.txt and read back on start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class PagoEfectivo : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<long, Dictionary<string, object>> cips = new Dictionary<long, Dictionary<string, object>>();
        private readonly string url;
        private const string ClaveSecreta = "YOUR_PAGOEFECTIVO_SECRET_KEY";

        public PagoEfectivo(int puerto, string carpeta) : base(puerto, carpeta)
        {
            url = "http://127.0.0.1:" + puerto + "/";
            foreach (var registro in Guardado("cips.txt"))
            {
                cips[Convert.ToInt64(registro["cip"])] = registro;
            }
        }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            string ruta = peticion.Url.AbsolutePath.Trim('/');
            string[] partes = ruta.Split('/');
            if (ruta == "v1/authorizations" && peticion.HttpMethod == "POST")
            {
                var pedido = json.Deserialize<Dictionary<string, object>>(cuerpo);
                // Only the presence of these four fields is checked here, whereas PagoEfectivo
                // also validates hashString against the service's credentials.
                var faltan = new[] { "accessKey", "idService", "dateRequest", "hashString" }.Where(c => !pedido.ContainsKey(c) || string.IsNullOrEmpty(Convert.ToString(pedido[c]))).ToList();
                if (faltan.Count > 0) return Error(ref estado, 400, faltan);
                string token = Guid.NewGuid().ToString("N");
                tokens.Add(token);
                return json.Serialize(new { code = "100", message = "Solicitud exitosa", data = new { token, codeService = pedido["idService"], tokenStart = DateTime.Now.ToString("s"), tokenExpires = DateTime.Now.AddHours(1).ToString("s") } });
            }
            if (ruta == "v1/cips" && peticion.HttpMethod == "POST")
            {
                string autorizacion = peticion.Headers["Authorization"] ?? "";
                // Any token issued since start is accepted for as long as the process runs, since
                // tokenExpires is never checked; the service rejects a token once it has expired.
                if (!autorizacion.StartsWith("Bearer ") || !tokens.Contains(autorizacion.Substring(7))) return Error(ref estado, 401, new List<string> { "token" });
                var pedido = json.Deserialize<Dictionary<string, object>>(cuerpo);
                var faltan = new[] { "currency", "transactionCode", "userEmail" }.Where(c => !pedido.ContainsKey(c) || string.IsNullOrEmpty(Convert.ToString(pedido[c]))).ToList();
                if (!pedido.ContainsKey("amount") || Convert.ToDecimal(pedido["amount"]) <= 0) faltan.Add("amount");
                if (faltan.Count > 0) return Error(ref estado, 400, faltan);
                long cip = 2000001 + cips.Count;
                var registro = new Dictionary<string, object>
                {
                    ["cip"] = cip, ["currency"] = pedido["currency"], ["amount"] = pedido["amount"], ["transactionCode"] = pedido["transactionCode"],
                    ["dateExpiry"] = pedido.ContainsKey("dateExpiry") ? pedido["dateExpiry"] : null, ["cipUrl"] = url + "cip/" + cip, ["pagado"] = false
                };
                cips[cip] = registro;
                File.AppendAllText(Path.Combine(carpeta, "cips.txt"), json.Serialize(registro) + "\n");
                return json.Serialize(new { code = "100", message = "Solicitud exitosa", data = registro });
            }
            long numero;
            if (partes.Length >= 2 && partes[0] == "cip" && long.TryParse(partes[1], out numero) && cips.ContainsKey(numero))
            {
                if (partes.Length == 3 && partes[2] == "pagar" && peticion.HttpMethod == "POST")
                {
                    var cip = cips[numero];
                    cip["pagado"] = true;
                    File.AppendAllText(Path.Combine(carpeta, "cips.txt"), json.Serialize(cip) + "\n");
                    var pago = string.IsNullOrEmpty(cuerpo) ? new Dictionary<string, object>() : json.Deserialize<Dictionary<string, object>>(cuerpo);
                    if (pago.ContainsKey("url"))
                    {
                        Notificar((string)pago["url"], new { eventType = "cip.paid", operationNumber = (numero + 100000).ToString(), data = new { cip = numero.ToString(), currency = cip["currency"],
                            amount = cip["amount"], transactionCode = cip["transactionCode"], paymentDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") } }, ClaveSecreta);
                    }
                }
                // Any request to cip/<number>, whatever its method, gets the stored record as
                // JSON, where the service's payment URL serves a page for the buyer.
                return json.Serialize(cips[numero]);
            }
            estado = 404;
            return json.Serialize(new { code = "404", message = "No existe: " + ruta });
        }

        private string Error(ref int estado, int codigo, List<string> campos)
        {
            estado = codigo;
            string mensaje = codigo == 401 ? "Token invalido" : "Datos invalidos";
            return json.Serialize(new { code = codigo.ToString(), message = mensaje, data = campos.Select(c => new { code = codigo.ToString(), field = c, message = mensaje + ": " + c }) });
        }
    }
}
