/*
 * Backs an admin page for information documents. Access is checked twice: Page_Load redirects on
 * first load, and every static web method starts with Autorizado, because client script calls
 * those methods without the page cycle. Record work (list, register, update, delete) is passed as
 * plain strings and ids to the shared ArchivosLN instance, and a failure is reported as false.
 * Files in the documentos folder are removed either alone, through EliminarArchivo, or together
 * with their record, through EliminarDocumentosInformacion. Both resolve the file name through
 * RutaDentroDeCarpeta so that a name cannot reach outside that folder.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using System.Web.Caching;
using System.IO;
using System.Data;
using System.Web.Services.Protocols;
using static Modelos.ArchivosPDF;
using Modelos;
using Negocios;
using System.Security.Cryptography;
using System.Net.Mail;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Exception = System.Exception;
using NPOI.XWPF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;

namespace GarveLor
{
    public partial class GestionarDocumentosInformacion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Skipped on postbacks. The single-argument Redirect ends the response, so later
            // checks never run once one has redirected.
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
        public static List<DocumentosInformacion> ListarDocumentosInformacion()
        {
            // Returns null rather than an empty list when access is refused.
            if (!Autorizado()) return null;
            List<DocumentosInformacion> documentos = Negocios.ArchivosLN.getInstance().ListarDocumentosInformacion();
            // The identity projection only copies the returned items into a new list.
            var lis = documentos.Select(item => item);

            return lis.ToList();
        }


        [WebMethod]
        public static bool RegistroDocumentosInformacion(string nombreS, string archivoS, string tipoArchivoS, string codigoS, string paisS)
        {
            if (!Autorizado()) return false;
            try
            {               
                Negocios.ArchivosLN.getInstance().RegistroDocumentosInformacion(nombreS, archivoS, tipoArchivoS, codigoS, paisS);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so any failure in the business layer reaches the
                // client only as false.
                return false;
            }
        }

        [WebMethod]
        public static bool EliminarArchivo(String archivo)
        {
            if (!Autorizado()) return false;
            String path = RutaDentroDeCarpeta("~/documentos/", archivo);
            // Both a path outside the folder and a missing file give false, so false does not tell
            // the client which case happened.
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the full path of archivo only if it resolves inside the mapped folder, otherwise
        /// null. Example: with the folder at C:\site\documentos\, "a.pdf" gives
        /// C:\site\documentos\a.pdf, while "..\x.pdf" resolves to C:\site\x.pdf and gives null. The
        /// trailing separator keeps a sibling folder such as documentos2 from passing the prefix
        /// test, and the test ignores case.
        /// </summary>
        private static string RutaDentroDeCarpeta(string carpetaVirtual, string archivo)
        {
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath(carpetaVirtual)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string ruta = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, archivo ?? String.Empty));
            return ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase) ? ruta : null;
        }


        [WebMethod]
        public static bool ActualizarDocumentosInformacion(string nombreS, string archivoS, string tipoArchivoS, string codigoS, int IdS, string paisS)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().ActualizarDocumentosInformacion(nombreS, archivoS, tipoArchivoS, codigoS, IdS, paisS);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        [WebMethod]
        public static bool EliminarDocumentosInformacion(int idS, string archivoS)
        {
            if (!Autorizado()) return false;
            try
            {                
                // The file is deleted before the record. File.Delete does not throw for a missing
                // file, so a record whose file is already gone is still deleted. If the record
                // deletion then throws, the file is already removed and the method returns false.
                String path = RutaDentroDeCarpeta("~/documentos/", archivoS);
                // A name that resolves outside the folder skips the file step, yet the record is
                // still deleted and true is returned.
                if (path != null)
                {
                    System.IO.File.Delete(path);
                }

                Negocios.ArchivosLN.getInstance().EliminarDocumentosInformacion(idS);

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
       
    }    
}
