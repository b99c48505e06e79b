using System.Collections.Generic;

namespace Modelos
{
    public partial class Cliente
    {
        public partial class CDR
        {
            /// <summary>A sales point of a store in the order web service: receipt type, series, its id.</summary>
            public class DatoSeriePS
            {
                public string TipoDoc { get; set; }
                public string SerieDoc { get; set; }
                public string IdPuntoVenta { get; set; }
            }

            /// <summary>The order web service's answer to "puntosvemta": one [type, series, id] array per sales point.</summary>
            public class ListaCDRPuntoVenta
            {
                public List<object> puntos { get; set; }
            }
        }
    }
}
