/*
 * Store lookups for the shop pages, each a single read of Establecimiento.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        public List<Cliente> ListaEstable()
        {
            // Returns the same list as ListaEstablecimiento.
            return ListaEstablecimiento();
        }

        // The stores that deliver to the partner's address.
        public List<string> GetYWDelivery()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns the ids of stores flagged with Delivery = 1, with no filter by address.
                return cn.Query<string>("SELECT IdPeruShop FROM Establecimiento WHERE Delivery = 1").ToList();
            }
        }
    }
}
