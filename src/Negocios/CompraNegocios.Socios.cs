/*
 * Lists a client's purchase tickets, filling only Ticket on each Compra, and deletes a purchase by
 * its ticket, answering false when no row matched.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class CompraNegocios
    {
        public List<Compra> ListaTicketXCliente(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Compra>("SELECT Ticket FROM Compra WHERE IdCliente = @idCliente", new { idCliente }).ToList();
            }
        }

        public bool EliminarCompraCliente(string ticket)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only the Compra row is deleted by this statement. DetalleCompra rows for the
                // ticket are not touched here.
                return cn.Execute("DELETE FROM Compra WHERE Ticket = @ticket", new { ticket }) > 0;
            }
        }
    }
}
