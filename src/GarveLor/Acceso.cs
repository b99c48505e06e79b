using System;
using System.Linq;
using System.Web;
using Negocios;

namespace GarveLor
{
    /// <summary>
    /// What a page's Page_Load asks of the user, for the page's page methods: Page_Load never runs for them.
    /// </summary>
    public static class Acceso
    {
        /// <summary>Signed in: the sign-in cookie and the session's client.</summary>
        public static bool Conectado()
        {
            var contexto = HttpContext.Current;
            return contexto.Request.IsAuthenticated && contexto.Session != null && contexto.Session["IdCliente"] != null;
        }

        /// <summary>Signed in with customer type tipoCliente and, when documentos are given, one of those document numbers.</summary>
        public static bool Admite(string tipoCliente, params string[] documentos)
        {
            var sesion = HttpContext.Current.Session;
            return Conectado() && Convert.ToString(sesion["TipoCliente"]) == tipoCliente
                && (documentos.Length == 0 || documentos.Contains(Convert.ToString(sesion["NumDocCliente"])));
        }

        /// <summary>Signed in with none of the customer types tipos.</summary>
        public static bool Excluye(params string[] tipos)
        {
            return Conectado() && !tipos.Contains(Convert.ToString(HttpContext.Current.Session["TipoCliente"]));
        }

        /// <summary>Signed in as a CDR (type 07) and idPedido one of its own orders.</summary>
        public static bool PedidoPropio(int idPedido)
        {
            return Admite("07") && StockLN.getInstance().ListarSolicitudesGeneradas(Convert.ToString(HttpContext.Current.Session["NumDocCliente"]).Trim())
                .Exists(s => s.IdSolicitud == idPedido);
        }

        /// <summary>A partner of the session partner's sponsorship network: the session partner is up its chain of sponsors.</summary>
        public static bool EnLaRed(string idCliente)
        {
            string documento = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]).Trim();
            Modelos.Cliente socio = ClienteLN.getInstance().ListarClientePorIdCliente(idCliente).FirstOrDefault();
            for (int nivel = 0; socio != null && nivel < 50; nivel++)
            {
                if (Convert.ToString(socio.numeroDoc).Trim() == documento) return true;
                socio = ClienteLN.getInstance().DNIEXISTE(Convert.ToString(socio.patrocinador)).FirstOrDefault();
            }
            return false;
        }
    }
}
