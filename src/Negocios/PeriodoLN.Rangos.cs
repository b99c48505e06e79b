/*
 * Works on commission and points periods whose dates are stored as d/M/yyyy text. Each query loads
 * its rows, and C# parses them with Fecha to filter and sort by date. Listings compare against
 * today shifted back two hours, so until 02:00 the day before still counts as today.
 * ActualizarMaximoRango writes each partner's highest rank for the active points period.
 */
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
        // A date as the periods and partners keep it (d/M/yyyy).
        internal static DateTime Fecha(string fecha)
        {
            // Parses the text with the invariant culture, so day and month may have one or two
            // digits. Any other layout throws FormatException.
            return DateTime.ParseExact(fecha, "d/M/yyyy", CultureInfo.InvariantCulture);
        }

        public List<Periodo> ListarPeriodosCalculoComision()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The rows come back in id order. The callers in this class filter them by the
                // dates parsed in C#, because text dates do not sort in date order.
                return cn.Query<Periodo>("SELECT idPeriodoComision, nombre, fechaInicio, fechaFin FROM PeriodoComision ORDER BY idPeriodoComision").ToList();
            }
        }

        // The last three commission periods begun by today (Now-2h), the latest first.
        public List<Periodo> ListarPeriodoComisionTop3()
        {
            DateTime hoy = DateTime.Now.AddHours(-2).Date;
            // Keeps periods that have begun, sorts them by start with the latest first, and keeps
            // three. Fewer come back when fewer than three have begun.
            return ListarPeriodosCalculoComision().Where(p => Fecha(p.fechaInicio) <= hoy).OrderByDescending(p => Fecha(p.fechaInicio)).Take(3).ToList();
        }

        // The last four points periods closed before today, the oldest first.
        public List<Periodo> ListarUltimos4Periodos()
        {
            DateTime hoy = DateTime.Now.AddHours(-2).Date;
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Keeps periods that ended strictly before today and takes the four latest by end
                // date. Reverse then puts the oldest first.
                return cn.Query<Periodo>("SELECT idPeriodo, nombre, fechaInicio, fechaFin FROM Periodo ").ToList()
                    .Where(p => Fecha(p.fechaFin) < hoy).OrderByDescending(p => Fecha(p.fechaFin)).Take(4).Reverse().ToList();
            }
        }

        // Each partner's highest rank up to the active points period.
        public void ActualizarMaximoRangoGeneral()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The second statement reads the IdMaximoRango that the first one writes, so their
                // order matters. A missing rank counts as 0. Any id with no DatosRango row is
                // shown as 'NO ACTIVO'.
                cn.Execute("UPDATE PeriodoCliente SET IdMaximoRango = (SELECT MAX(IFNULL(h.IdRango, 0)) FROM PeriodoCliente h " +
                    "WHERE h.idCliente = PeriodoCliente.idCliente AND h.idPeriodo <= PeriodoCliente.idPeriodo) WHERE idPeriodo = @IDP; " +
                    "UPDATE PeriodoCliente SET MaximoRango = IFNULL((SELECT Nombre FROM DatosRango WHERE IdRango = PeriodoCliente.IdMaximoRango), 'NO ACTIVO') WHERE idPeriodo = @IDP",
                    new { IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo() });
            }
        }
    }
}
