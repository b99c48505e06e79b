/*
 * Lists partners with pending invoices for a commission period. Access is limited to TipoCliente
 * "10" and five document numbers, checked in Page_Load for the page and again inline in the page
 * method. A period of 0 stands for the previous active commission period, which PuntosNegocios
 * resolves before CompraNegocios builds the list.
 */
using static Modelos.Compra;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class ListaSociosFacturacionPendiente : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");

                if (Convert.ToString(Session["TipoCliente"]) != "10")
                    Response.Redirect("Index.aspx");

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                    Response.Redirect("Principal.aspx");

                if (Convert.ToString(Session["NumDocCliente"]) != "10000001"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000002"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000007"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000008"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000009"
                    )
                    Response.Redirect("Principal.aspx");
            }
        }

        [System.Web.Services.WebMethod]
        public static List<PendienteFacturacion> ListaSociosPendientes(int periodoS)
        {
            // The document list must match the one in Page_Load; a number added to only one of
            // them would be admitted by only the page or only the method.
            if (!Acceso.Admite("10", "10000001", "10000002", "10000007", "10000008", "10000009")) return null;
            List<PendienteFacturacion> ListaFacturacion = null;
            try
            {
                // Example: periodoS 0 is replaced by the result of
                // ObtenerIdPeriodoComisionAnteriorActivo, while any nonzero value, negative
                // included, is passed on unchanged.
                if (periodoS == 0)
                    periodoS = PuntosNegocios.getInstance().ObtenerIdPeriodoComisionAnteriorActivo();

                ListaFacturacion = CompraNegocios.getInstance().ListaSociosPendienteFacturas(periodoS);
            }
            catch (Exception ex)
            {
                ListaFacturacion = null;
                throw ex;
            }
            return ListaFacturacion;
        }
    }
}
