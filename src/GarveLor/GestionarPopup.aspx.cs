/*
 * Backs an admin page for popup images. Page_Load checks the first request for authentication,
 * session TipoCliente "10" and one of two document numbers, and each page method repeats that gate
 * through Autorizado. Records are listed, registered and updated through ArchivosLN. Image files
 * are deleted from ~/popups/ only after EstaDentroDe confirms the resolved path stays in that
 * folder. File deletion and record changes are separate calls: EliminarArchivo touches no record.
 */
using static Modelos.ArchivosPDF;
using Negocios;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionarPopup : System.Web.UI.Page
    {
        protected TextBox txtNombre;
        protected FileUpload archivoPopup;
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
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
                { Response.Redirect("Principal.aspx"); }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002");
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.ArchivosPDF.ImagenesPopup> ListarPopup()
        {
            if (!Autorizado()) return null;
            List<ImagenesPopup> ret = ArchivosLN.getInstance().ListarPopup();
            // The query selects each item unchanged; ToList builds a new list holding the same
            // elements.
            var query = from item in ret
                        select item;
            return query.ToList<Modelos.ArchivosPDF.ImagenesPopup>();
        }

        [System.Web.Services.WebMethod]
        public static bool RegistroPopup(ImagenesPopup objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                ArchivosLN.getInstance().RegistroPopup(objDatos);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [System.Web.Services.WebMethod]
        public static bool EliminarArchivo(string archivo)
        {
            if (!Autorizado()) return false;
            bool resultado = false;

            // archivo comes from the caller and is resolved under ~/popups/ before the containment
            // check.
            string rutaCompleta = HttpContext.Current.Server.MapPath("~/popups/" + archivo);

            // The file is deleted only when it resolves inside ~/popups/ and exists; for example,
            // archivo "../Web.config" resolves outside the folder and returns false.
            if (EstaDentroDe(rutaCompleta, HttpContext.Current.Server.MapPath("~/popups/")) && File.Exists(rutaCompleta))
            {
                File.Delete(rutaCompleta);

                resultado = true;
            }
            else
            {
                resultado = false;
            }

            return resultado;
        }

        /// <summary>
        /// The base gets one trailing separator, so a sibling such as "popups2" does not pass, and
        /// the comparison ignores case.
        /// </summary>
        private static bool EstaDentroDe(string rutaCompleta, string carpetaBase)
        {
            string baseCompleta = Path.GetFullPath(carpetaBase).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(rutaCompleta).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarPopup(ImagenesPopup objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                ArchivosLN.getInstance().ActualizarPopup(objDatos);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
