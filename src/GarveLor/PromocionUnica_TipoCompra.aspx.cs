/*
 * Code-behind for a page that manages single promotions, both per product and as packages.
 * Page_Load guards direct page requests by authentication and by the client type and document
 * number held in session. The static web methods never run Page_Load, so each one except GetPais
 * first calls Autorizado and returns null or nothing when it fails. Listing calls pass ProductoLN
 * data straight through. Create, update and delete calls for product promotions then log an audit
 * record keyed by the session's document number.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;


namespace GarveLor
{
    public partial class PromocionUnica_TipoCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Each check redirects on failure, and Response.Redirect(url) ends the response, so a
        /// later check runs only if every earlier one passed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                Response.Redirect("Login.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) != "10") //ASOCIADO A CANAL DE VENTAS
            {
                Response.Redirect("Index.aspx");
            }

            if (Convert.ToString(Session["TipoCliente"]) == "07")   //dependiente
            {
                Response.Redirect("Principal.aspx");
            }

            // Only two exact document numbers get past this check. The comparison is on the raw
            // string, so a number with extra padding or spaces is sent to Principal.aspx.
            if (Convert.ToString(Session["NumDocCliente"]) != "00000001" && Convert.ToString(Session["NumDocCliente"]) != "000000002")
            {
                Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "00000001", "000000002");
        }

        [WebMethod]
        public static List<Pais> GetPais()
        {
            // The full country list is loaded first and then filtered in memory. If ListarPais
            // returns codes 01, 02 and 03, only the 01 and 02 entries are returned.
            List<Pais> lstPais = PaisLN.getInstance().ListarPais();
            IEnumerable<Pais> only01p02 = lstPais.Where(item => item.Codigo == "01" || item.Codigo == "02");
            return only01p02.ToList();
        }

        [WebMethod]
        public static List<ProductoV2> ListaProducto(string Pais)
        {
            // The null return reaches the client as an empty result rather than as an error.
            if (!Autorizado()) return null;
            List<ProductoV2> lstProductos = ProductoLN.getInstance().ListaProductoReglasVD();
            // The match is exact and case-sensitive. A null Pais keeps only products whose Pais is
            // also null.
            lstProductos = lstProductos.FindAll(delegate (ProductoV2 a) { return a.Pais == Pais; });
            return lstProductos.Select(item => item).ToList();
        }

        [WebMethod]
        public static List<ProductoV2.PromoUnica_TC_X_Producto> Lista_Promo_Unica_TC_X_Productos()
        {
            if (!Autorizado()) return null;
            List<ProductoV2.PromoUnica_TC_X_Producto> lstProductos = ProductoLN.getInstance().Lista_Promo_Unica_TC_X_Productos();
            return lstProductos.Select(item => item).ToList();
        }

        [WebMethod]
        public static List<ProductoV2.PromoUnica_TC> Lista_Datos_Promo_Unica_TC(int IdPromo)
        {
            if (!Autorizado()) return null;
            // The list from ProductoLN is returned as is, without the copy made by the other
            // listing methods.
            List<ProductoV2.PromoUnica_TC> lstDatosPromocion = ProductoLN.getInstance().Lista_Datos_Promo_Unica_TC(IdPromo);
            return lstDatosPromocion;
        }

        [WebMethod]
        public static void RegistroPromo_Unica_TC(ProductoV2.PromoUnica_TC objPromo_X_Producto, string idProductoXPais, string Pais)
        {
            if (!Autorizado()) return;
            // The audit entry is written only after the business call returns. If that call
            // throws, nothing is logged.
            ProductoLN.getInstance().RegistroPromo_Unica_TC(objPromo_X_Producto, idProductoXPais, Pais);

            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // The timestamp is the server clock shifted back two hours. The detail text holds the
            // raw idProductoXPais string as sent by the client.
            bool registrarAudit = ClienteLN.getInstance().RegistroModificaciones(numDoc.Trim(), DateTime.Now.AddHours(-2), "Crear Promocion Unica TC", "Codigos: " + idProductoXPais);
        }

        [WebMethod]
        public static void ActualizarPromo_Unica_TC(ProductoV2.PromoUnica_TC objPromo, string idProductoXPais, int idPromo, string Pais)
        {
            if (!Autorizado()) return;
            ProductoLN.getInstance().ActualizarPromo_Unica_TC(objPromo, idProductoXPais, idPromo, Pais);

            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            bool registrarAudit = ClienteLN.getInstance().RegistroModificaciones(numDoc.Trim(), DateTime.Now.AddHours(-2), "Actualizar Promocion Unica TC", "Regla: " + idPromo);
        }

        [WebMethod]
        public static void EliminarPromo_Unica_TC(int idPromo)
        {
            if (!Autorizado()) return;
            ProductoLN.getInstance().EliminarPromo_Unica_TC(idPromo);

            string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            bool registrarAudit = ClienteLN.getInstance().RegistroModificaciones(numDoc.Trim(), DateTime.Now.AddHours(-2), "Eliminar Promocion Unica TC", "Regla: " + idPromo);
        }

        [WebMethod]
        public static List<ProductoV2.PromoUnica_Paquete> Lista_PromoUnica_Paquetes()
        {
            if (!Autorizado()) return null;
            List<ProductoV2.PromoUnica_Paquete> lstPromos = ProductoLN.getInstance().Lista_PromoUnica_Paquetes();
            return lstPromos.Select(item => item).ToList();
        }

        [WebMethod]
        public static List<ProductoV2.PromoUnica_Paquete> Lista_Detalle_PromoU_Paquetes(int idPromoU)
        {
            if (!Autorizado()) return null;
            List<ProductoV2.PromoUnica_Paquete> lstDetallePromoU = ProductoLN.getInstance().Lista_Detalle_PromoU_Paquetes(idPromoU);
            return lstDetallePromoU.Select(item => item).ToList();
        }

        [WebMethod]
        public static void RegistroPromo_Paquete(ProductoV2.PromoUnica_Paquete objPromo, List<ProductoV2.PromoUnica_by_TCliente> lstTCliente, List<ProductoV2.PromoUnica_by_TCompra> lstTCompra)
        {
            if (!Autorizado()) return;
            //REGISTRO PROMO_UNICA
            int IdPromoU = ProductoLN.getInstance().RegistroPromo_Unica_Paquete(objPromo);

            // Only the first item is inspected. If it is "00", the whole list is skipped, even if
            // later items hold real types. An empty or null list throws here, after the header has
            // already been saved.
            if (lstTCliente[0].TipoCliente != "00")
            {
                // Each item is rebuilt around the new id, so any IdPromoU sent by the client is
                // ignored. For example, new id 42 with types 03 and 05 saves two rows, (42, 03)
                // and (42, 05).
                lstTCliente = lstTCliente.Select(x => new ProductoV2.PromoUnica_by_TCliente { IdPromoU = IdPromoU, TipoCliente = x.TipoCliente }).ToList();
                foreach (var item in lstTCliente)
                {
                    ProductoLN.getInstance().RegistroPromo_TipoCliente(item);
                }
            }
            // The same first-item rule applies here. A "00" in the first item skips every
            // purchase-type row.
            if (lstTCompra[0].TipoCompra != "00")
            {
                lstTCompra = lstTCompra.Select(x => new ProductoV2.PromoUnica_by_TCompra { IdPromoU = IdPromoU, TipoCompra = x.TipoCompra }).ToList();
                foreach (var item in lstTCompra)
                {
                    ProductoLN.getInstance().RegistroPromo_TipoCompra(item);
                }
            }    
        }

        [WebMethod]
        public static void ActualizarPromo_Paquete(ProductoV2.PromoUnica_Paquete objPromo, List<ProductoV2.PromoUnica_by_TCliente> lstTCliente, List<ProductoV2.PromoUnica_by_TCompra> lstTCompra)
        {
            if (!Autorizado()) return;
            //ACTUALIZACION PROMO_UNICA
            int IdPromoU = ProductoLN.getInstance().ActualizarPromo_Unica_Paquete(objPromo);

            // This method only inserts client-type and purchase-type rows and removes none itself.
            // The same first-item "00" rule and the same throw on an empty list apply as in
            // RegistroPromo_Paquete.
            if (lstTCliente[0].TipoCliente != "00")
            {
                lstTCliente = lstTCliente.Select(x => new ProductoV2.PromoUnica_by_TCliente { IdPromoU = IdPromoU, TipoCliente = x.TipoCliente }).ToList();
                foreach (var item in lstTCliente)
                {
                    ProductoLN.getInstance().RegistroPromo_TipoCliente(item);
                }
            }
            if (lstTCompra[0].TipoCompra != "00")
            {
                lstTCompra = lstTCompra.Select(x => new ProductoV2.PromoUnica_by_TCompra { IdPromoU = IdPromoU, TipoCompra = x.TipoCompra }).ToList();
                foreach (var item in lstTCompra)
                {
                    ProductoLN.getInstance().RegistroPromo_TipoCompra(item);
                }
            }
        }
    }
}
