/*
 * Feeds the sales-summary page through static page methods, and Page_Load does nothing. Each
 * method checks Autorizado, reads the session IdCliente and the active points period from
 * PuntosNegocios, then asks ClienteLN for that client's data in that period: top sales,
 * sponsorships, the Lista_TopEmperador list, inactive partners or extra summary data. The inactive
 * list is fetched in full on every call, then reduced to its distinct inactivity periods or
 * filtered to one of them.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace GarveLor
{
    public class ResumenVentas : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>The page methods read the session partner's own network: they ask that one is signed in.</summary>
        private static bool Autorizado()
        {
            return Acceso.Conectado();
        }

        [WebMethod]
        public static List<TopVentas> Lista_TopVentasActual()
        {
            if (!Autorizado()) return null;
            // A missing session id converts to an empty string and is passed on unchanged.
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            List<TopVentas> _TopVentas;
            _TopVentas = ClienteLN.getInstance().Lista_TopVentas(idCliente, idPeriodo);
           return _TopVentas;
        }

        [WebMethod]
        public static List<TopPatrocinio> Lista_TopPatrocinioActual()
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            List<TopPatrocinio> _TopPatrocinio;
            _TopPatrocinio = ClienteLN.getInstance().Lista_TopPatrocinio(idCliente, idPeriodo);
            return _TopPatrocinio;
        }

        [WebMethod]
        public static List<TopEmperador> Lista_TopEmperadorActual()
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
                List<TopEmperador> _TopEmperador;
                _TopEmperador = ClienteLN.getInstance().Lista_TopEmperador(idCliente, idPeriodo);

            return _TopEmperador;
        }

        [WebMethod]
        public static List<TopInactivos> Lista_TopInactivosActual()
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            List<TopInactivos> _TopInactivos;
            _TopInactivos = ClienteLN.getInstance().Lista_TopInactivos(idCliente, idPeriodo);
            return _TopInactivos;
        }

        [WebMethod]
        public static Object Lista_Filtro_Periodos_Inactividad()
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            List<TopInactivos> _TopInactivos;
            _TopInactivos = ClienteLN.getInstance().Lista_TopInactivos(idCliente, idPeriodo);

           // Converts each Periodo_Inactivo to int and drops repeats, so rows 2, 3, 2 give 2 and
           // 3. A non-numeric value throws FormatException, and the list is returned typed as
           // object.
           var data = (from Periodos
                        in _TopInactivos
                        select Convert.ToInt32(Periodos.Periodo_Inactivo)).Distinct().ToList();
            return data;
        }

        [WebMethod]
        public static List<TopInactivos> Lista_TopInactivos_By_Periodo(int idp)
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            List<TopInactivos> _TopInactivos;
            _TopInactivos = ClienteLN.getInstance().Lista_TopInactivos(idCliente, idPeriodo);
            // Uses the same Convert.ToInt32 as the period filter, so a value taken from that
            // filter selects the matching rows; an unknown idp gives an empty list.
            _TopInactivos = _TopInactivos.Where(x => Convert.ToInt32(x.Periodo_Inactivo) == idp).ToList();
            return _TopInactivos;
        }


        [WebMethod]
        public static DataExtraResumen Lista_Datos_Extras()
        {
            if (!Autorizado()) return null;
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int idPeriodo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
            DataExtraResumen _DataExtra;
            // Returns one object instead of a list, passed on exactly as the business layer
            // returns it.
            _DataExtra = ClienteLN.getInstance().Datos_Extra_Resumen(idCliente,idPeriodo);
            return _DataExtra;
        }
    }
}
