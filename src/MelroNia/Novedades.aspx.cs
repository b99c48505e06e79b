/*
 * Code-behind for a page that manages news items: it sends unauthenticated first visits to the
 * login page and exposes static page methods that script on the page calls directly. Each page
 * method first checks Autorizado and returns false (or null for the list) when that check fails.
 * Create and update build a Novedad from string arguments, and create, update, delete and list
 * hand the work to the NovedadesLN instance. EliminarImagen removes an uploaded image file from
 * the novedad folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using System.IO;
using Modelos;
using Negocios;

namespace MelroNia
{
    public partial class Novedades1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && !HttpContext.Current.Request.IsAuthenticated)
            {
                Response.Redirect("Login.aspx");
            }


        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return GarveLor.Acceso.Conectado();
        }

        [System.Web.Services.WebMethod]
        public static bool RegistrarNovedad(string tituloNove, string mensajeNove, string enlaceNove, string imagenNove, string estadoNove, string fechaNove)
        {
            // A refused caller gets the same false as a registration that the business layer
            // rejected.
            if (!Autorizado()) return false;
            // estadoNove must parse as "True" or "False", ignoring case, or Convert.ToBoolean
            // throws FormatException; null becomes false. fechaNove is stored as the raw string.
            Novedad obj = new Novedad
            {
                titulo = tituloNove,
                mensaje = mensajeNove,
                enlace = enlaceNove,
                imagen = imagenNove,
                estado = Convert.ToBoolean(estadoNove),
                fecha = fechaNove
            };

            bool objResultado = NovedadesLN.getInstance().RegistroNovedades(obj);
            return objResultado;

        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarNovedad(string idNove, string tituloNove, string mensajeNove, string enlaceNove, string imagenNove, string estadoNove, string fechaNove)
        {
            if (!Autorizado()) return false;
            // idNove selects the row to change; all other fields are built as in RegistrarNovedad.
            Novedad obj = new Novedad
            {
                idNovedades = idNove,
                titulo = tituloNove,
                mensaje = mensajeNove,
                enlace = enlaceNove,
                imagen = imagenNove,
                estado = Convert.ToBoolean(estadoNove),
                fecha = fechaNove
            };

            bool objResultado = NovedadesLN.getInstance().ActualizarNovedades(obj);
            return objResultado;
        }

        [System.Web.Services.WebMethod]
        public static bool EliminarFilaNovedad(string idNove)
        {
            if (!Autorizado()) return false;
            bool objResultado = NovedadesLN.getInstance().EliminarNovedad(idNove);
            return objResultado;
        }

        [System.Web.Services.WebMethod]
        public static List<Novedad> ListaNovedad()
        {
            // A refused caller gets null rather than an empty list.
            if (!Autorizado()) return null;
            var objLista = NovedadesLN.getInstance().ListaNovedades();

            var Resultado = from item in objLista
                            select item;
            return Resultado.ToList();
        }

        [System.Web.Services.WebMethod]
        public static bool EliminarImagen(string imagen)
        {
            if (!Autorizado()) return false;
            bool resultado;
            // Path.GetFileName keeps only the last path segment, so "../x/a.png" maps to
            // ~/novedad/a.png.
            string rute = HttpContext.Current.Server.MapPath("~/novedad/" + Path.GetFileName(imagen));

            // A missing file gives false; exceptions from File.Delete propagate to the caller.
            if (File.Exists(rute))
            {
                File.Delete(rute);
                resultado = true;
            }
            else
            {
                resultado = false;
            }
            return resultado;
        }
    }
}
