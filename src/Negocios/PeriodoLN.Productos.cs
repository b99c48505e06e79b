using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // Periodos de comisión cuyo fin (d/M/yyyy) es hoy o después: el actual y los siguientes.
        public List<Periodo> ListarPeriodoComisionMayorIgualActual()
        {
            DateTime hoy = DateTime.Now.AddHours(-2).Date;
            return ListarPeriodosCalculoComision().Where(p => Fecha(p.fechaFin) >= hoy).ToList();
        }
    }
}
