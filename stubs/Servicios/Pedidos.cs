// Stand-in for the order web service (pedidos.example/webservices/pedidos.php): form posts with an action "a".
// Keeps every request it receives as a line of <carpeta>/recibidos.txt and answers from what it received:
//   pCatalogo   an order: its products ("prod": [[IDPS, quantity, price, ...]]) move from "localorg" to "localdst";
//               answers the new order number.
//   stock_local a shop's stock ("local"): [[IDPS, "quantity.000"]] from the orders that reached it or left it.
//   addruc      a holder (ruc, razon, ...): answers its id, the same for the same ruc.
//   puntosvemta a shop's points of sale ("local"): {"puntos": [[TipoDoc, Serie, IdPuntoVenta]]}, read from the lines
//               "local TipoDoc Serie IdPuntoVenta" of <carpeta>/puntos.txt.
//   pDepositos  a deposit: answers {"idmove": "<n>"}.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Pedidos : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<string, Dictionary<string, decimal>> stock = new Dictionary<string, Dictionary<string, decimal>>();
        private readonly Dictionary<string, int> rucs = new Dictionary<string, int>();
        private int pedidos, depositos;

        public Pedidos(int puerto, string carpeta) : base(puerto, carpeta) { }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            var datos = HttpUtility.ParseQueryString(cuerpo);
            File.AppendAllText(Path.Combine(carpeta, "recibidos.txt"), json.Serialize(datos.AllKeys.ToDictionary(k => k, k => datos[k])) + "\n");
            switch (datos["a"])
            {
                case "pCatalogo":
                    foreach (var producto in json.Deserialize<List<List<string>>>(datos["prod"] ?? "[]"))
                    {
                        decimal cantidad = decimal.Parse(producto[1], System.Globalization.CultureInfo.InvariantCulture);
                        Mover(datos["localdst"], producto[0], cantidad);
                        Mover(datos["localorg"] ?? datos["local"], producto[0], -cantidad);
                    }
                    return (++pedidos + 500000).ToString();
                case "stock_local":
                    Dictionary<string, decimal> local;
                    stock.TryGetValue(datos["local"] ?? "", out local);
                    return json.Serialize((local ?? new Dictionary<string, decimal>()).Select(p => new[] { p.Key, p.Value.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) }));
                case "addruc":
                    if (!rucs.ContainsKey(datos["ruc"] ?? "")) rucs[datos["ruc"] ?? ""] = rucs.Count + 300001;
                    return rucs[datos["ruc"] ?? ""].ToString();
                case "puntosvemta":
                    string archivo = Path.Combine(carpeta, "puntos.txt");
                    var puntos = (File.Exists(archivo) ? File.ReadAllLines(archivo) : new string[0]).Select(l => l.Split(' '))
                        .Where(c => c.Length == 4 && c[0] == datos["local"]).Select(c => c.Skip(1).ToArray());
                    return json.Serialize(new { puntos });
                case "pDepositos":
                    return json.Serialize(new { idmove = (++depositos + 700000).ToString() });
                default:
                    estado = 400;
                    return "accion desconocida: " + datos["a"];
            }
        }

        private void Mover(string local, string producto, decimal cantidad)
        {
            if (string.IsNullOrEmpty(local)) return;
            if (!stock.ContainsKey(local)) stock[local] = new Dictionary<string, decimal>();
            decimal actual;
            stock[local].TryGetValue(producto, out actual);
            stock[local][producto] = actual + cantidad;
        }
    }
}
