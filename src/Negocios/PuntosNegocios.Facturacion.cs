/*
 * Finds the commission period whose end date is the latest one already past, reading every
 * PeriodoComision row and parsing its text fechaFin with PeriodoLN.Fecha.
 */
using Dapper;
using System;
using System.Linq;

namespace Negocios
{
    public partial class PuntosNegocios
    {
        /// <summary>The commission period that ended last before today (Now-2h); 0 when none has ended.</summary>
        public int ObtenerIdPeriodoComisionAnteriorActivo()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime hoy = DateTime.Now.AddHours(-2).Date;
                // A period ending today is not yet past because the comparison is strict, and
                // FirstOrDefault gives 0 when nothing qualifies.
                return cn.Query<(int id, string fin)>("SELECT idPeriodoComision, fechaFin FROM PeriodoComision ORDER BY idPeriodoComision")
                    .Select(p => (p.id, fin: PeriodoLN.Fecha(p.fin)))
                    .Where(p => p.fin < hoy).OrderByDescending(p => p.fin).Select(p => p.id).FirstOrDefault();
            }
        }
    }
}
