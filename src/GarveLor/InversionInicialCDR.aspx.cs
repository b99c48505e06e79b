/*
 * Seeds, lists and edits an opening investment amount per CDR. Page_Load and Autorizado limit
 * access to TipoCliente "10" and three document numbers. InicioInversionInicialCDR writes a
 * zero-amount row for each CDR from StockLN, and the list method returns the rows CdrLN holds. An
 * update changes one row's amount, then writes an entry to the client modification log under the
 * caller's document number.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class InversionInicialCDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Checked only on the first request; a failing check redirects and ends the
                // response before the later checks.
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");


                if (Convert.ToString(Session["TipoCliente"]) != "10")
                    Response.Redirect("Index.aspx");

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                    Response.Redirect("Principal.aspx");

                if (Convert.ToString(Session["NumDocCliente"]) != "10000001"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000002"
                    && Convert.ToString(Session["NumDocCliente"]) != "10000003")
                    Response.Redirect("Principal.aspx");
            }
        }

        /// <summary>What Page_Load asks, for the page methods: Page_Load never runs for them.</summary>
        private static bool Autorizado()
        {
            return Acceso.Admite("10", "10000001", "10000002", "10000003");
        }

        [System.Web.Services.WebMethod]
        public static bool InicioInversionInicialCDR()
        {
            if (!Autorizado()) return false;
            bool response;

            try
            {
                List<StockCDR> ListaCDR = StockLN.getInstance().ListarCDR();

                foreach (var c in ListaCDR)
                {
                    // Each seeded row starts at amount 0, with Fecha two hours behind the server
                    // clock and the fixed IdInicial and TipoCompra values shown.
                    InversionCDR inversion = new InversionCDR
                    {
                        Fecha = DateTime.Now.AddHours(-2),
                        Monto = 0M,
                        DNICDR = c.DNICDR,
                        IdInicial = "01",
                        TipoCompra = 0
                    };

                    // An exception stops the loop at that CDR and is rethrown to the caller.
                    bool responseInsert = CdrLN.getInstance().RegistroInversionCDR(inversion);
                }
                response = true;
            }
            catch (Exception ex)
            {
                response = false;
                throw ex;
            }

            return response;
        }

        [System.Web.Services.WebMethod]
        public static List<InversionCDR> ListaInversionInicialCDR()
        {
            if (!Autorizado()) return null;
            List<InversionCDR> ListaInversionInicialCDR = CdrLN.getInstance().ListaInversionInicialCDR();

            return ListaInversionInicialCDR;
        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarInversionInicialCDR(decimal montoS, int idInversionS)
        {
            if (!Autorizado()) return false;
            bool response;
            try
            {
                // Only Monto and IdInversion are set, so those two values are all the update
                // receives.
                InversionCDR inversion = new InversionCDR
                {
                    Monto = montoS,
                    IdInversion = idInversionS
                };

                bool responseUpdate = CdrLN.getInstance().ActualizarInversionInicialCDR(inversion);

                //Registro de eventos por CDR
                string documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                bool result;

                // The log time is the server time shifted back 2 hours 32 minutes. For
                // idInversionS 7 and montoS 150.50 the detail reads "IdInversion: 7 Monto:
                // 150.50", with the decimal separator of the current culture. A missing document
                // becomes "", so Trim does not throw.
                result = ClienteLN.getInstance().RegistroModificaciones(documento.Trim(), DateTime.Now.AddHours(-2).AddMinutes(-32), "Actualizar Inversion", "IdInversion: " + idInversionS.ToString() + " Monto: " + montoS.ToString());
                // The method reports the update's result, not the log call's.
                response = responseUpdate;

            }
            catch (Exception ex)
            {
                response = false;
                throw ex;
            }
            return response;
        }
    }
}
