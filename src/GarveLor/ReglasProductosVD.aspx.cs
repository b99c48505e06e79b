/*
 * Manages sales rules per product for two countries. Page_Load admits only authenticated users of
 * client type "10" whose document number is one of two listed, and redirects everyone else. Page
 * methods do not run Page_Load, so the methods that read or change rules call Autorizado, which
 * repeats the check through Acceso.Admite. Each rule write goes to ProductoLN first, then is
 * logged with ClienteLN.RegistroModificaciones under the session document number.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class ReglasProductosVD : System.Web.UI.Page
    {
        protected HtmlSelect cboPais;
        protected DropDownList cboProducto;
        protected TextBox txtUnidadesConsultor;
        protected DropDownList cboPeriodoConsultor;
        protected TextBox txtAntiguedadConsultor;
        protected TextBox txtUnidadesPatrocinador;
        protected DropDownList cboPeriodoPatrocinador;
        protected TextBox txtAntiguedadPatrocinador;

        protected void Page_Load(object sender, EventArgs e)
        {
            //Configuracion de pagina
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                // Response.Redirect ends the response, so each later check only runs when the
                // earlier ones passed.
                Response.Redirect("Login.aspx");
            }

            string tipoCliente = Convert.ToString(Session["TipoCliente"]);
            if (tipoCliente != "10")
            {
                Response.Redirect("Index.aspx");
            }

            if (tipoCliente == "07")
            {
                Response.Redirect("Principal.aspx");
            }

            string numeroCliente = Convert.ToString(Session["NumDocCliente"]);
            // A user stays only when the number equals one of the two; any other number, empty
            // included, goes to Principal.aspx.
            if (numeroCliente != "10000001" && numeroCliente != "10000002")
            {
                Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002");
        }

        [WebMethod]
        public static List<Pais> GetPais()
        {
            List<Pais> _Pais;
            _Pais = PaisLN.getInstance().ListarPais();
            // Keeps only the countries with code "01" or "02".
            var data = from item in _Pais
                       where item.Codigo == "01" || item.Codigo == "02"
                       select item;
            return data.ToList();
        }

        [WebMethod]
        public static List<Modelos.ProductoV2> ListaProductoReglasVD(string Pais)
        {
            if (!Autorizado()) return null;
            List<Modelos.ProductoV2> _Productos;
            _Productos = ProductoLN.getInstance().ListaProductoReglasVD();
            // Compares the product's Pais to the argument with an exact, case-sensitive match, so
            // an unknown code gives an empty list.
            _Productos = _Productos.FindAll(delegate (ProductoV2 e)
            {
                return e.Pais == Pais;
            });
            // The query and ToList only copy the filtered list into a new one.
            var data = from item in _Productos
                       select item;
            return data.ToList();
        }

        [WebMethod]
        public static List<Modelos.Periodo> ListarPeriodoComisionMayorIgualActual()
        {
            List<Modelos.Periodo> _Periodo;
            _Periodo = PeriodoLN.getInstance().ListarPeriodoComisionMayorIgualActual();
            var data = from item in _Periodo
                       select item;
                return data.ToList();
        }

        [WebMethod]
        public static List<ProductoV2.Regla_X_Producto> Lista_Reglas_X_Productos()
        {
            if (!Autorizado()) return null;
            List<ProductoV2.Regla_X_Producto> _Regla_X_Productos;
            _Regla_X_Productos = ProductoLN.getInstance().Lista_Reglas_X_Productos();
            var data = from item in _Regla_X_Productos
                        select item;
            return data.ToList();
        }

        [WebMethod]
        public static List<ProductoV2.ReglasProductoVD> Lista_Datos_Regla_VD(int IdRegla)
        {
            if (!Autorizado()) return null;
            List<ProductoV2.ReglasProductoVD> _Reglas_X_Productos;
            _Reglas_X_Productos = ProductoLN.getInstance().Lista_Datos_Regla_VD(IdRegla);
            // Returns the business-layer list as received, without copying it.
            return _Reglas_X_Productos;
        }

        [WebMethod]
        public static void RegistroReglasProductosVD(ProductoV2.ReglasProductoVD objReglas_X_Producto, string idProductoXPais, string Pais )
        {
            if (!Autorizado()) return;
            // The log entry is written after the rule is saved, so a save that throws leaves
            // nothing logged.
            ProductoLN.getInstance().RegistroReglasProductosVD(objReglas_X_Producto, idProductoXPais, Pais);
            string numeroDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // The timestamp is the server's local time moved back two hours, and the detail text
            // carries the product-by-country codes.
            bool registro_modificaciones = ClienteLN.getInstance().RegistroModificaciones(numeroDocCliente.Trim(), DateTime.Now.AddHours(-2), "Crear Regla Producto", "Codigos: " + idProductoXPais);
        }

        [WebMethod]
        public static void ActualizarReglasProductosVD(ProductoV2.ReglasProductoVD objReglasVD, string idProductoXPais,int idRegla, string Pais)
        {
            if (!Autorizado()) return;

            // The update is logged in the same way, with the rule id as detail, once this call
            // returns.
            ProductoLN.getInstance().ActualizarReglasProductosVD(objReglasVD, idProductoXPais, idRegla, Pais);
            string numeroDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            bool registro_modificaciones = ClienteLN.getInstance().RegistroModificaciones(numeroDocCliente.Trim(), DateTime.Now.AddHours(-2), "Actualizar Regla Producto", "Regla: " + idRegla.ToString());
        }

        [WebMethod]
        public static void EliminarReglasProductosVD(int idRegla)
        {
            if (!Autorizado()) return;

            // The deletion is logged in the same way, again with the rule id.
            ProductoLN.getInstance().EliminarReglasProductosVD(idRegla);
            string numeroDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            bool registro_modificaciones = ClienteLN.getInstance().RegistroModificaciones(numeroDocCliente.Trim(), DateTime.Now.AddHours(-2), "Eliminar Regla Producto", "Regla: " + idRegla.ToString());
        }
    }
}
