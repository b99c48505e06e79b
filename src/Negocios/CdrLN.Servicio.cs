using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class CdrLN
    {
        // The CDR (Yachai Wasi, clients of type "07") of a district, and one CDR by its id.
        public List<Cliente> ListaYW_by_Distrito(string distrito)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE tipoCliente = '07' AND ditrito = @distrito ORDER BY apodo", new { distrito }).ToList();
            }
        }

        public List<Cliente> Lista_Datos_YW_by_id(string id)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE tipoCliente = '07' AND idCliente = @id", new { id }).ToList();
            }
        }

        // The receipt series of the CDR that runs a store (its IdPeruShop).
        public string ObtenerSerieCDR(string idPeruShop)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<string>("SELECT s.Serie FROM SerieCDR s JOIN Cliente c ON c.numeroDoc = s.DNICDR WHERE c.IdPeruShop = @idPeruShop", new { idPeruShop }) ?? "";
            }
        }
    }
}
