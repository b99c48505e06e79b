/*
 * Provides one page method that deletes a product image from the products or productsDetails
 * folder for a signed-in session. The control fields only mirror the markup, and no method here
 * reads them.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionarProductosEduca : System.Web.UI.Page
    {
        protected TextBox txtCodigo;
        protected DropDownList cboLinea;
        protected TextBox txtPecioCDR;
        protected TextBox txtPeso;
        protected TextBox txtPrecioBase;
        protected TextBox txtUnidadPresentacion;
        protected TextBox txtPuntosProdPeru;
        protected DropDownList cboPaquete;
        protected TextBox txtBeneficios;
        protected TextBox txtPuntosPromocion;
        protected TextBox txtCorazones;
        protected DropDownList cboLineaCDR;
        protected TextBox txtIngredientes;
        protected TextBox txtConsumo;
        protected FileUpload imgDetalle;
        protected TextBox txtDescripcion;
        protected TextBox txtNombreProdPeru;
        protected TextBox txtIdPeruShopPeru;
        protected TextBox txtAumentoPeru;
        protected FileUpload imgPeru;
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        [System.Web.Services.WebMethod]
        public static bool EliminarImagen(string imagen, string direction)
        {
            // direction must be exactly one of two folder names before any path is built; anything
            // else returns false.
            if (!Acceso.Conectado() || (direction != "products" && direction != "productsDetails")) return false;
            bool resultado = false;

            string carpeta = HttpContext.Current.Server.MapPath("~/" + direction + "/");
            string rutaCompleta = HttpContext.Current.Server.MapPath("~/" + direction + "/" + imagen);

            // There are two containment checks: the folder against the site root, then the file
            // against that folder. For example, direction "productsDetails" with imagen
            // "../products/a.png" resolves into products and fails the second check.
            if (EstaDentroDe(carpeta, HttpContext.Current.Server.MapPath("~/"))
                && EstaDentroDe(rutaCompleta, carpeta)
                && File.Exists(rutaCompleta))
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
        /// The resolved path must start with the resolved base plus one separator, ignoring case,
        /// so a folder like "products2" does not count as inside "products".
        /// </summary>
        private static bool EstaDentroDe(string rutaCompleta, string carpetaBase)
        {
            string baseCompleta = Path.GetFullPath(carpetaBase).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(rutaCompleta).StartsWith(baseCompleta, StringComparison.OrdinalIgnoreCase);
        }
    }
}
