/*
 * Both methods ask PuntosNegocios which period is open.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // The open commission period.
        public int ListarCodigoPeriodoActivaComision()
        {
            // Despite its name, this returns the id of the active commission period, not a list.
            return PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
        }

        // The points periods up to the open one, the latest first.
        public List<Periodo> ListarPeriodosTotalesByCliente()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists the active points period and every earlier one, the latest first. Periods
                // with higher ids are left out.
                return cn.Query<Periodo>("SELECT idPeriodo, nombre, fechaInicio, fechaFin FROM Periodo WHERE idPeriodo <= @activo ORDER BY idPeriodo DESC",
                    new { activo = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo() }).ToList();
            }
        }
    }
}
