/*
 * Fetches dispatch rows from a logistics HTTP API and stores them in ReporteLogistico, tagged PD
 * for one order's query or RG for the general list, then lists each kind back by tag in ID order.
 * RegistroReporteLogistico picks the API method and the reply key, ConsultarLogistica posts the
 * JSON and parses the reply, and each row is inserted under the caller's user.
 */
using Dapper;
using Modelos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using static Modelos.Model_ReporteLogistico;

namespace Negocios
{
    public partial class ArchivosLN
    {
        /// <summary>The general dispatch report's rows (LDespachos), as downloaded.</summary>
        public List<Estructura> ListarReporteLogistico_RG()
        {
            return Listar<Estructura>("SELECT * FROM ReporteLogistico WHERE Tipo = 'RG' ORDER BY ID");
        }

        /// <summary>The rows of the order reports (LConsultaOp for one idop), as downloaded.</summary>
        public List<Estructura> ListarReporteLogistico_PD()
        {
            return Listar<Estructura>("SELECT * FROM ReporteLogistico WHERE Tipo = 'PD' ORDER BY ID");
        }

        /// <summary>Downloads a report from the logistics API (appSettings UrlLogistica) and keeps its rows under the user:
        /// Tipo "PD" asks LConsultaOp for datos.idop, any other the general LDespachos ("RG").</summary>
        public bool RegistroReporteLogistico(Estructura datos)
        {
            // The match is exact and case-sensitive: "pd" or a null Tipo falls to the general
            // report.
            bool pedido = datos.Tipo == "PD";
            // Only the order query sends a body, the serialized idop; the general report posts
            // with no body, and a missing reply key below yields an empty list so no insert runs.
            JObject respuesta = ConsultarLogistica(pedido ? "LConsultaOp" : "LDespachos", pedido ? JsonConvert.SerializeObject(new { datos.idop }) : null);
            List<Estructura> filas = respuesta[pedido ? "Pedido" : "despachos"]?.ToObject<List<Estructura>>() ?? new List<Estructura>();
            using (var cn = Conexion.getInstance().Conectar())
            {
                // All rows share one connection but no transaction, so a failure midway keeps the
                // rows already inserted.
                foreach (Estructura fila in filas)
                {
                    // Tipo and Usuario are overwritten on every fetched row, so stored rows carry
                    // the tag of the method called and the caller's user, whatever the API
                    // returned.
                    fila.Tipo = pedido ? "PD" : "RG";
                    fila.Usuario = datos.Usuario;
                    datos.ID = cn.ExecuteScalar<int>("INSERT INTO ReporteLogistico (Tipo, idop, local, localorg, localdst, idcliente, hora, tipodoc, idprod, nombre, cantidad, Usuario) " +
                        "VALUES (@Tipo, @idop, @local, @localorg, @localdst, @idcliente, @hora, @tipodoc, @idprod, @nombre, @cantidad, @Usuario); SELECT last_insert_rowid();", fila);
                }
                // datos.ID holds the last inserted row's id; with no rows it keeps the value datos
                // arrived with.
                return datos.ID > 0;
            }
        }

        private static JObject ConsultarLogistica(string metodo, string cuerpo)
        {
            // The method name is appended straight to the UrlLogistica value, so that value must
            // already end where the method path begins.
            WebRequest request = WebRequest.Create(ConfigurationManager.AppSettings["UrlLogistica"] + metodo);
            request.Method = "POST";
            request.ContentType = "application/json";
            if (cuerpo != null)
            {
                using (var sw = new StreamWriter(request.GetRequestStream()))
                {
                    sw.Write(cuerpo);
                }
            }
            // GetResponse sends the request and throws WebException on an error status, which
            // reaches the caller unhandled here.
            using (var response = request.GetResponse())
            using (var sr = new StreamReader(response.GetResponseStream()))
            {
                // The reply must be a JSON object; a JSON array or other text makes JObject.Parse
                // throw.
                return JObject.Parse(sr.ReadToEnd());
            }
        }
    }
}
