using System;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // The points period of a purchase's date (0 when none holds it).
        public int ObtenerIdperiodoRango_Fecha(DateTime fecha)
        {
            return ListarIdPeriodoPuntosFecha(fecha).Select(p => p.idPeriodo).FirstOrDefault();
        }
    }
}
