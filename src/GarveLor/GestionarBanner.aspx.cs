/*
 * Serves an admin page for banner images. Page_Load turns away, on first load, anyone not signed
 * in or whose session values differ from the admitted ones. The static web methods are called from
 * client script and run without that page cycle, so each one first asks Autorizado. Listing,
 * registering, updating and deleting banner records go to the shared ArchivosLN instance, and any
 * failure there comes back as false. EliminarArchivo removes an image file only after
 * RutaDentroDeCarpeta has confirmed that the resolved path stays inside the banners folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Modelos;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Caching;
using System.IO;
using System.Data;
using System.Web.Services.Protocols;

using Negocios;
using System.Security.Cryptography;
using static Modelos.ArchivosPDF;

namespace GarveLor
{
    public partial class GestionarBanner : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first request, not on postbacks. Response.Redirect with
            // one argument ends the response, so the first failing check decides the target page.
            if (!IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "10000002")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002");
        }

        [WebMethod]
        public static List<ImagenesBanners> ListarImagenesBanner()
        {
            // An unauthorized caller gets null rather than an empty list, so the client sees two
            // different empty results.
            if (!Autorizado()) return null;
            List<ImagenesBanners> banners = Negocios.ArchivosLN.getInstance().ListarImagenesBanners();
            // The identity Select plus ToList returns a new list holding the same items the
            // business layer returned.
            var lis = banners.Select(item => item);

            return lis.ToList();
        }


        [WebMethod]
        public static bool RegistroImagenesBanner(ImagenesBanners Datos)
        {
            if (!Autorizado()) return false;
            try
            {               
                Negocios.ArchivosLN.getInstance().RegistroImagenBanner(Datos);
                return true;
            }
            catch (Exception ex)
            {
                // Every exception from the business layer becomes the same false, so the caller
                // cannot tell one failure from another.
                return false;
            }
        }

        [WebMethod]
        public static bool EliminarArchivo(String imagen)
        {
            if (!Autorizado()) return false;
            String path = RutaDentroDeCarpeta("~/banners/", imagen);
            // True only when a file was actually deleted. A refused path or a missing file gives
            // false, so deleting the same image twice gives true and then false.
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Resolves archivo against the mapped folder and returns the full path only when it lies
        /// inside that folder, otherwise null. The folder is given exactly one trailing separator,
        /// so C:\site\banners2\a.png does not pass as inside C:\site\banners. With archivo
        /// "..\web.config", GetFullPath gives C:\site\web.config, which fails the prefix test. A
        /// rooted archivo replaces the folder in Combine and is rejected the same way.
        /// </summary>
        private static string RutaDentroDeCarpeta(string carpetaVirtual, string archivo)
        {
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath(carpetaVirtual)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string ruta = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, archivo ?? String.Empty));
            // The prefix test ignores case, so C:\Site\Banners\x.png still counts as inside
            // C:\site\banners\.
            return ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase) ? ruta : null;
        }

        [WebMethod]
        public static bool ActualizarImagenesBanner(ImagenesBanners Datos)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().ActualizarImagenBanner(Datos);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [WebMethod]
        public static bool EliminarImagenesBanner(int idS)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().EliminarImagenBanner(idS);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


    }    
}
