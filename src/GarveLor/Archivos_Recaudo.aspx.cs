/*
 * Admin page methods list, register and delete collection ("recaudo") files. Each method first
 * calls Autorizado, because Page_Load only guards the page render, and each change is logged under
 * the session user's document. Deletion limits the target path to the ~/recaudo/ folder, logs the
 * change, removes the file if it exists, and then deletes the record.
 */
using static Modelos.ArchivosPDF;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class Archivos_Recaudo : System.Web.UI.Page
    {
        /// <summary>
        /// Runs only on the first request; Response.Redirect(string) ends the response at the first
        /// failing check.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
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

                if (Convert.ToString(Session["NumDocCliente"]) != "45750970" && Convert.ToString(Session["NumDocCliente"]) != "730115832" &&
                    Convert.ToString(Session["NumDocCliente"]) != "01901931" && Convert.ToString(Session["NumDocCliente"]) != "17397862")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "45750970", "730115832", "01901931", "17397862");
        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.ArchivosPDF.ArchivosRecaudo> ListarArchivosRecaudo()
        {
            if (!Autorizado()) return null;
            List<Modelos.ArchivosPDF.ArchivosRecaudo> lstArchivosRecaudo = ArchivosLN.getInstance().ListarArchivosRecaudo();

            // This query selects every item unchanged; ToList returns them as a new list.
            var res = from item in lstArchivosRecaudo
                      select item;

            return res.ToList();
        }

        [System.Web.Services.WebMethod]
        public static bool RegistroArchivosRecaudo(Modelos.ArchivosPDF.ArchivosRecaudo objDatos)
        {
            if (!Autorizado()) return false;
            try
            {
                string DocumentoCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                ArchivosLN.getInstance().RegistroArchivosRecaudo(objDatos);
                // The log runs only after the record is stored, with the object's Accion and ID.
                // Any exception from either step returns false.
                bool registro = ClienteLN.getInstance().RegistroModificaciones(DocumentoCliente.Trim(), DateTime.Now.AddHours(-2), objDatos.Accion + " Archivo Recaudo", objDatos.ID.ToString());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        [System.Web.Services.WebMethod]
        public static bool EliminarArchivoRecaudo(int id, string archivo, string accion)
        {
            if (!Autorizado()) return false;
            try
            {
                string DocumentoCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);

                // A trailing separator is added so that a sibling folder whose name merely starts
                // with "recaudo" cannot pass the prefix check.
                string baseRecaudo = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/recaudo/"));
                if (!baseRecaudo.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseRecaudo += Path.DirectorySeparatorChar;
                }
                // GetFullPath resolves ".." segments in accion and archivo. A path that resolves
                // outside the base returns false before anything is logged or deleted; for
                // example, accion "a" with archivo "../b" stays inside, while "../../b" does not.
                string ruta = Path.GetFullPath(HttpContext.Current.Server.MapPath("~/recaudo/" + accion + "/" + archivo));
                if (!ruta.StartsWith(baseRecaudo, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // The deletion is logged before the file and the record are removed.
                bool registro = ClienteLN.getInstance().RegistroModificaciones(DocumentoCliente.Trim(), DateTime.Now.AddHours(-2), "Eliminado Archivo Recaudo", id.ToString());
                // A missing file does not stop the record from being deleted.
                if (File.Exists(ruta))
                {
                    File.Delete(ruta);
                }
                ArchivosLN.getInstance().EliminarArchivoRecaudo(id);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
