using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // The points periods whose dates (d/M/yyyy, the whole last day) hold the date.
        public List<Periodo> ListarIdPeriodoPuntosFecha(DateTime fecha)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Periodo>("SELECT idPeriodo, nombre, fechaInicio, fechaFin FROM Periodo ORDER BY idPeriodo").ToList()
                    .Where(p => Fecha(p.fechaInicio) <= fecha && fecha < Fecha(p.fechaFin).AddDays(1)).ToList();
            }
        }

        // The commission period that holds the first day of the period with that id (0 when none does).
        public int ObtenerIdperiodoRango_Comi(int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                string inicio = cn.ExecuteScalar<string>("SELECT fechaInicio FROM PeriodoComision WHERE idPeriodoComision = @idPeriodo", new { idPeriodo });
                if (inicio == null) return 0;
                return cn.Query<Periodo>("SELECT idPeriodoComision, fechaInicio, fechaFin FROM PeriodoComision ORDER BY idPeriodoComision").ToList()
                    .Where(p => Fecha(p.fechaInicio) <= Fecha(inicio) && Fecha(inicio) <= Fecha(p.fechaFin)).Select(p => p.idPeriodoComision).FirstOrDefault();
            }
        }
    }
}
