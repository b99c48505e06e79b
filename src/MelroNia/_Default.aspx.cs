/*
 * Sends users whose session customer type is "10" to Principal.aspx; everyone else gets both
 * product lists filled for Peru from the business layer, then a redirect to Index.aspx.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Negocios;
using Modelos;

namespace MelroNia
{
    public class _Default : Page
    {
        public List<Producto> listaProductos = new List<Producto>();
        public List<Producto> listaProductos2= new List<Producto>();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToString turns a missing session value into an empty string, so only an
            // exact "10" matches.
            if (Convert.ToString(Session["TipoCliente"]) == "10") // tiene que poder entrar a hacer pedido
            {
                // Response.Redirect with one argument ends the response, so the list loading below
                // does not run for these users.
                Response.Redirect("Principal.aspx");
            }

            //obtenemos la lista de producots mas vendidos activos
            CargarProductosMasVendidoByPais();
            CargarProductosMenosVendidoByPais();


            Response.Redirect("Index.aspx");
        }

        private void CargarProductosMasVendidoByPais() {
            // The country is fixed to "Peru", and the result replaces the empty list set at
            // declaration.
            listaProductos = ProductoNegocios.getInstance().ListarProductosMasVendidos("Peru");
        }

        private void CargarProductosMenosVendidoByPais()
        {
            listaProductos2 = ProductoLN.getInstance().ListaMenosVendidos("Peru");
        }
    }
}
