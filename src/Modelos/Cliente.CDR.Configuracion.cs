/*
 * Adds plain records nested in Cliente.CDR: an order's commission dates, an investment
 * subtraction, an hour limit per named YW entry and a series per CDR. Outside Cliente, it adds the
 * MontosValidacion amount record.
 */
namespace Modelos
{
    public partial class Cliente
    {
        public partial class CDR
        {
            public partial class FechaPedidoComisionCDR
            {
                public int ID_Pedido { get; set; }
                /// <summary>
                /// The start and end dates are strings, so comparing them needs parsing first.
                /// </summary>
                public string FechaInicio { get; set; }
                public string FechaFin { get; set; }
            }

            public partial class SustraccionInversion
            {
                public int ID_sustraccion { get; set; }
                public string DNI_CDR { get; set; }
                public double Sustraccion { get; set; }
                public string Observacion { get; set; }
            }

            public partial class Horas_Limite_YW
            {
                public int Id { get; set; }
                public string NombreYW { get; set; }
                /// <summary>
                /// Horas is a whole number of hours, held as an int.
                /// </summary>
                public int Horas { get; set; }
            }

            public partial class SerieCDR
            {
                public int IdSerie { get; set; }
                public string DNICDR { get; set; }
                public string ApodoCDR { get; set; }
                public string Serie { get; set; }
            }
        }
    }

    public partial class MontosValidacion
    {
        public int Id { get; set; }
        /// <summary>
        /// Monto is a double, like most amounts in these models.
        /// </summary>
        public double Monto { get; set; }
        public string Descripcion { get; set; }
    }
}
