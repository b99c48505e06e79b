// Stand-in for the logistics API (logistica.example/api2/wsb/ in the first commit), served at
// http://127.0.0.1:<port>/api2/wsb/. It keeps each dispatch line it is sent, one file each under its folder, and answers from them:
//   POST Despacho     a dispatch line (JSON: idop, local, localorg, localdst, idcliente, hora, tipodoc, idprod, nombre, cantidad), kept
//   POST LDespachos   {"despachos": [every line kept]}
//   POST LConsultaOp  {"idop": "..."} -> {"Pedido": [the lines kept for that idop]}
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Logistica : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public Logistica(int puerto, string carpeta) : base(puerto, carpeta) { }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            string metodo = peticion.Url.AbsolutePath.Replace("/api2/wsb/", "");
            if (metodo == "Despacho")
            {
                var linea = json.Deserialize<Dictionary<string, object>>(cuerpo);
                File.WriteAllText(Path.Combine(carpeta, Directory.GetFiles(carpeta).Length + 1 + ".json"), json.Serialize(linea));
                return json.Serialize(linea);
            }
            var lineas = Directory.GetFiles(carpeta).OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .Select(f => json.Deserialize<Dictionary<string, object>>(File.ReadAllText(f))).ToList();
            if (metodo == "LDespachos")
            {
                return json.Serialize(new { despachos = lineas });
            }
            if (metodo == "LConsultaOp")
            {
                string idop = System.Convert.ToString(json.Deserialize<Dictionary<string, object>>(cuerpo)["idop"]);
                return json.Serialize(new { Pedido = lineas.Where(l => l.ContainsKey("idop") && System.Convert.ToString(l["idop"]) == idop) });
            }
            estado = 404;
            return "{\"error\": \"no such method: " + metodo + "\"}";
        }
    }
}
