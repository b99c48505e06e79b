// Stand-in for the logistics API (logistica.example/api2/wsb/ in the first commit), served at
// http://127.0.0.1:<port>/api2/wsb/. It keeps each dispatch line it is sent, one file each under its folder, and answers from them:
//   POST Despacho     a dispatch line (JSON: idop, local, localorg, localdst, idcliente, hora, tipodoc, idprod, nombre, cantidad), kept
//   POST LDespachos   {"despachos": [every line kept]}
//   POST LConsultaOp  {"idop": "..."} -> {"Pedido": [the lines kept for that idop]}
// It reads HTTP off a TcpListener rather than through ServicioHttp: the first commit posts LDespachos with no body, which
// Mono sends without a Content-Length, and Mono's HttpListener turns such a POST away (411) before any service sees it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Servicios
{
    public class Logistica : ServicioTcp
    {
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public Logistica(int puerto, string carpeta) : base(puerto, carpeta) { }

        protected override void Atender(TcpClient cliente)
        {
            using (cliente)
            {
                NetworkStream flujo = cliente.GetStream();
                var cabecera = new List<byte>();
                while (cabecera.Count < 4 || Encoding.ASCII.GetString(cabecera.Skip(cabecera.Count - 4).ToArray()) != "\r\n\r\n")
                {
                    int b = flujo.ReadByte();
                    if (b < 0) return;
                    cabecera.Add((byte)b);
                }
                string[] lineas = Encoding.ASCII.GetString(cabecera.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                string largo = lineas.Skip(1).Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Select(l => l.Substring(15).Trim()).FirstOrDefault();
                var cuerpo = new byte[largo == null ? 0 : int.Parse(largo)];
                for (int leidos = 0; leidos < cuerpo.Length;)
                {
                    int n = flujo.Read(cuerpo, leidos, cuerpo.Length - leidos);
                    if (n <= 0) return;
                    leidos += n;
                }
                int estado = 200;
                string respuesta;
                try
                {
                    lock (this) respuesta = Responder(lineas[0].Split(' ')[1], Encoding.UTF8.GetString(cuerpo), ref estado);
                }
                catch (Exception ex)
                {
                    estado = 500;
                    respuesta = ex.Message;
                }
                byte[] datos = Encoding.UTF8.GetBytes(respuesta);
                byte[] inicio = Encoding.ASCII.GetBytes("HTTP/1.1 " + estado + " " + (estado == 200 ? "OK" : "Error") + "\r\nContent-Type: application/json; charset=utf-8\r\n" +
                    "Content-Length: " + datos.Length + "\r\nConnection: close\r\n\r\n");
                flujo.Write(inicio, 0, inicio.Length);
                flujo.Write(datos, 0, datos.Length);
            }
        }

        private string Responder(string ruta, string cuerpo, ref int estado)
        {
            string metodo = ruta.Replace("/api2/wsb/", "");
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
                string idop = Convert.ToString(json.Deserialize<Dictionary<string, object>>(cuerpo)["idop"]);
                return json.Serialize(new { Pedido = lineas.Where(l => l.ContainsKey("idop") && Convert.ToString(l["idop"]) == idop) });
            }
            estado = 404;
            return "{\"error\": \"no such method: " + metodo + "\"}";
        }
    }
}
