using Dapper;
using Modelos;
using System.Linq;

namespace Negocios
{
    // Checkout: the partner's own address for the delivery price, and the partner an affiliation purchase failed to complete.
    public partial class ClienteLN
    {
        public Cliente.Data_For_Delivery_Calculation DataForDelivery(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente.Data_For_Delivery_Calculation>("SELECT departamento, provincia, ditrito AS distrito, direccion FROM Cliente WHERE idCliente = @idCliente",
                    new { idCliente }).FirstOrDefault() ?? new Cliente.Data_For_Delivery_Calculation();
            }
        }

        public bool Eliminarcliente_DPE(string idCliente)
        {
            return EliminarCliente(idCliente, 0);
        }
    }
}
