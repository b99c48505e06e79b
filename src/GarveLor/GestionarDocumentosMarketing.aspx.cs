/*
 * Runs an admin page for marketing documents. Page_Load screens first visits, and every static web
 * method repeats the check through Autorizado, since client script calls those methods without the
 * page cycle. Records move as DocumentosMarketing objects, or as ids, to the shared ArchivosLN
 * instance. Besides the full list, a detail list for one idDatos can be requested. Files in the
 * marketing folder are deleted alone through EliminarArchivo, or with their record through
 * EliminarDocumentosMarketing. Both accept a name only after RutaDentroDeCarpeta has kept it
 * inside that folder.
 */
using static Modelos.ArchivosPDF;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

using Exception = System.Exception;

namespace GarveLor
{
    public partial class GestionarDocumentosMarketing : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request is screened. Each single-argument Redirect ends the response,
            // so the order of the checks decides where a refused user lands.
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
        public static List<DocumentosMarketing> ListarDocumentosMarketing()
        {
            // A refused caller gets null, not an empty list.
            if (!Autorizado()) return null;
            List<DocumentosMarketing> documentos = Negocios.ArchivosLN.getInstance().ListarDocumentosMarketing();
            var lis = documentos.Select(item => item);

            return lis.ToList();
        }

        [WebMethod]
        public static List<DocumentosMarketing> ListarDetallesDocumentosMarketing(int idDatos)
        {
            if (!Autorizado()) return null;
            // idDatos is passed through unchanged. Whatever the business layer returns for it is
            // copied into a new list by the identity Select.
            List<DocumentosMarketing> documentos = Negocios.ArchivosLN.getInstance().ListarDetallesDocumentosMarketing(idDatos);
            var lis = documentos.Select(item => item);

            return lis.ToList();
        }

        [WebMethod]
        public static bool RegistroDocumentosMarketing(DocumentosMarketing objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().RegistroDocumentosMarketing(objDatos);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception becomes false and its details are discarded.
                return false;
            }
        }

        [WebMethod]
        public static bool EliminarArchivo(String archivo)
        {
            if (!Autorizado()) return false;
            String path = RutaDentroDeCarpeta("~/marketing/", archivo);
            // False covers both a refused path and a missing file. A second delete of the same
            // file returns false.
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gives the full path of archivo when it resolves inside the mapped folder, else null.
        /// With the folder at C:\site\marketing\, "..\..\x" resolves two levels up and returns
        /// null, and a rooted name replaces the folder in Combine and is refused too. The added
        /// trailing separator stops marketingX from matching, and case is ignored.
        /// </summary>
        private static string RutaDentroDeCarpeta(string carpetaVirtual, string archivo)
        {
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath(carpetaVirtual)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string ruta = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, archivo ?? String.Empty));
            return ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase) ? ruta : null;
        }


        [WebMethod]
        public static bool ActualizarDocumentosMarketing(DocumentosMarketing objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().ActualizarDocumentosMarketing(objDatos);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        [WebMethod]
        public static bool EliminarDocumentosMarketing(int idS, string archivoS)
        {
            if (!Autorizado()) return false;
            try
            {                
                String path = RutaDentroDeCarpeta("~/marketing/", archivoS);
                // Unlike the paired delete for information documents, the file is deleted only if
                // it exists, though File.Delete would not throw for a missing one anyway. The
                // record is then removed whether or not a file was found or the path was refused.
                if (path != null && System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                }

                // Runs after the file step, so if this throws, the file is already deleted and
                // false is returned.
                Negocios.ArchivosLN.getInstance().EliminarDocumentosMarketing(idS);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
       
    }    
}
