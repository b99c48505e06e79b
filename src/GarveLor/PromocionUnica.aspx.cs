/*
 * Manages single-product promotions from an admin page open to type "10" sessions with one of two
 * listed document numbers. The page lists promotions and returns their count and the active code.
 * On create or update, it turns the product name typed by the user into its ProductoPais code and
 * sends a PromocionUnicaModel to PromocionUnicaLN. Page_Load checks access on every request, and
 * the list and write methods repeat the test through Autorizado.
 */
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using Negocios;

namespace GarveLor
{
    public partial class PromocionUnica : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // There is no IsPostBack guard here, so postbacks are checked too.
            if (!System.Web.HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
            if (Convert.ToString(Session["TipoCliente"]) != "10") Response.Redirect("Index.aspx");
            if (Convert.ToString(Session["TipoCliente"]) == "07") Response.Redirect("Principal.aspx");
            if (
                Convert.ToString(Session["NumDocCliente"]) != "40000001" &&
                Convert.ToString(Session["NumDocCliente"]) != "700000002"
                ) Response.Redirect("Principal.aspx"); 
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Two document numbers, matching Page_Load on this page.
            return Acceso.Admite("10", "40000001", "700000002");
        }

        [System.Web.Services.WebMethod]
        public static List<PromocionUnicaModel> ListaPromocion()
        {
            if (!Autorizado()) return null;
            var lista = PromocionUnicaLN.getInstance().ListarPromocion();
            // The identity Select followed by ToList returns a new list holding the same items.
            var res = lista.Select
            (
                item => item
            );
            return res.ToList();
        }

        [WebMethod]
        public static int ListaCantPromoUnica()
        {
            // Passes the business-layer count straight through.
            var lista = PromocionUnicaLN.getInstance().ListaCantPromoUnica();
            return lista;
        }
        [WebMethod]
        public static string ListaCodigoPromoActiva()
        {
            var lista = PromocionUnicaLN.getInstance().ListarCodigoPromoActiva();
            return lista;
        }

        [WebMethod]
        public static bool  RegistrarPromoUnica(string nom_promoSend, string fecInicioSend, string fecFinSend, string estado_genSend, string cantidadSend)
        {
            if (!Autorizado()) return false;
            var lista = ProductoLN.getInstance().ListaIdopXNombre();
            // Compares trimmed product names and takes the trimmed ProductoPais of the first
            // match.
            nom_promoSend = lista.Where(c => c.NombreProducto.Trim() == nom_promoSend.Trim()).Select(c => c.ProductoPais.Trim()).FirstOrDefault();
            // An unknown name is stored as an empty product code, not rejected.
            if (nom_promoSend == null)
            {
                nom_promoSend = "";

            }


            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on other
            // text. Convert.ToInt32 throws on non-numeric text. For example, ("true", "25") gives
            // Estado true and Cantidad 25.
            PromocionUnicaModel promo = new PromocionUnicaModel
            {
                ProductoPais = nom_promoSend,
                FechaInicio = fecInicioSend,
                FechaFin = fecFinSend,
                Estado = Convert.ToBoolean(estado_genSend),
                Cantidad = Convert.ToInt32(cantidadSend)
            };
            bool registro = PromocionUnicaLN.getInstance().RegistroPromoUnica(promo);
            return registro;
        }

        [WebMethod]
        public static bool ActualizarPromocionUnica(string id_promoSend,string nom_promoSend, string fecInicioSend, string fecFinSend, string estado_genSend, string cantidadSend)
        {
            if (!Autorizado()) return false;
            var lista = ProductoLN.getInstance().ListaIdopXNombre();
            // Same name-to-code lookup as in RegistrarPromoUnica.
            nom_promoSend = lista.Where(c => c.NombreProducto.Trim() == nom_promoSend.Trim()).Select(c => c.ProductoPais.Trim()).FirstOrDefault();
            if (nom_promoSend == null)
            {
                nom_promoSend = "";

            }

            // Same as creation, plus the id; a non-numeric id throws before the update.
            PromocionUnicaModel promo = new PromocionUnicaModel
            {
                IdPromo = Convert.ToInt32(id_promoSend),
                ProductoPais = nom_promoSend,
                FechaInicio = fecInicioSend,
                FechaFin = fecFinSend,
                Estado = Convert.ToBoolean(estado_genSend),
                Cantidad = Convert.ToInt32(cantidadSend)
            };
            bool actualizar = PromocionUnicaLN.getInstance().ActualizarPromocionUnica(promo);
            return actualizar;
        }

    }
}
