/*
 * Supports an admin page for prize PDFs. Page_Load redirects unauthorized users on first load, and
 * each static web method, which client script calls without the page cycle, begins with
 * Autorizado. Prize records are listed, registered and updated through the shared ArchivosLN
 * instance using name, vigencia, archivo, id and country values. Any failure there is returned as
 * false. Only the file side can be deleted here: EliminarArchivo removes a file from the premios
 * folder once RutaDentroDeCarpeta has kept its path inside that folder.
 */
using Modelos;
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
    public partial class GestionarPremios : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Checked only on the first request. The one-argument Redirect stops the response at
            // the first failing check.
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
        public static List<Modelos.ArchivosPDF> ListarPremiosPDF()
        {
            // Returns null instead of an empty list when access is refused.
            if (!Autorizado()) return null;
            List<Modelos.ArchivosPDF> premios = Negocios.ArchivosLN.getInstance().ListarPremiosPDF();
            // The identity Select with ToList yields a new list of the same items.
            var lis = premios.Select(item => item);

            return lis.ToList();
        }


        [WebMethod]
        public static bool RegistroPremiosPDF(string nombreS, string vigenciaS, string archivoS, string paisS)
        {
            if (!Autorizado()) return false;
            try
            {               
                Negocios.ArchivosLN.getInstance().RegistroPremioPDF(nombreS, vigenciaS, archivoS, paisS);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is dropped, so the client learns only that the call failed.
                return false;
            }
        }

        [WebMethod]
        public static bool EliminarArchivo(String archivo)
        {
            if (!Autorizado()) return false;
            String path = RutaDentroDeCarpeta("~/premios/", archivo);
            // False means either the path was refused or no such file exists, and the client
            // cannot tell which.
            if (path != null && System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Yields the full path of archivo only when it stays inside the mapped folder, else null.
        /// For example, "..\Web.config" under C:\site\premios\ becomes C:\site\Web.config and is
        /// refused. The folder's single trailing separator keeps premiosX out of the match, and
        /// case is ignored in the comparison.
        /// </summary>
        private static string RutaDentroDeCarpeta(string carpetaVirtual, string archivo)
        {
            string carpeta = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath(carpetaVirtual)).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string ruta = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpeta, archivo ?? String.Empty));
            return ruta.StartsWith(carpeta, StringComparison.OrdinalIgnoreCase) ? ruta : null;
        }


        [WebMethod]
        public static bool ActualizarPremiosPDF(string nombreS, string vigenciaS, string archivoS, int idS, string paisS)
        {
            if (!Autorizado()) return false;
            try
            {
                Negocios.ArchivosLN.getInstance().ActualizarPremioPDF(nombreS, vigenciaS, archivoS, idS, paisS);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
