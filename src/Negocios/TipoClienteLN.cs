/*
 * Gives one shared TipoClienteLN instance, created on the first call to getInstance, and reads the
 * whole TipoCliente table ordered by IdTipo, mapping its IdTipo and tipo columns onto TipoCliente
 * objects.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class TipoClienteLN
    {
        private static TipoClienteLN objTipoCliente;

        private TipoClienteLN() { }
        public static TipoClienteLN getInstance()
        {
            if (objTipoCliente == null)
            {
                objTipoCliente = new TipoClienteLN();
            }
            return objTipoCliente;
        }

        public List<TipoCliente> ListarTipo()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<TipoCliente>("SELECT IdTipo, tipo FROM TipoCliente ORDER BY IdTipo").ToList();
            }
        }
    }
}
