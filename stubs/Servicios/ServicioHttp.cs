// The common part of the HTTP stand-ins of this program: listens on http://127.0.0.1:<port>/ and hands each request
// to the service; what a service keeps goes under its own folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Servicios
{
    public abstract class ServicioHttp
    {
        private readonly HttpListener escucha = new HttpListener();
        protected readonly string carpeta;

        protected ServicioHttp(int puerto, string carpeta)
        {
            this.carpeta = carpeta;
            Directory.CreateDirectory(carpeta);
            escucha.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
        }

        public void Iniciar()
        {
            escucha.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext contexto = escucha.GetContext();
                    new Thread(() =>
                    {
                        // a request that cannot be answered (the client has gone, or the listener has answered it, as a
                        // body-less POST's 411) ends alone; the other requests and services go on
                        try
                        {
                            Atender(contexto);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Atender(HttpListenerContext contexto)
        {
            string cuerpo;
            using (var lector = new StreamReader(contexto.Request.InputStream, Encoding.UTF8)) cuerpo = lector.ReadToEnd();
            int estado = 200;
            string respuesta;
            try
            {
                lock (this) respuesta = Responder(contexto.Request, cuerpo, ref estado);
            }
            catch (Exception ex)
            {
                estado = 500;
                respuesta = ex.Message;
            }
            byte[] datos = Encoding.UTF8.GetBytes(respuesta ?? "");
            contexto.Response.StatusCode = estado;
            contexto.Response.ContentType = respuesta != null && respuesta.StartsWith("<") ? "text/xml; charset=utf-8" : "application/json; charset=utf-8";
            contexto.Response.OutputStream.Write(datos, 0, datos.Length);
            contexto.Response.Close();
        }

        /// <summary>Posts a notification (JSON) to the shop, as a payment service does, once the request that caused it is
        /// answered (the shop may call back); with a key, the body is signed in the header PE-Signature (HMAC-SHA256, hex).
        /// What the shop answered is kept in notificaciones.txt.</summary>
        protected void Notificar(string url, object aviso, string clave = null)
        {
            new Thread(() => Avisar(url, aviso, clave)) { IsBackground = true }.Start();
        }

        private void Avisar(string url, object aviso, string clave)
        {
            string respuesta;
            try
            {
                using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
                {
                    string cuerpo = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(aviso);
                    cliente.Headers[HttpRequestHeader.ContentType] = "application/json";
                    if (clave != null)
                        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(clave)))
                            cliente.Headers["PE-Signature"] = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(cuerpo))).Replace("-", "").ToLowerInvariant();
                    respuesta = cliente.UploadString(url, cuerpo);
                }
            }
            catch (WebException ex)
            {
                respuesta = ex.Message;
            }
            lock (this) File.AppendAllText(Path.Combine(carpeta, "notificaciones.txt"), url + " " + respuesta + "\n");
        }

        /// <summary>What the service wrote to &lt;carpeta&gt;/&lt;nombre&gt;, one JSON object a line, read back on start.</summary>
        protected IEnumerable<Dictionary<string, object>> Guardado(string nombre)
        {
            string archivo = Path.Combine(carpeta, nombre);
            var json = new System.Web.Script.Serialization.JavaScriptSerializer();
            return File.Exists(archivo) ? File.ReadAllLines(archivo).Select(linea => json.Deserialize<Dictionary<string, object>>(linea)) : Enumerable.Empty<Dictionary<string, object>>();
        }

        /// <summary>Answers one request (its body already read); sets estado for anything but 200.</summary>
        protected abstract string Responder(HttpListenerRequest peticion, string cuerpo, ref int estado);
    }
}
