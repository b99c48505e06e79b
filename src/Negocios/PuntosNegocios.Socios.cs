/*
 * Finds the open points or commission period from a query returning id, start and end in that
 * order, because the columns map into the tuple by position.
 */
using Dapper;
using System;
using System.Linq;

namespace Negocios
{
    public partial class PuntosNegocios
    {
        // The period whose dates (d/M/yyyy) hold today (Now-2h); 0 when none does.
        private static int PeriodoActivo(string sql)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime hoy = DateTime.Now.AddHours(-2).Date;
                // Keeps the first row in id order whose parsed start and end both include today,
                // inclusive; it gives 0 when none does.
                return cn.Query<(int id, string inicio, string fin)>(sql)
                    .Where(p => PeriodoLN.Fecha(p.inicio) <= hoy && PeriodoLN.Fecha(p.fin) >= hoy)
                    .Select(p => p.id).FirstOrDefault();
            }
        }

        public int MostrarIdPeriodoPuntosActivo()
        {
            return PeriodoActivo("SELECT idPeriodo, fechaInicio, fechaFin FROM Periodo ORDER BY idPeriodo");
        }

        public int MostrarIdPeriodoComisionActivo()
        {
            return PeriodoActivo("SELECT idPeriodoComision, fechaInicio, fechaFin FROM PeriodoComision ORDER BY idPeriodoComision");
        }
    }
}
