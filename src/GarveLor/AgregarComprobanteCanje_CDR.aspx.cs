/*
 * Applies the same first-request gate as the voucher page, redirecting unauthenticated users,
 * clients not of type "07" and clients without CDR terms approval. Client script then lists
 * pending requests through ListarSolicitudesPendientes_Canje and submits a file for an order
 * through RegistroCanje.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web.Services;
using MelroNia.Custom;
using Newtonsoft.Json;
using static Modelos.Cliente.CDR;

namespace GarveLor
{
    public partial class AgregarComprobanteCanje_CDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!System.Web.HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) != "07")
                {
                    Response.Redirect("Index.aspx");
                }
                string IdCliente = Convert.ToString(System.Web.HttpContext.Current.Session["IdCliente"]);
                // "NO EXISTE" means there is no approval record for the terms; any other value
                // lets the page load.
                string retorno = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(IdCliente);
                if (retorno == "NO EXISTE")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        [WebMethod]
        public static List<StockCDR> ListarSolicitudesGeneradas()
        {
            List<StockCDR> listado = null;
            try
            {
                // The document number from session keys the listing, and an absent value becomes
                // an empty string rather than null.
                string documento = Convert.ToString(System.Web.HttpContext.Current.Session["NumDocCliente"]);
                listado = StockLN.getInstance().ListarSolicitudesPendientes_Canje(documento.Trim());
            }
            catch (Exception ex)
            {
                // Errors reach the caller as a null list, not as an exception.
                listado = null;
            }
            return listado;
        }


        [WebMethod]
        public static bool RegistroCanje(int idPedido, string archivoS)
        {
            try
            {
                if (!Acceso.PedidoPropio(idPedido)) return false;
                // The file is saved through the same ArchivosLN.RegistroVoucher call, and only
                // after the ownership check passes.
                ArchivosLN.getInstance().RegistroVoucher(idPedido, archivoS);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
