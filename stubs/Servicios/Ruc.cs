// Stand-in for the RUC look-up API (api.peruapis.com, "POST /v1/ruc" with a bearer token), which ValidarRUC
// (Autocompletado) and the purchases' invoicing (ObtenerIdRUC) call. It answers from the companies it holds, one file
// <carpeta>/<ruc>.json each:
//   POST .../ruc           {"document": "<ruc>", ...}   -> {"status": "online", "data": {company}} or, unknown, "data": null
//   POST .../ruc/empresas  {"ruc", "name", "address", "region", "province", "district"} -> keeps the company (a test's own call)
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Ruc : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public Ruc(int puerto, string carpeta) : base(puerto, carpeta) { }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            var datos = json.Deserialize<Dictionary<string, object>>(cuerpo);
            if (peticion.HttpMethod != "POST" || datos == null)
            {
                estado = 400;
                return json.Serialize(new { status = "error", message = "POST a JSON body" });
            }
            if (peticion.Url.AbsolutePath.TrimEnd('/').EndsWith("/empresas"))
            {
                string nuevo = Numero(datos, "ruc");
                File.WriteAllText(Path.Combine(carpeta, nuevo + ".json"), json.Serialize(datos));
                return json.Serialize(new { status = "online", data = datos });
            }
            if (peticion.Headers["Authorization"] == null || !peticion.Headers["Authorization"].StartsWith("Bearer "))
            {
                estado = 401;
                return json.Serialize(new { status = "error", message = "Unauthorized" });
            }
            string ruc = Numero(datos, "document");
            string archivo = Path.Combine(carpeta, ruc + ".json");
            if (!File.Exists(archivo))
            {
                return json.Serialize(new { status = "online", message = "No se encontró el RUC " + ruc, data = (object)null });
            }
            return json.Serialize(new { status = "online", data = json.DeserializeObject(File.ReadAllText(archivo)) });
        }

        // The RUC of a request: digits only, so that it can name the company's file.
        private static string Numero(Dictionary<string, object> datos, string clave)
        {
            string valor = datos.ContainsKey(clave) ? System.Convert.ToString(datos[clave]) : "";
            if (valor.Length == 0 || !valor.All(char.IsDigit)) throw new System.ArgumentException("\"" + clave + "\" must be a RUC number");
            return valor;
        }
    }
}
