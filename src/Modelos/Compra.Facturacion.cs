/*
 * Holds two records keyed the same way, by IdPeriodo and IdCliente: one for partners with an
 * invoice and one for partners still without one. Both carry the document, names, customer type
 * and RUC.
 */
using System;

namespace Modelos
{
    public partial class Compra
    {
        /// <summary>A partner's invoice for a commission period and its redemption control (table ControlCanjes).</summary>
        public class Facturacion
        {
            public int Id_Datos { get; set; }
            public int IdPeriodo { get; set; }
            public string IdCliente { get; set; }
            public string TipoCliente { get; set; }
            public string RUC { get; set; }
            public string Archivo { get; set; }
            public string DniCliente { get; set; }
            public string Nombres { get; set; }
            public DateTime FechaRegistro { get; set; }
            /// <summary>
            /// EstadoSaldoDisponible and EstadoCanje are text states, not enums, so their allowed
            /// values come from the stored data.
            /// </summary>
            public string EstadoSaldoDisponible { get; set; }
            public bool SolicitudCanje { get; set; }
            /// <summary>
            /// MontoCanje is a decimal, while PendienteFacturacion.Comision is a double, so turning
            /// a commission into a redemption amount needs a conversion.
            /// </summary>
            public decimal MontoCanje { get; set; }
            public string EstadoCanje { get; set; }
            public string Tickets { get; set; }
            public string Observacion { get; set; }
            public string Correcion { get; set; }
            public bool Sellado { get; set; }
        }

        /// <summary>A partner with commissions in a period and no invoice for it.</summary>
        public class PendienteFacturacion
        {
            public int IdPeriodo { get; set; }
            public string IdCliente { get; set; }
            public string DniCliente { get; set; }
            public string Nombres { get; set; }
            public string TipoCliente { get; set; }
            public string RUC { get; set; }
            public double Comision { get; set; }
        }
    }
}
