// Stand-in for the Tupay API (billing): POST v3/deposits creates a deposit (the same X-Idempotency-Key gives the same
// deposit) and answers its id, amount, reference and redirect URL (GET v3/checkout/<id> shows it); GET v3/deposits/<id>
// answers its status. A deposit stays PENDING; only a test's own call POST v3/deposits/<id>/pagar marks it COMPLETED,
// and then posts {"deposit_id": id} to the deposit's notification URL, as Tupay notifies a shop.
// What it creates is kept in <carpeta>/depositos.txt and read back on start.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Tupay : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<int, Dictionary<string, object>> depositos = new Dictionary<int, Dictionary<string, object>>();
        private readonly Dictionary<string, int> claves = new Dictionary<string, int>();
        private readonly string url;

        public Tupay(int puerto, string carpeta) : base(puerto, carpeta)
        {
            url = "http://127.0.0.1:" + puerto + "/";
            foreach (var deposito in Guardado("depositos.txt"))
            {
                depositos[(int)deposito["deposit_id"]] = deposito;
                if ((string)deposito["invoice_id"] != "") claves[(string)deposito["invoice_id"]] = (int)deposito["deposit_id"];
            }
        }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            string[] partes = peticion.Url.AbsolutePath.Trim('/').Split('/');
            if (partes.Length == 2 && partes[1] == "deposits" && peticion.HttpMethod == "POST")
            {
                // Only the shape of the headers is checked here: any text after "D24 " and any
                // non-empty X-Login pass, whereas the Tupay API checks that text as a signature of
                // the request and rejects one that does not match.
                if (!(peticion.Headers["Authorization"] ?? "").StartsWith("D24 ") || string.IsNullOrEmpty(peticion.Headers["X-Login"]))
                {
                    estado = 401;
                    return json.Serialize(new { code = 100, description = "Invalid credentials" });
                }
                string clave = peticion.Headers["X-Idempotency-Key"] ?? "";
                if (claves.ContainsKey(clave)) return Deposito(depositos[claves[clave]]);
                var pedido = json.Deserialize<Dictionary<string, object>>(cuerpo);
                decimal monto = pedido.ContainsKey("Amount") ? System.Convert.ToDecimal(pedido["Amount"]) : 0;
                if (monto <= 0 || !(pedido.ContainsKey("Payer") && pedido["Payer"] is Dictionary<string, object>))
                {
                    estado = 400;
                    return json.Serialize(new { code = 300, description = "Invalid amount or payer" });
                }
                int id = 900001 + depositos.Count;
                var deposito = new Dictionary<string, object>
                {
                    ["deposit_id"] = id, ["invoice_id"] = clave, ["amount"] = monto, ["currency"] = pedido["Currency"], ["payer"] = pedido["Payer"],
                    ["notification_url"] = pedido.ContainsKey("NotificationUrl") ? pedido["NotificationUrl"] : null, ["status"] = "PENDING",
                    ["reference"] = "REF" + id, ["redirect_url"] = url + "v3/checkout/" + id
                };
                depositos[id] = deposito;
                if (clave != "") claves[clave] = id;
                File.AppendAllText(Path.Combine(carpeta, "depositos.txt"), json.Serialize(deposito) + "\n");
                return Deposito(deposito);
            }
            int numero;
            if (partes.Length >= 3 && int.TryParse(partes[2], out numero) && depositos.ContainsKey(numero))
            {
                var deposito = depositos[numero];
                if (partes.Length == 4 && partes[3] == "pagar" && peticion.HttpMethod == "POST")
                {
                    deposito["status"] = "COMPLETED";
                    File.AppendAllText(Path.Combine(carpeta, "depositos.txt"), json.Serialize(deposito) + "\n");
                    if (deposito["notification_url"] != null) Notificar((string)deposito["notification_url"], new { deposit_id = numero });
                }
                return json.Serialize(new { deposit_id = numero, status = deposito["status"], payment_method = "XA", payment_type = "VOUCHER", amount = deposito["amount"], redirect_url = deposito["redirect_url"] });
            }
            estado = 404;
            return json.Serialize(new { code = 404, description = "Deposit not found" });
        }

        private string Deposito(Dictionary<string, object> deposito)
        {
            return json.Serialize(new
            {
                deposit_id = deposito["deposit_id"], redirect_url = deposito["redirect_url"], invoice_id = deposito["invoice_id"],
                payment_info = new { amount = deposito["amount"], currency = deposito["currency"], metadata = new { reference = deposito["reference"] } }
            });
        }
    }
}
