/*
 * Serves the network-map page. Page_Load sends unauthenticated users to Login.aspx and client
 * types 03, 05 and 10 to other pages, and its static web methods give the page script the
 * signed-in client's network tree (all periods or one), plus the client's document number.
 * GenerarVQ walks that client's network and, for each member, tries the rank table entries in list
 * order, storing the volume of the first rank the member qualifies for. The Session flag "ok2"
 * carries CalculoVQ's result back to that loop, so it must be false when each member starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using Negocios;
using Modelos;

namespace MelroNia
{
    public partial class MapaDeRed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Modifying por si salió compra de combo
            Session["mostrarCompraTerminada"] = 0;

            // The redirect checks run only on the first request, not on postbacks.
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                    return;
                }
                // Type 03 or 05 goes to Index.aspx, and the return stops the later type check from
                // running after a redirect.
                if (Convert.ToString(Session["TipoCliente"]) == "03" | Convert.ToString(Session["TipoCliente"]) == "05")
                {
                    Response.Redirect("Index.aspx");
                    return;
                }
                if (Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }

            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return GarveLor.Acceso.Excluye("03", "05", "10");
        }

        [WebMethod]
        public static List<ElementosTreeGrid> ListarEstructura()
        {
            // A refused caller gets null, not an error.
            if (!Autorizado()) return null;
            // The session document number keys every query here, and Convert.ToString turns a
            // missing session value into an empty string.
            string sDocCli = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            List<ElementosTreeGrid> ListaEstructura = null;
            try
            {
                ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeGrid(sDocCli.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ListaEstructura;
        }


        [WebMethod]
        public static List<ElementosTreeGrid> ListarEstructurabyPeriodo(int IDP)
        {
            if (!Autorizado()) return null;
            string sDocCli = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            List<ElementosTreeGrid> ListaEstructura = null;
            try
            {
                // IDP is the period chosen by the page script, passed through as given.
                ListaEstructura = ElementosTreeGridLN.getInstance().ListaTreeGridByPeriodo(sDocCli, IDP);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ListaEstructura;
        }

        [WebMethod]
        public static string CapturarDNI()
        {
            if (!Autorizado()) return "";
            string sDocCli = "";
            try
            {
                sDocCli = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // The number is trimmed, as ListarEstructura trims it before querying.
            return sDocCli.Trim();
        }

        [WebMethod]
        public static bool GenerarVQ()
        {
            if (!Autorizado()) return false;
            string sDocCli = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            // Each member's VPR, PP and VP are read once and reused for every rank tried.
            List<Cliente> ListaRedAfi = ClienteLN.getInstance().ListarClienteRedVQ(sDocCli);
            List<PuntosComisiones> Directos = new List<PuntosComisiones>();

            foreach (Cliente item in ListaRedAfi)
            {
                double VPRActual = item.VPR;
                double PPSolicitado = item.PP;
                double VPActual = item.VP;

                // Hasta Calcular rango
                double VQ = 0;
                Directos = PuntosNegocios.getInstance().ListaDirectosVPR(item.numeroDoc);
                List<DatosRango> ListaRangos = PuntosNegocios.getInstance().ListaCalculaRango();
                bool ok2 = Convert.ToBoolean(HttpContext.Current.Session["ok2"]);
                // The loop stops at the first rank for which CalculoVQ sets "ok2". A failing rank
                // returns 0 and overwrites VQ, so a member who fits no rank is saved with VQ 0.
                for (int j = 0; !ok2 && j < ListaRangos.Count(); ok2 = Convert.ToBoolean(HttpContext.Current.Session["ok2"]), j++)
                {
                    VQ = CalculoVQ(VPRActual, ListaRangos[j].PuntajeRango, ListaRangos[j].PP, ListaRangos[j].PML, PPSolicitado, Directos, VPActual);
                }

                // Guardar Calculo VQ
                bool r = PuntosNegocios.getInstance().ActualizarVQ(item.numeroDoc, VQ);
                // The flag is cleared so that the next member's rank loop starts.
                HttpContext.Current.Session["ok2"] = false;

            }
            return true;
        }


        [WebMethod]
        public static List<Periodo> ListaPeriodos()
        {
            // Every period returned is passed on unfiltered, and the query only copies the items
            // into a new list.
            List<Periodo> lista = PeriodoLN.getInstance().ListarPeriodosTotalesByCliente();
            var querty = from item in lista
                         select item;

            return querty.ToList();
        }

        /// <summary>
        /// Returns the qualifying volume, or 0 when the rank isn't reached, and sets Session "ok2"
        /// on success.
        /// </summary>
        private static double CalculoVQ(double VPR, int PR, int PP, int PML, double PPS, List<PuntosComisiones> Directos, double VP)
        {
            double SumaDirectos = 0;
            double VQ = 0;
            // Both tests must pass before directs are counted: VPR must be at least the rank
            // points PR, and PPS at least PP.
            if (VPR >= PR & PPS >= PP)
            {
                double VPTotalDirecto = 0;
                foreach (PuntosComisiones objdirecto in Directos)
                {
                    // Each direct adds at most PML. For example, with PML 500, directs of 800 and
                    // 300 add 500 + 300 = 800, and VP 200 brings the total to 1000, which meets a
                    // rank with PR 900, so VQ is 1000.
                    if (objdirecto.VolumenGeneral >= PML)
                    {
                        VPTotalDirecto = VPTotalDirecto + PML;
                    }
                    else
                    {
                        VPTotalDirecto = VPTotalDirecto + objdirecto.VolumenGeneral;
                    }
                }
                VPTotalDirecto = VPTotalDirecto + VP;

                if (VPTotalDirecto >= PR)
                {
                    HttpContext.Current.Session["ok2"] = true;
                    VQ = VPTotalDirecto;
                }
            }
            return VQ;
        }
    }
}
