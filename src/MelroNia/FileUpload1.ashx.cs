/*
 * Saves files posted by authenticated users into a folder chosen by the form field archivo and,
 * for some kinds, answers with JSON naming the stored file. ProcessRequest first maps archivo to a
 * folder, creating it if absent. Then, for each posted file, it builds a full path that keeps the
 * client name, uses a timestamp with a random suffix, or uses the idPedido field. Every path
 * passes DeServidor, which the other upload handlers share. An existing file is never overwritten.
 */
using Negocios;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace MelroNia
{
    public class FileUpload1 : IHttpHandler
    {
        /// <summary>Extensions the server runs or reads as configuration when they are requested from a served folder.</summary>
        private static readonly string[] ExtensionesDeServidor = { ".aspx", ".asmx", ".ashx", ".asax", ".ascx", ".axd", ".asp", ".aspq", ".cshtml", ".vbhtml", ".svc", ".soap", ".rem", ".xamlx", ".master", ".config", ".cs", ".vb" };

        /// <summary>Whether a file saved at ruta would be run by the server instead of served.</summary>
        public static bool DeServidor(string ruta)
        {
            // Trailing dots and spaces are trimmed before taking the extension, and case is
            // folded, so "x.ASPX. " yields ".aspx" and matches. A path with no extension gives an
            // empty string and is not matched.
            return Array.IndexOf(ExtensionesDeServidor, System.IO.Path.GetExtension(ruta.TrimEnd('.', ' ')).ToLowerInvariant()) >= 0;
        }

        public void ProcessRequest(HttpContext context)
        {
            if (!context.Request.IsAuthenticated)
            {
                context.Response.StatusCode = 401;
                return;
            }
            DateTime date = DateTime.Now;
            List<string> listaDireccion = new List<string>();
            // Slashes and colons from the current culture's date text are replaced so the result
            // can sit in a file name. It is built once, so every file in the request shares this
            // prefix.
            string fechaNombre = date.ToString().Replace("/", "-").Replace(":", ".");
            string archivo = context.Request.Form["archivo"].ToString();
            // GetFileName keeps only the last path segment of idPedido and extension, so any
            // folder parts in these form values are dropped.
            string nombreVoucher = archivo == "voucher" || archivo == "canjeCDR" ? System.IO.Path.GetFileName(context.Request.Form["idPedido"].ToString()) : "";
            string extensionArchivo = archivo == "voucher" || archivo == "canjeCDR" || archivo == "archiveDni" || archivo == "archiveAddress" || archivo == "socios" ? System.IO.Path.GetFileName(context.Request.Form["extension"].ToString()) : "";

            // Values not listed here, including socios, fall through to uploads. Creating the
            // folder up front keeps SaveAs from failing on a missing directory.
            string rutaImagen = archivo == "promo" ? context.Server.MapPath("~/promociones/") : archivo == "premio" ? context.Server.MapPath("~/premios/") : archivo == "banner" ? context.Server.MapPath("~/banners/") : archivo == "popup" ? context.Server.MapPath("~/popups/") : archivo == "documento" ? context.Server.MapPath("~/documentos/") : archivo == "factura" ? context.Server.MapPath("~/facturacion/") : archivo == "marketing" ? context.Server.MapPath("~/marketing/") : archivo == "voucher" ? context.Server.MapPath("~/voucherCDR/") : archivo == "canjeCDR" ? context.Server.MapPath("~/canjeCDR/") : archivo == "recaudo" ? context.Server.MapPath("~/recaudo/Subida/") : archivo == "archiveDni" ? context.Server.MapPath("~/archive_dni/") : archivo == "archiveAddress" ? context.Server.MapPath("~/archive_address/") : context.Server.MapPath("~/uploads/");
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
                    string nombreArchivo = System.IO.Path.GetFileName(file.FileName);
                    // each file its own name, though several arrive in one request or in the same second
                    string fechaNombreArchivo = fechaNombre + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
                    // Promo, premio, banner, popup, documento, factura, marketing and unknown
                    // kinds keep the client's file name. Recaudo always ends in .xlsx whatever was
                    // sent. Socios, archiveDni and archiveAddress use the timestamp name with the
                    // posted extension. Voucher and canjeCDR use the idPedido name, so a second
                    // upload for the same order hits the existence check below.
                    string filepath = archivo == "promo" ? context.Server.MapPath("~/promociones/" + nombreArchivo) : archivo == "premio" ? context.Server.MapPath("~/premios/" + nombreArchivo) : archivo == "banner" ? context.Server.MapPath("~/banners/" + nombreArchivo) : archivo == "popup" ? context.Server.MapPath("~/popups/" + nombreArchivo) : archivo == "documento" ? context.Server.MapPath("~/documentos/" + nombreArchivo) : archivo == "factura" ? context.Server.MapPath("~/facturacion/" + nombreArchivo) : archivo == "marketing" ? context.Server.MapPath("~/marketing/" + nombreArchivo) : archivo == "recaudo" ?
                        context.Server.MapPath("~/recaudo/Subida/" + fechaNombreArchivo + ".xlsx") : archivo == "socios" ?
                        context.Server.MapPath("~/uploads/" + fechaNombreArchivo + "." + extensionArchivo) : archivo == "archiveDni" ?
                        context.Server.MapPath("~/archive_dni/" + fechaNombreArchivo + "." + extensionArchivo) : archivo == "archiveAddress" ?
                        context.Server.MapPath("~/archive_address/" + fechaNombreArchivo + "." + extensionArchivo) : archivo == "voucher" ?
                        context.Server.MapPath("~/voucherCDR/" + nombreVoucher + "." + extensionArchivo) : archivo == "canjeCDR" ?
                        context.Server.MapPath("~/canjeCDR/" + nombreVoucher + "." + extensionArchivo) : context.Server.MapPath("~/uploads/" + nombreArchivo);

                    // A rejected file only sets the status code; the loop goes on with the
                    // remaining files of the request.
                    if (DeServidor(filepath))
                    {
                        context.Response.StatusCode = 403;
                    }
                    else if (System.IO.File.Exists(filepath))
                    {
                        // The existing file is left untouched and the client gets a plain-text
                        // message rather than an error status.
                        context.Response.ContentType = "text/plain";
                        context.Response.Write("El nombre de la imagen ya existe");
                    }
                    else
                    {
                        file.SaveAs(filepath);

                        // Only recaudo, archiveDni, archiveAddress and socios get a JSON reply,
                        // one object per saved file. The reply carries the stored name because the
                        // server, not the caller, chose it.
                        if (archivo == "recaudo")
                        {
                            context.Response.ContentType = "application/json";

                            context.Response.Write(
                                JsonConvert.SerializeObject(
                                    new
                                    {
                                        nombreArchivo = fechaNombreArchivo + ".xlsx",
                                        fecha = date.ToString()
                                    }
                                    )
                                );
                        } else if (archivo == "archiveDni" || archivo == "archiveAddress" || archivo == "socios")
                        {
                            // The link is the bare file name, without the folder it was saved in.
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

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for every request instead of
        /// reusing this one.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
