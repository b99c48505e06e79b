/*
 * Saves posted product images under a generated name, into products when archivo is products and
 * into productsDetails for any other value, and replies with JSON naming each saved file. Names
 * combine the request timestamp, a random suffix and the posted extension. Each path is checked
 * with FileUpload1.DeServidor, and an existing file is not overwritten.
 */
using System;
using System.Web;
using Newtonsoft.Json;

namespace MelroNia
{
    public class FileUploadProduct : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string archivo = context.Request.Form["archivo"].ToString();
            DateTime date = DateTime.Now;
            string fechaNombre = date.ToString().Replace("/", "-").Replace(":", ".");
            // The extension is read only for products and productsDetails. For other kinds it
            // stays empty, and the generated name ends in a bare dot.
            string extensionArchivo = archivo == "products" || archivo == "productsDetails" ? System.IO.Path.GetFileName(context.Request.Form["extension"].ToString()) : "";

            // Every value other than products lands in productsDetails, both for the folder here
            // and for the file path below.
            string rutaImagen = archivo == "products" ? context.Server.MapPath("~/products/") : context.Server.MapPath("~/productsDetails/");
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
                    // each file its own name, though several arrive in one request or in the same second
                    string fechaNombreArchivo = fechaNombre + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    string filepath = archivo == "products" ? context.Server.MapPath("~/products/" + fechaNombreArchivo + "." + extensionArchivo) : context.Server.MapPath("~/productsDetails/" + fechaNombreArchivo + "." + extensionArchivo);

                    // The check runs on the finished path because the extension comes from the
                    // form field, not from the uploaded file's own name.
                    if (FileUpload1.DeServidor(filepath))
                    {
                        context.Response.StatusCode = 403;
                    }
                    else if (System.IO.File.Exists(filepath))
                    {
                        context.Response.ContentType = "text/plain";
                        context.Response.Write("El nombre de la imagen ya existe");
                    }
                    else
                    {
                        file.SaveAs(filepath);
                        // For any other archivo value the file is still saved into
                        // productsDetails, but no reply body is written.
                        if (archivo == "products" || archivo == "productsDetails")
                        {
                            var enlaceArchivo = fechaNombreArchivo + "." + extensionArchivo;
                            context.Response.ContentType = "application/json";
                            context.Response.Write(
                                JsonConvert.SerializeObject(
                                    new
                                    {
                                        enlace = $"{enlaceArchivo}"
                                    }
                                    )
                                );
                        }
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
