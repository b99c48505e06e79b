/*
 * Runs once at application start: it registers the Web API configuration, then gets one Conexion
 * connection and disposes it at once.
 */
using System;
using System.Web.Http;

namespace GarveLor
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(App_Start.WebApiConfig.Register);
            Negocios.Conexion.getInstance().Conectar().Dispose();
        }
    }
}
