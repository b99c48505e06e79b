using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // Periodos de comisión cuyo fin (d/M/yyyy) es hoy o después: el actual y los siguientes.
        public List<Periodo> ListarPeriodoComisionMayorIgualActual()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime hoy = DateTime.Now.AddHours(-2).Date;
                return cn.Query<Periodo>("SELECT idPeriodoComision, nombre, fechaInicio, fechaFin FROM PeriodoComision ORDER BY idPeriodoComision")
                    .Where(p => DateTime.ParseExact(p.fechaFin, "d/M/yyyy", CultureInfo.InvariantCulture) >= hoy).ToList();
            }
        }
    }
}
