// Stand-in for the altiria SMS API ("POST /apirest/ws/sendSms"), which Masivo (Autocompletado) sends each pending
// message through. It checks the request's shape (credentials, destination numbers, message text) and keeps each SMS it
// receives as a file <carpeta>/<n>.json: {"login", "destination", "msg"}; it answers with the status "000" and the
// numbers it took.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Sms : ServicioHttp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private int contador;

        public Sms(int puerto, string carpeta) : base(puerto, carpeta)
        {
            contador = Directory.GetFiles(carpeta, "*.json").Length;
        }

        protected override string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado)
        {
            Dictionary<string, object> datos;
            try
            {
                datos = json.Deserialize<Dictionary<string, object>>(cuerpo);
            }
            catch (System.ArgumentException)
            {
                datos = null;
            }
            var credenciales = Objeto(datos, "credentials");
            var mensaje = Objeto(datos, "message");
            var destinos = datos != null && datos.ContainsKey("destination") ? datos["destination"] as IEnumerable : null;
            if (peticion.HttpMethod != "POST" || credenciales == null || mensaje == null || destinos == null || !credenciales.ContainsKey("login"))
            {
                estado = 400;
                return json.Serialize(new { status = "015", error = "Invalid request" });
            }
            var numeros = destinos.Cast<object>().Select(System.Convert.ToString).ToList();
            contador++;
            File.WriteAllText(Path.Combine(carpeta, contador + ".json"),
                json.Serialize(new { login = credenciales["login"], destination = numeros, msg = mensaje.ContainsKey("msg") ? mensaje["msg"] : "" }));
            return json.Serialize(new { status = "000", details = numeros.Select(n => new { destination = n, status = "000" }) });
        }

        private static Dictionary<string, object> Objeto(Dictionary<string, object> datos, string clave)
        {
            return datos != null && datos.ContainsKey(clave) ? datos[clave] as Dictionary<string, object> : null;
        }
    }
}
