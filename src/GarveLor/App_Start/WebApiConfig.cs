/*
 * Sets up Web API: CORS is open to every origin, header and method, and one convention route maps
 * api/{controller}/{id} with the id optional.
 */
using System.Web.Http;
using System.Web.Http.Cors;

namespace GarveLor.App_Start
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // The three wildcards are, in order, allowed origins, allowed headers and allowed
            // methods.
            var cors = new EnableCorsAttribute("*", "*", "*");
            config.EnableCors(cors);

            // Web API routes
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
