/*
 * Lets an admin list and edit the start and end dates of the order-evaluation windows used for CDR
 * commissions. Access is limited to type "10" sessions with one of three listed document numbers.
 * Page_Load tests this on first load, and both page methods repeat it through Autorizado before
 * calling CdrLN.
 */
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;

namespace GarveLor
{
    public class RangoFechaEvaluacionPedidos : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run on first load only, in the same order as on the percentage page.
            if (!IsPostBack)
            {
                if (!System.Web.HttpContext.Current.Request.IsAuthenticated) Response.Redirect("Login.aspx");
                if (Convert.ToString(Session["TipoCliente"]) != "10") Response.Redirect("Index.aspx");
                if (Convert.ToString(Session["TipoCliente"]) == "07") Response.Redirect("Principal.aspx");
                if (
                    Convert.ToString(Session["NumDocCliente"]) != "40000001" &&
                    Convert.ToString(Session["NumDocCliente"]) != "700000002" &&
                    Convert.ToString(Session["NumDocCliente"]) != "00000003"
                    ) Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            // Same type and document numbers that Page_Load tests.
            return Acceso.Admite("10", "40000001", "700000002", "00000003");
        }

        [WebMethod]
        public static List<Modelos.Cliente.CDR.FechaPedidoComisionCDR> ListaFechasEvaluacionPedidoCDR()
        {
            // null signals refusal.
            if (!Autorizado()) return null;
            var lista = CdrLN.getInstance().ListaFechasEvaluacionPedidoCDR();            
            return lista;
        }

        //// Actualizar FechaEvaluacionPedido /////

        [WebMethod]
        public static bool ActualizarFechasEvaluacionPedidoCDR(int idPedidoS, string fechaInicioS, string fechaFinS)
        {
            if (!Autorizado()) return false;
            try
            {
                // The dates are passed on as the strings received; no parsing happens here.
                var fechaEvaluacion = new FechaPedidoComisionCDR { 

                    ID_Pedido = idPedidoS,
                    FechaInicio = fechaInicioS,
                    FechaFin = fechaFinS
                   
                };
                // Returns the business layer's result; exceptions reach the caller.
                var actualizar = CdrLN.getInstance().ActualizarFechasEvaluacionPedidoCDR(fechaEvaluacion);
                return actualizar;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
