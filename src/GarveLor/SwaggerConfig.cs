/*
 * Turns on Swagger for the Web API configuration before the application starts, through the
 * WebActivatorEx attribute that calls Register.
 */
using System.Web.Http;
using WebActivatorEx;
using GarveLor;
using Swashbuckle.Application;
using System.Reflection;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

[assembly: PreApplicationStartMethod(typeof(SwaggerConfig), "Register")]

namespace GarveLor
{
    public class SwaggerConfig
    {
        protected static string GetXmlCommentsPath()
        {
            // Builds the path to GarveLor.xml in the site's bin folder, which IncludeXmlComments
            // reads to add member descriptions to the generated document.
            return System.IO.Path.Combine(System.Web.HttpRuntime.AppDomainAppPath, "bin", "GarveLor.xml");
        }

       public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger(c => {
                    c.SingleApiVersion("v1", "GarveLor");
                    c.PrettyPrint();
                    c.IncludeXmlComments(GetXmlCommentsPath());
                })
                 .EnableSwaggerUi(c => {

                 });
        }
    }
}
