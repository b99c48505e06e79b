/*
 * Assigns and edits a series value for each CDR entry. Page_Load limits the page to TipoCliente
 * "10" and three listed document numbers, and every static page method repeats that gate through
 * Autorizado before calling the business layer. Reads go through CdrLN.ListaSerieCDR, and writes
 * register or update one series with the series text trimmed first. InicioSerieCDR seeds a blank
 * series for every CDR that StockLN lists.
 */
using Modelos;
using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class GestionSerieCDR : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The checks run only on the first request, not on postbacks.
            // Response.Redirect(string) ends the response, so the first check that fails decides
            // the target page.
            if (!IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                    Response.Redirect("Login.aspx");

                if (Convert.ToString(Session["TipoCliente"]) != "10")
                    Response.Redirect("Index.aspx");

                if (Convert.ToString(Session["TipoCliente"]) == "07")
                    Response.Redirect("Principal.aspx");

                // A document number that matches none of the three values is sent to
                // Principal.aspx.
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
        public static List<SerieCDR> ListaSerieCDR()
        {
            if (!Autorizado()) return null;
            List<SerieCDR> ListaCompras = CdrLN.getInstance().ListaSerieCDR();

            // The identity query with ToList returns a new list holding the same items; a null
            // list from CdrLN throws here.
            var query = from item in ListaCompras
                        select item;

            return query.ToList();
        }

        [System.Web.Services.WebMethod]
        public static bool RegistrarSerieDR(string dniCDRSend, string serieSend)
        {
            if (!Autorizado()) return false;
            try
            {
                // The series is trimmed before storage, so " A01 " is stored as "A01"; a null
                // serieSend throws before the call. The method returns true whenever the call
                // completes without an exception.
                bool response = CdrLN.getInstance().RegistroSeriePuntoVenta(dniCDRSend, serieSend.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        [System.Web.Services.WebMethod]
        public static bool ActualizarSerieCDR(int idSerieSend, string serieSend)
        {
            if (!Autorizado()) return false;
            try
            {
                // Same trimming and result rule as registration, applied to the row picked by
                // idSerieSend.
                bool response = CdrLN.getInstance().ActualizarSeriePuntoVenta(idSerieSend, serieSend.Trim());
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        [System.Web.Services.WebMethod]
        public static bool InicioSerieCDR()
        {
            if (!Autorizado()) return false;
            bool response;

            try
            {
                List<StockCDR> ListaCDR = StockLN.getInstance().ListarCDR();

                foreach (var c in ListaCDR)
                {
                    // Each CDR gets an empty series under its trimmed DNICDR. An exception stops
                    // the loop at that entry and is rethrown to the caller.
                    bool responseInsert = CdrLN.getInstance().RegistroSeriePuntoVenta(c.DNICDR.Trim(), "");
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
    }
}
