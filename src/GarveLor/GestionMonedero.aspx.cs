/*
 * Exposes one page method that returns client records for a client id, but only when Acceso
 * reports a signed-in session and EnLaRed accepts that id.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace GarveLor
{
    public partial class GestionMonedero : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [System.Web.Services.WebMethod]
        public static List<Modelos.Cliente> ListaNombresClienteByIdCliente(string idCliente)
        {
            if (!Acceso.Conectado() || !Acceso.EnLaRed(idCliente)) return null;
            List<Modelos.Cliente> SalidaChi = null;
            try
            {
                SalidaChi = ClienteLN.getInstance().ListarClientePorIdCliente(idCliente);


            }
            catch (Exception E)
            {
                SalidaChi = null;

            }
            return SalidaChi;
        }
    }
}
