using Modelos.RecaudoBBVA; using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace GarveLor.api
{
    public class RecaudoController : ApiController
    {
        // GET: api/Recaudo
        public string Get()
        {
            return "d";
        }

        // GET: api/Recaudo/5
        public string Get(int id)
        {
            return "value";
        }

        // POST: api/Recaudo
        public detalleResponseError Post(HttpRequestMessage request)
        {
            #region Datos que recibe por Body
            // Blocks on Result to read the body synchronously; Parse throws on an empty or
            // non-object body, and keys[0] throws on "{}".
            string dataRecibe = request.Content.ReadAsStringAsync().Result;

            //Conversion de la cadena que llega en un JObject
            JObject responseJObject = JObject.Parse(dataRecibe);
            //Ontenemos el primer indice que viene el json, es decir la estructura que llegue
            IList<string> keys = responseJObject.Properties().Select(p => p.Name).ToList();
            //Obtenemos la primera propiedad
            string modalidad = keys[0];
            #endregion

            // The reply always carries the literal code "codigo" and description "descripcion",
            // whatever the body held.
            respuestaResponse resp = new respuestaResponse("codigo", "descripcion");
            detalleResponseError error = new detalleResponseError(resp);

            return error;
        }

        // PUT: api/Recaudo/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE: api/Recaudo/5
        public void Delete(int id)
        {
        }

        public class Ejemplo
        {
            public string nombre1 { get; set; }
            public string nombre2 { get; set; }
        }
    }
}
