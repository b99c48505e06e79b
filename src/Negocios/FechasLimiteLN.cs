using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class FechasLimiteLN
    {
        private static FechasLimiteLN objFechasLimite;

        private FechasLimiteLN() { }
        public static FechasLimiteLN getInstance()
        {
            if (objFechasLimite == null)
            {
                objFechasLimite = new FechasLimiteLN();
            }
            return objFechasLimite;
        }

        // The hours a kind of purchase or order waits for its payment.
        public List<LimiteDias> ListaLimite(int idLimite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<LimiteDias>("SELECT idLimite, numeroDias FROM LimiteDias WHERE idLimite = @idLimite", new { idLimite }).ToList();
            }
        }

        public void ActualizarLimiteAutomático(LimiteDias limite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("UPDATE LimiteDias SET numeroDias = @numeroDias WHERE idLimite = @idLimite", limite);
            }
        }
    }
}
