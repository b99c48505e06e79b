using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Modelos;
using Negocios;
using RestSharp;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;

namespace GarveLor
{
    /// <summary>
    /// Fills the package list for delivery-only orders.
    /// </summary>
    public class DatosPedidoSN : System.Web.UI.Page
    {
        /// <summary>
        /// Pantalla pedido de sólo despacho(ONLY DELIVERY)
        /// </summary>
        protected HtmlSelect selectTipoCliente, selectDepartamento, selectDistrito, selectYachayWasi ;

        #region Pantalla

        /// <summary>
        /// This page runs no sign-in or password check before loading packages; it loads them on the
        /// first request only, so a postback keeps the user's selection.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
          
            if (!IsPostBack)
            {
                LlenarPackete();
            }

        }

        #endregion

        #region Metodos personalizados

        private void LlenarPackete()
        {
            string _TipoCliente = Convert.ToString(Session["TipoCliente"]);
            string _PacketeSocio = Convert.ToString(Session["PacketeSocio"]);
            string _TipoCompraSelect = Convert.ToString(Session["sTipoCompraSelect"]);
            string _IdCliente = Convert.ToString(Session["IdCliente"]);
            int _PreRegistro =  Convert.ToInt32(Session["PreRegistro"]);

            
            List<Packete> datos = PacketeNegocios.getInstance().NewListPackages();//texto = Descripcion , valor = IDPRODUCTO
            selectTipoCliente.DataSource = datos;
            selectTipoCliente.DataTextField = "_Packete";
            selectTipoCliente.DataValueField = "Codigo";
            selectTipoCliente.DataBind();
            // The "Seleccione" placeholder with value "0" goes at index 0, after binding.
            selectTipoCliente.Items.Insert(0, new ListItem("Seleccione", "0"));

            // Preselects the first package's code. With an empty list this is null.
            selectTipoCliente.Value = datos.Select(x => x.Codigo).FirstOrDefault();
        }

        #endregion
    }
}
