/*
 * Manages one-time bonuses stored in PeriodoComisionCliente, one column per bonus, on rows with
 * Pais '01'. For each bonus, an Obtener... method counts the periods in which it was already paid,
 * and an Actualizar... method writes the amount into the active commission period through
 * ActualizarBono. Requirement checks read PeriodoCliente. The reset methods zero bonus columns for
 * the whole active period. CalcularPuntajePromocion copies Puntos into PuntosPromocion for
 * products outside a promotion.
 */
using Dapper;
using System;
using System.Linq;

namespace Negocios
{
    // The one-time bonuses, kept on the partner's row ('01') of the active commission period.
    public partial class PuntosNegocios
    {
        // Commission periods in which the partner already received the bonus.
        private static int BonosRecibidos(string campo, string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Counts across every commission period, not only the active one, so any earlier
                // payment above 0 counts. The column name is a fixed literal chosen by each
                // caller.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PeriodoComisionCliente WHERE numeroDoc = @documento AND Pais = '01' AND " + campo + " > 0",
                    new { documento });
            }
        }

        private bool ActualizarBono(string campo, string documento, double monto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only the row of the active commission period is written, overwriting any earlier
                // amount. Returns false when the partner has no row for that period.
                return cn.Execute("UPDATE PeriodoComisionCliente SET " + campo + " = @monto WHERE numeroDoc = @documento AND Pais = '01' AND idPeriodoComision = @IDP",
                    new { documento, monto, IDP = MostrarIdPeriodoComisionActivo() }) > 0;
            }
        }

        private bool ResetearBono(string campos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Covers every partner and every country in the active period. Always returns
                // true, even when no row was changed.
                cn.Execute("UPDATE PeriodoComisionCliente SET " + campos + " WHERE idPeriodoComision = @IDP", new { IDP = MostrarIdPeriodoComisionActivo() });
                return true;
            }
        }

        public int ObtenerEvaluacionMercadeo(string documento)
        {
            return BonosRecibidos("COMMERCADEO", documento);
        }

        public bool ActualizarComisionMercadeo(string documento, int monto)
        {
            return ActualizarBono("COMMERCADEO", documento, monto);
        }

        // The general volume of the partner's points periods that lie between the two dates (d/M/yyyy).
        public double ObtenerPuntosXFechas(string documento, string fechaInicio, string fechaFin)
        {
            // Each period's dates are strings, so they are parsed on this side and compared as
            // DateTime values, and the period filter runs in memory after the query.
            DateTime inicio = PeriodoLN.Fecha(fechaInicio);
            DateTime fin = PeriodoLN.Fecha(fechaFin);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Dapper maps the three columns to the tuple by position. A period counts only if
                // it lies entirely within the range, with both ends inclusive. With no matching
                // period, the sum is 0.
                return cn.Query<(string inicio, string fin, double VG)>("SELECT d.fechaInicio, d.fechaFin, p.VG FROM PeriodoCliente p " +
                    "JOIN Periodo d ON d.idPeriodo = p.idPeriodo WHERE p.numeroDoc = @documento", new { documento })
                    .Where(p => PeriodoLN.Fecha(p.inicio) >= inicio
                             && PeriodoLN.Fecha(p.fin) <= fin)
                    .Sum(p => p.VG);
            }
        }

        public bool ResetearComEscolaridadAutomatico()
        {
            return ResetearBono("COMESCOLARIDAD = 0");
        }

        public int ObtenerEvaluacionEscolaridadAutomatico(string documento)
        {
            return BonosRecibidos("COMESCOLARIDAD", documento);
        }

        // Qualified directs (40 PP) in the active points period.
        public int ObtenerRequerimientoEscolaridadAutomatico(string documento)
        {
            // The count comes from ListaGenerarPPDirectosPeriodo for the id returned by
            // MostrarIdPeriodoPuntosActivo.
            return ListaGenerarPPDirectosPeriodo(documento, MostrarIdPeriodoPuntosActivo());
        }

        public bool ActualizarEscolaridadAutomatico(string documento, int monto)
        {
            return ActualizarBono("COMESCOLARIDAD", documento, monto);
        }

        public int ObtenerEvaluacionBronce(string documento)
        {
            return BonosRecibidos("COMBRONCE", documento);
        }

        // Points periods in which the partner held BRONCE (rank 2) or higher.
        public int ObtenerRequerimientoBronce(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // PeriodoCliente is not filtered by country, so the periods of every country
                // count.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PeriodoCliente WHERE numeroDoc = @documento AND IdRango >= 2", new { documento });
            }
        }

        public bool ActualizarComisionBronce(string documento, int monto)
        {
            return ActualizarBono("COMBRONCE", documento, monto);
        }

        public int ObtenerEvaluacionTiburon(string documento, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Reads the period passed in, not the active one. IFNULL(MAX(...)) gives 0 when
                // the partner has no row there.
                return cn.ExecuteScalar<int>("SELECT IFNULL(MAX(EvalTiburon), 0) FROM PeriodoComisionCliente WHERE numeroDoc = @documento AND idPeriodoComision = @IDP AND Pais = '01'",
                    new { documento, IDP });
            }
        }

        public bool ResetearComAfiAutomatico()
        {
            // Zeroes COMAFI together with AFI1 to AFI5 in one statement.
            return ResetearBono("COMAFI = 0, AFI1 = 0, AFI2 = 0, AFI3 = 0, AFI4 = 0, AFI5 = 0");
        }

        // A product out of promotion earns its own points as commission (promotion) points; one in promotion keeps
        // what Factor_X_PuntosPromocion or Divisor_PuntosPromocion set.
        public void CalcularPuntajePromocion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A null Promocion is treated as 0. Rows with Promocion = 1 are not touched, and
                // neither are rows with any other value.
                cn.Execute("UPDATE Producto SET PuntosPromocion = Puntos WHERE IFNULL(Promocion, 0) = 0");
            }
        }
    }
}
