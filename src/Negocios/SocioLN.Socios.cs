/*
 * Reads the Cliente row of a partner still marked PreRegistro = 1; an unknown or fully registered
 * id gives an empty list.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class SocioLN
    {
        // The data of a pre-registered partner, for completing its registration.
        public List<Cliente> ListarActualizacionDatosPreregistro(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE idCliente = @idCliente AND PreRegistro = 1", new { idCliente }).ToList();
            }
        }
    }
}
