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
            return ListaEstablecimiento();
        }

        // The partner's data with PP, the points it paid for in the current period.
        public List<Cliente> ListarDatosIndex(string numeroDoc)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                List<Cliente> datos = cn.Query<Cliente>("SELECT * FROM Cliente WHERE numeroDoc = @numeroDoc", new { numeroDoc }).ToList();
                datos.ForEach(c => c.PP = CompraNegocios.PuntosPeriodo(c.idCliente));
                return datos;
            }
        }

        // The stores that deliver to the partner's address.
        public List<string> GetYWDelivery()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<string>("SELECT IdPeruShop FROM Establecimiento WHERE Delivery = 1").ToList();
            }
        }
    }
}
