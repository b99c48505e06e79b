/*
 * Adds four double point figures to Cliente, the document, id and type fields of Compresion, and
 * RecalculoPuntos. RecalculoPuntos holds a partner's document, factor, sponsor, package and
 * points.
 */
namespace Modelos
{
    public partial class Cliente
    {
        public double PP { get; set; }
        public double VP { get; set; }
        public double VPR { get; set; }
        public double VG { get; set; }

        public partial class Compresion
        {
            public string Documento { get; set; }
            public string IdCliente { get; set; }
            public string TipoCliente { get; set; }
        }

        public class RecalculoPuntos
        {
            public string Documento { get; set; }
            public string Factor { get; set; }
            public string Patrocinador { get; set; }
            public string Paquete { get; set; }
            public int IDP_PP { get; set; }
            /// <summary>
            /// Real and promotional points are kept apart as separate doubles.
            /// </summary>
            public double PuntosReales { get; set; }
            public double PuntosPromo { get; set; }
        }
    }
}
