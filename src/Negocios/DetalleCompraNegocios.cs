/*
 * Keeps a single DetalleCompraNegocios, created on first request, and reads a purchase's lines in
 * IdDetalle order.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class DetalleCompraNegocios
    {
        private static DetalleCompraNegocios objDetalleCompra;

        private DetalleCompraNegocios() { }
        public static DetalleCompraNegocios getInstance()
        {
            if (objDetalleCompra == null)
            {
                objDetalleCompra = new DetalleCompraNegocios();
            }
            return objDetalleCompra;
        }

        // A purchase's lines, as they are sent to the order web service.
        public List<DetalleCompra> ListaDetalleCompraDelCliente(string ticket)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // LineaSend comes back empty rather than null for a line registered without a
                // product line, as happens when ProductoPais or Producto had no match.
                return cn.Query<DetalleCompra>("SELECT Ticket, IdProductoPeruShop, CantiPS, PrecioPS, IFNULL(LineaSend, '') AS LineaSend, CodigoProductoDC, Cantidad " +
                    "FROM DetalleCompra WHERE Ticket = @ticket ORDER BY IdDetalle", new { ticket }).ToList();
            }
        }
    }
}
