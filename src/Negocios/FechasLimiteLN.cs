using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class FechasLimiteLN
    {
        private static FechasLimiteLN objFechas;

        private FechasLimiteLN() { }
        public static FechasLimiteLN getInstance()
        {
            if (objFechas == null)
            {
                objFechas = new FechasLimiteLN();
            }
            return objFechas;
        }

        public List<LimiteDias> ListaLimite(int id)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<LimiteDias>("SELECT numeroDias FROM LimiteDias WHERE Id = @id", new { id }).ToList();
            }
        }
    }
}
