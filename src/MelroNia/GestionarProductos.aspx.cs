/*
 * Admin page for products that are sold in several countries, each with its own per-country rows.
 * Page_Load gates only direct visits to the page, using session values. The AJAX page methods
 * never pass through Page_Load, so they call Autorizado first. Creating a product saves the base
 * record and its country rows, writes a modification log entry and, unless the line is "04", adds
 * a zero-quantity stock row for every CDR and every country row. Updating decides on stock from
 * the product's line before the change. The remaining methods fill combos, list products, delete
 * rows and remove image files under the products folder.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public class GestionarProductos : System.Web.UI.Page
    {
        #region Propiedades
        protected TextBox txtCodigo;
        protected DropDownList cboLinea;
        protected TextBox txtPecioCDR;
        protected TextBox txtPeso;
        protected DropDownList cboPresentacion;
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
        protected TextBox txtNombreProdPeru;
        protected TextBox txtIdPeruShopPeru;
        protected TextBox txtAumentoPeru;
        protected FileUpload imgPeru;
        protected TextBox txtNombreProdColombia;
        protected TextBox txtIdPeruShopColombia;
        protected TextBox txtAumentoColombia;
        protected FileUpload imgColombia;
        protected TextBox txtNombreProdPanama;
        protected TextBox txtIdPeruShopPanama;
        protected TextBox txtAumentoPanama;
        protected FileUpload imgPanama;
        protected TextBox txtNombreProdBolivia;
        protected TextBox txtIdPeruShopBolivia;
        protected TextBox txtAumentoBolivia;
        protected FileUpload imgBolivia;
        protected TextBox txtNombreProdCR;
        protected TextBox txtIdPeruShopCR;
        protected TextBox txtAumentoCR;
        protected FileUpload imgCR;
        protected TextBox txtNombreProdArgentina;
        protected TextBox txtIdPeruShopArgentina;
        protected TextBox txtAumentoArgentina;
        protected FileUpload imgArgentina;
        protected TextBox txtNombreProdChile;
        protected TextBox txtIdPeruShopChile;
        protected TextBox txtAumentoChile;
        protected FileUpload imgChile;
        #endregion

        #region Metodos
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first request. Response.Redirect ends the response, so
            // the first failing check decides where the user is sent.
            if (!Page.IsPostBack)
            {
                // primera validación: la solicitud debe estar autenticada
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    //si no esta autenticado la variable no existe o esta vacia
                    Response.Redirect("Login.aspx");
                }
                // segunda validación para redirecionar si no es un cliente
                if (Convert.ToString(Session["TipoCliente"]) != "10")
                {
                    Response.Redirect("Index.aspx");
                }
                // redirecionamiento para los cdr
                if (Convert.ToString(Session["TipoCliente"]) == "07")
                {
                    Response.Redirect("Principal.aspx");
                }
                // redirecionamiento para admin que no son principales
                if (Convert.ToString(Session["NumDocCliente"]) != "10000001" && Convert.ToString(Session["NumDocCliente"]) != "100000002" && Convert.ToString(Session["NumDocCliente"]) != "10000003" && Convert.ToString(Session["NumDocCliente"]) != "10000004")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // The type code and the four document numbers here must match the ones Page_Load
            // checks; otherwise the page and its page methods would admit different users.
            return GarveLor.Acceso.Admite("10", "10000001", "100000002", "10000003", "10000004");
        }

        [WebMethod] // Productos Registrar Producto
        public static bool RegistrarProducto(string codigoPro, string lineaPro,
            string unidadPro, string contenidoPro, string presentacionPro,
            string codigoPresentacionPro, string precioPro, string puntosPro, List<ProductoPais> PPais,
            string idpaquetePro, string preciocdrPro, string promocionPro, string puntoPro, string LineaCDRPro, string corazonesPro,
            string canalPro,string paisPro)
        {
            // An unauthorized call returns false before any parsing or write, so the client cannot
            // tell it apart from a failed save.
            if (!Autorizado()) return false;
            // Dots become commas before Convert.ToDecimal, which uses the thread's current
            // culture. For example, "12.50" becomes "12,50" and reads as 12.5 only where the comma
            // is the decimal separator. corazonesPro is not converted this way.
            puntosPro = puntosPro.Replace(".", ",");
            precioPro = precioPro.Replace(".", ",");
            preciocdrPro = preciocdrPro.Replace(".", ",");
            puntoPro = puntoPro.Replace(".", ",");
            // Convert.ToInt32, ToDecimal and ToBoolean throw on malformed text, so promocionPro
            // must be "true" or "false" (in any case) and presentacionPro a whole number.
            ProductoV2 producto = new ProductoV2
            {
                IdProducto = codigoPro,
                Linea = lineaPro,
                UnidadMedida = unidadPro,
                Contenido = contenidoPro,
                UnidadPresentacion = Convert.ToInt32(presentacionPro),
                Descripcion = "",
                IdPresentacion = codigoPresentacionPro,
                PrecioUnitario = Convert.ToDecimal(precioPro),
                Puntos = Convert.ToDecimal(puntosPro),
                Paquete = idpaquetePro,
                precioCDR = Convert.ToDecimal(preciocdrPro),
                Promocion = Convert.ToBoolean(promocionPro),
                PuntosPromocion = Convert.ToDecimal(puntoPro),
                LineaCDR = LineaCDRPro,
                Corazones = Convert.ToDecimal(corazonesPro),
                Canal = canalPro,
                Pais = paisPro
            };

            // A failed base save returns false before anything else is written.
            bool resultado = ProductoLN.getInstance().RegistroProducto(producto, PPais);
            if (!resultado) return false;

            // The country rows are read back from the store rather than taken from PPais, so the
            // stock entries below use the rows as stored.
            List<ProductoPais> productosPais = ProductoLN.getInstance().ListarProductoXIdProducto(producto.IdProducto);

            // registramos la actividad en BD
            var docCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // The log entry uses the session's document number, a time two hours behind the server
            // clock and the first country name. PPais must therefore hold at least one item. The
            // point values logged are the comma-converted texts.
            bool resultadoRegistro = ClienteLN.getInstance().RegistroModificaciones(docCliente.Trim(), DateTime.Now.AddHours(-2), "Crear Producto", "CodigoP: " + codigoPro + " Nombre: " + PPais[0].Nombre.Trim() + " Puntos: " + puntosPro + " PuntosPromo: " + puntoPro);

            //verificacion de la creacion para que no aparezca en el stock la linea Beuty Plus
            if (lineaPro != "04")
            {
                // For each stored country row, every CDR that ListarCDRStock returns gets a stock
                // row. For example, two country rows and three CDRs give six rows, all starting at
                // quantity 0.
                List<StockCDR> listaCDRS = new List<StockCDR>();
                foreach (var item in productosPais)
                {
                    listaCDRS = StockLN.getInstance().ListarCDRStock();
                    foreach (var item2 in listaCDRS)
                    {
                        RegistroStockPais(item2.DNICDR, codigoPro, item.IdProductoPeruShop , item.Foto , item.IdProductoxPais, item.Prod_Promo, item.Pais);
                    }
                }
            }

            // True is returned once the base save succeeds; the results of the log and stock
            // inserts are not checked.
            return true;
        }

        [WebMethod]//nuevos paises creados
        public static bool RegistrarProductoPais(List<ProductoPais> PPais , string lineaPro, string idProdu)
        {
            if (!Autorizado()) return false;
            try
            {
                // Adds country rows to an existing product. respuesta is not read, so the method
                // returns true whenever no exception is thrown.
                bool respuesta = ProductoLN.getInstance().RegistroProductoPais(PPais);
                //verificacion de la creacion para que no aparezca en el stock la linea Beuty Plus
                if (lineaPro != "04")
                {
                    List<StockCDR> listaCDRS = new List<StockCDR>();
                    foreach (var item in PPais)
                    {
                        listaCDRS = StockLN.getInstance().ListarCDRStock();
                        foreach (var item2 in listaCDRS)
                        {
                            // Stock rows created here always get ProdPromo false, whatever the
                            // items' Prod_Promo is.
                            RegistroStockPais(item2.DNICDR, idProdu, item.IdProductoPeruShop , item.Foto , item.IdProductoxPais, false, item.Pais);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return true;
        }

        /// <summary>
        /// Builds one stock entry for a CDR and a product-country pair, with quantity 0 and stock
        /// control off. The result of RegistroStock is discarded.
        /// </summary>
        public static void RegistroStockPais(string dniCDR, string codProducto, string IDPPS,string imagen, string idProPais, bool prod_promo, string pais)
        {
            StockCDR stock = new StockCDR()
            {
                DNICDR = dniCDR,
                IDProducto = codProducto,
                IDPS = IDPPS,
                Imagen = imagen,
                Cantidad = 0,
                IDProductoXPais = idProPais,
                ControlStock = false,
                ProdPromo = prod_promo,
                Pais = pais
            };

            bool respuesta = StockLN.getInstance().RegistroStock(stock);
        }

        [WebMethod]
        public static bool ActualizarProducto(string codigoPro, string medidaPro,
            string contenidoPro, string codigoPresentacionPro, string unidadesPPro,
            string lineaPro, string precioPro, string canalPro, string puntosPro,
            string idpaquetePro, string preciocdrPro, string promocionPro, string puntoPro,
            List<ProductoPais> PPais, string LineaCDRPro, string corazonesPro,
            string paisPro)
        {
            if (!Autorizado()) return false;
            puntosPro = puntosPro.Replace(".", ",");
            precioPro = precioPro.Replace(".", ",");
            preciocdrPro = preciocdrPro.Replace(".", ",");
            puntoPro = puntoPro.Replace(".", ",");
            ProductoV2 producto = new ProductoV2
            {
                IdProducto = codigoPro,
                UnidadMedida = medidaPro,
                Contenido = contenidoPro,
                IdPresentacion = codigoPresentacionPro,
                UnidadPresentacion = Convert.ToInt32(unidadesPPro),
                Descripcion = "",
                Linea = lineaPro,
                PrecioUnitario = Convert.ToDecimal(precioPro),
                Puntos = Convert.ToDecimal(puntosPro),
                Paquete = idpaquetePro,
                precioCDR = Convert.ToDecimal(preciocdrPro),
                PuntosPromocion = Convert.ToDecimal(puntoPro),
                Promocion = Convert.ToBoolean(promocionPro),
                LineaCDR = LineaCDRPro,
                Corazones = Convert.ToDecimal(corazonesPro),
                Canal = canalPro,
                Pais = paisPro
            };
            // The line is read before the update because the update overwrites it, and the stock
            // branch below depends on the old value.
            string lineaAnterior = ProductoLN.getInstance().ObtenerLineaIdProducto(codigoPro);
            bool resultado = ProductoLN.getInstance().ActualizarProducto(producto);
            if (!resultado) return false;
            // Country rows are updated only after the base update succeeds, and their own result
            // is not checked.
            bool resultado2 = ProductoLN.getInstance().ActualizarProductoXPais(PPais);
            // registramos la actividad en BD
            var docCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // Uses the same log format as creation, again reading PPais[0].
            bool resultadoRegistro = ClienteLN.getInstance().RegistroModificaciones(docCliente.Trim(), DateTime.Now.AddHours(-2), "Actualizar Producto", "CodigoP: " + codigoPro + " Nombre: " + PPais[0].Nombre.Trim() + " Puntos: " + puntosPro + " PuntosPromo: " + puntoPro);


            //parte que actualiza el stock en caso se cambie la imagen o se cambie el producto
            //1)comprueba la linea anterior del producto
            if (lineaAnterior != "04")
            {
                //actualiza los productos en el stock
                foreach (ProductoPais item in PPais)
                {
                    // A product whose old line was not "04" already has stock rows, so each
                    // country's entry is updated from the product and country data rather than
                    // recreated.
                    StockCDR modProducto = new StockCDR()
                    {
                        IDProducto = codigoPro,
                        IDPS = item.IdProductoPeruShop,
                        Imagen = item.Foto,
                        IDProductoXPais = item.IdProductoxPais,
                        ProdPromo = item.Prod_Promo,
                        Pais = item.Pais
                    };
                    bool resultado3 = StockLN.getInstance().ActualizarProductosenStock(modProducto);
                }
            }
            else if ((lineaAnterior == "04") & (lineaPro != "04"))
            {
                //registra los nuevos productos en el stock porque se actualiza de un beauty plus a una linea diferente
                List<StockCDR> listaCDRS = new List<StockCDR>();
                // A product leaving line "04" had no stock rows, because creation skipped them for
                // that line, so they are created here for every CDR as on creation. A product
                // moving into "04", or staying there, leaves stock untouched.
                foreach (var item in PPais)
                {
                    listaCDRS = StockLN.getInstance().ListarCDRStock();
                    foreach (var item2 in listaCDRS)
                    {
                        RegistroStockPais(item2.DNICDR, codigoPro, item.IdProductoPeruShop, item.Foto , item.IdProductoxPais, item.Prod_Promo, item.Pais);
                    }
                }
            }
            return true;
        }

       

        [WebMethod]//Productos Listar Combo Linea
        public static List<CombosProducto> GetLinea()
        {
            // The combo sources have no authorization check and return a shallow copy of the
            // business list.
            List<CombosProducto> lista = ProductoLN.getInstance().ListaComboLinea();
            var query = lista.Select(item => item);
            return query.ToList();
        }

        [WebMethod]//Productos Listar Combo Paquete
        public static List<PaqueteNatura> GetPaquetes()
        {
            List<PaqueteNatura> lista = ProductoLN.getInstance().ListaComboPaquete();
            var query = lista.Select(item => item);
            return query.ToList();
        }

        [WebMethod]//PRoductos Listar Combo Presentacion
        public static List<CombosProducto> GetPresentacion()
        {
            List<CombosProducto> lista = ProductoLN.getInstance().ListaComboPresentacion();
            var query = lista.Select(item => item);
            return query.ToList();
        }

        [WebMethod]//Productos Obtiene productos paises
        public static List<ProductoV2> ListaProductos()
        {
            // Unauthorized callers get null, not an empty list.
            if (!Autorizado()) return null;
            List<ProductoV2> lista = ProductoLN.getInstance().ListarProductosPaises();
            var query = lista.Select(item => item);
            return query.ToList();
        }

        [WebMethod]//Productos Codigo Generado
        public static string CodigoGenerado()
        {
            // The next product code comes straight from the business layer and is returned
            // unchanged.
            string codigo = ProductoLN.getInstance().CodigoGenerado();
            return codigo;
        }

        [WebMethod]//Productos Eliminar
        public static bool EliminarFilaProducto(string idProducto, string productoPais)
        {
            if (!Autorizado()) return false;
            // Deletion is narrower than the other operations: only the first two of the four
            // admitted document numbers may delete, and other admins get false.
            if (HttpContext.Current.Session["NumDocCliente"].ToString() == "10000001" | HttpContext.Current.Session["NumDocCliente"].ToString() == "100000002")
            {
                bool resultado = ProductoLN.getInstance().EliminarProducto(idProducto, productoPais);
                // registramos la actividad en BD
                var docCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                // This log time is shifted back two hours and thirty-two minutes, unlike the
                // two-hour shift used on create and update.
                bool resultadoRegistro = ClienteLN.getInstance().RegistroModificaciones(docCliente.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Eliminar Producto", "CodigoP: " + idProducto + " ProductoPais: " + productoPais.Trim());

                return true;
            }
            else
            {

                return false;
            }

        }

        [WebMethod]// imagenes
        public static bool EliminarImagen(string imagen)
        {
            if (!Autorizado()) return false;
            // The base folder is normalized and always ends with exactly one separator, so the
            // prefix test cannot match a sibling folder such as one named products2.
            string baseDir = System.IO.Path.GetFullPath(HttpContext.Current.Server.MapPath("~/products/"))
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            // A null name becomes an empty string, which resolves to the base folder itself.
            // File.Exists is false for a folder, so the method then returns false.
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, imagen ?? ""));
            // A name that climbs out, such as "../web.config", resolves outside the base folder
            // and is refused before any file check.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (System.IO.File.Exists(fullPath))
            {
                // Only an existing file is deleted; a missing file also returns false.
                System.IO.File.Delete(fullPath);
                return true;
            }
            else
            {
                return false;
            }
        }


        [WebMethod]
        public static List<ProductoPais> ListarProductoXIdProducto(string idProductoSend)
        {
            List<ProductoPais> listaProductosPais = null;
            // Unauthorized calls and any exception from the business layer both yield null, so the
            // client must treat null as no data.
            if (!Autorizado()) return listaProductosPais;
            try
            {
                listaProductosPais = ProductoLN.getInstance().ListarProductoXIdProducto(idProductoSend);
            }
            catch (Exception)
            {
                listaProductosPais = null;
            }

            return listaProductosPais;
        }


        #endregion

    }
}
