/*
 * Reads and changes the day count of a LimiteDias row through a single FechasLimiteLN, created on
 * first request, with a fresh connection for each call.
 */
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

        public List<LimiteDias> ListaLimite(int idLimite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // An unknown IdLimite gives an empty list.
                return cn.Query<LimiteDias>("SELECT * FROM LimiteDias WHERE IdLimite = @idLimite", new { idLimite }).ToList();
            }
        }

        public void ActualizarLimiteAutomático(LimiteDias limite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The values come from the object's numeroDias and idLimite. An unknown id changes
                // nothing, and the caller is not told.
                cn.Execute("UPDATE LimiteDias SET numeroDias = @numeroDias WHERE IdLimite = @idLimite", limite);
            }
        }
    }
}
