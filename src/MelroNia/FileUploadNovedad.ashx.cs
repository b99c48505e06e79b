/*
 * Saves each file posted by an authenticated user into the novedad folder under its own
 * client-side name, creating the folder when absent. It uses FileUpload1.DeServidor for the
 * extension check and, like the other handlers, does not overwrite an existing file. A successful
 * save writes no reply body.
 */
using System.Web;

namespace MelroNia
{
    /// <summary>
    /// Controlador HTTP genérico para cargar archivos.
    /// </summary>
    public class FileUploadNovedad : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            if (!context.Request.IsAuthenticated)
            {
                context.Response.StatusCode = 401;
                return;
            }
            string rutaImagen = context.Server.MapPath("~/novedad/");
            if (!System.IO.Directory.Exists(rutaImagen))
            {
                System.IO.Directory.CreateDirectory(rutaImagen);
            }
            if (context.Request.Files.Count > 0)
            {
                HttpFileCollection files = context.Request.Files;

                for (int i = 0; i < files.Count; i++)
                {
                    HttpPostedFile file = files[i];
                    // GetFileName drops any folder part of the client's name, so two uploads with
                    // the same name collide on the existence check below.
                    string filepath = context.Server.MapPath("~/novedad/" + System.IO.Path.GetFileName(file.FileName));

                    // A rejected file sets 403 but does not stop the loop over the remaining
                    // files.
                    if (FileUpload1.DeServidor(filepath))
                    {
                        context.Response.StatusCode = 403;
                    }
                    else if (System.IO.File.Exists(filepath))
                    {
                        // The earlier file is kept and the caller only gets this text back.
                        context.Response.ContentType = "text/plain";
                        context.Response.Write("El nombre de la imagen ya existe");
                    }
                    else
                    {
                        file.SaveAs(filepath);
                    }
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
