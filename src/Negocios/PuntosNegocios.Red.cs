/*
 * Runs the reporting queries over a partner's periods, bonuses, network and activity through Uno
 * and Lista, which open a connection per call and return a scalar or a list; SocioLN calls them
 * too. The network lists prepend the recursive Red expression built by ElementosTreeGridLN and
 * bind @doc and @idp, so each query built on it passes those two names. Several lists read the
 * open points period from MostrarIdPeriodoPuntosActivo at call time. The activity grid turns rows
 * of document, period and PP into one list per partner: its name, then one PP sum per period,
 * oldest first.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PuntosNegocios
    {
        internal static T Uno<T>(string sql, object parametros = null)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // When the query yields no row, Dapper gives default(T), so counts and IFNULL
                // aggregates read as 0.
                return cn.ExecuteScalar<T>(sql, parametros);
            }
        }

        internal static List<T> Lista<T>(string sql, object parametros = null)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<T>(sql, parametros).ToList();
            }
        }

        // Closed points periods: the last one kept in PeriodoClienteHistorico (0 when none), read from there.
        public int ObtenerIDP_Menor_Puntos()
        {
            return Uno<int>("SELECT IFNULL(MAX(idPeriodo), 0) FROM PeriodoClienteHistorico");
        }

        // The first commission period of a country read from the current tables: the one after its last closed period.
        private static int CorteComisiones(string pais)
        {
            // Example: if the highest historic commission period of the country is 12, the first
            // one read from the current tables is 13; with no history it is 1.
            return Uno<int>("SELECT IFNULL(MAX(idPeriodoComision), 0) + 1 FROM PeriodoComisionClienteHistorico WHERE Pais = @pais", new { pais });
        }

        public int ObtenerIDP_Menor_Comisiones()
        {
            return CorteComisiones("01");
        }

        public int ObtenerIDP_Menor_Comisiones_BOLIVIA()
        {
            return CorteComisiones("02");
        }

        public int ObtenerIDP_Menor_Comisiones_EEUU()
        {
            return CorteComisiones("08");
        }

        // The new plan: the partner's bonuses in a commission period (null when it has no row there) and their detail by level.
        public PuntosComisiones.ComisionNuevoPlan GetComisionNuevoPlan(string idCliente, int idPeriodo)
        {
            // A partner with no PeriodoComisionCliente row for the period gets null, even when
            // ComisionBono holds rows for it.
            if (Uno<int>("SELECT COUNT(*) FROM PeriodoComisionCliente WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodo", new { idCliente, idPeriodo }) == 0)
            {
                return null;
            }
            // Amounts are summed per bonus name in SQL, so ToDictionary sees each name once.
            var bonos = Lista<(string Bono, double Monto)>("SELECT Bono, SUM(Monto) FROM ComisionBono WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodo GROUP BY Bono",
                new { idCliente, idPeriodo }).ToDictionary(b => b.Bono, b => b.Monto);
            // A bonus with no rows in the period reads as 0.
            double bono(string nombre) => bonos.TryGetValue(nombre, out double monto) ? monto : 0;
            // Total adds every bonus found, including names outside the four named fields.
            return new PuntosComisiones.ComisionNuevoPlan
            {
                IdPeriodo = idPeriodo, idCliente = idCliente, BonoAfilia = bono("AFILIACION"), BonoLiderazgo = bono("LIDERAZGO"),
                BonoGeneracion = bono("GENERACION"), BonoSuperGeneracion = bono("SUPERGENERACION"), Total = bonos.Values.Sum()
            };
        }

        private static List<PuntosComisiones.DetalleBono> DetalleBono(string idCliente, int idPeriodo, string bono)
        {
            // Percentages and amounts are summed per level, so several rows at one level come back
            // as a single line, ordered by Nivel.
            return Lista<PuntosComisiones.DetalleBono>("SELECT Nivel, SUM(Porcentaje) AS Porcentaje, SUM(Monto) AS Monto FROM ComisionBono " +
                "WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodo AND Bono = @bono GROUP BY Nivel ORDER BY Nivel", new { idCliente, idPeriodo, bono });
        }

        public List<PuntosComisiones.DetalleBono> GetComisionBonoAfilia(string idCliente, int idPeriodo)
        {
            return DetalleBono(idCliente, idPeriodo, "AFILIACION");
        }

        public List<PuntosComisiones.DetalleBono> GetComisionBonoLiderazgo(string idCliente, int idPeriodo)
        {
            return DetalleBono(idCliente, idPeriodo, "LIDERAZGO");
        }

        public List<PuntosComisiones.DetalleBono> GetComisionBonoGeneracion(string idCliente, int idPeriodo)
        {
            return DetalleBono(idCliente, idPeriodo, "GENERACION");
        }

        public List<PuntosComisiones.DetalleBono> GetComisionBonoSuperGeneracion(string idCliente, int idPeriodo)
        {
            return DetalleBono(idCliente, idPeriodo, "SUPERGENERACION");
        }

        /// <summary>
        /// Maps Cliente and PeriodoCliente fields to PuntosComisiones names. Every query using it
        /// must alias Cliente as c and PeriodoCliente as pc.
        /// </summary>
        private const string ColumnasPuntos = "c.idCliente, c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, " +
            "pc.idPeriodo AS IdPeriodo, pc.rango AS Rango, pc.idRango AS IdRango, pc.PP AS PuntosPersonales, pc.VP AS VolumenPersonal, pc.VR AS VolumenRed, pc.VG AS VolumenGeneral, pc.VQ";

        // A partner's network in a points period with its points, filtered and ordered as each list asks.
        private static List<PuntosComisiones> RedPuntos(string documento, int idPeriodo, string condicion)
        {
            // The condition is pasted after WHERE and may carry ORDER BY and LIMIT. The document
            // is trimmed before it is bound to @doc.
            return Lista<PuntosComisiones>(ElementosTreeGridLN.Red("PeriodoCliente", "idPeriodo") +
                "SELECT " + ColumnasPuntos + ", Red.Nivel FROM Red JOIN PeriodoCliente pc ON pc.numeroDoc = Red.numeroDoc AND pc.idPeriodo = @idp " +
                "JOIN Cliente c ON c.numeroDoc = Red.numeroDoc WHERE " + condicion, new { doc = documento.Trim(), idp = idPeriodo });
        }

        public List<PuntosComisiones> ListaTop10VQ(string documento, int idPeriodo)
        {
            // Nivel > 0 leaves the partner itself out. Ties in VQ fall back to name order.
            return RedPuntos(documento, idPeriodo, "Red.Nivel > 0 ORDER BY pc.VQ DESC, Nombre LIMIT 10");
        }

        // Prize winners: those of the network, the partner included, above EMPRENDEDOR in the period.
        public List<PuntosComisiones> ListaGanadoresPremio(string documento, int idPeriodo)
        {
            return RedPuntos(documento, idPeriodo, "pc.idRango > 1 ORDER BY pc.idRango DESC, pc.VQ DESC");
        }

        // Partners to compress: those of the network with no points in the period.
        public List<PuntosComisiones> ListaSociosComprimir(string documento, int idPeriodo)
        {
            // The join is inner, so a partner of the network with no PeriodoCliente row in that
            // period is not listed, even though it has no points.
            return RedPuntos(documento, idPeriodo, "Red.Nivel > 0 AND pc.PP = 0 ORDER BY Red.Nivel, Nombre");
        }

        /// <summary>
        /// Used as Comision by the top-ten list and by the upline and sponsor lines.
        /// </summary>
        private const string TotalComision = "(pc.COMUNI + pc.COMAFI + pc.COMBRONCE + pc.COMMERCADEO + pc.COMESCOLARIDAD)";

        public List<PuntosComisiones> ListaTop10Comisiones(string documento, int idPeriodoComision)
        {
            // The network is built only over the PeriodoComisionCliente rows of country '01', and
            // the joined row is filtered the same way.
            return Lista<PuntosComisiones>(ElementosTreeGridLN.Red("(SELECT * FROM PeriodoComisionCliente WHERE Pais = '01')", "idPeriodoComision") +
                "SELECT c.idCliente, c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, Red.Nivel, pc.idPeriodoComision AS IdPeriodo, " +
                TotalComision + " AS Comision FROM Red JOIN PeriodoComisionCliente pc ON pc.numeroDoc = Red.numeroDoc AND pc.idPeriodoComision = @idp AND pc.Pais = '01' " +
                "JOIN Cliente c ON c.numeroDoc = Red.numeroDoc WHERE Red.Nivel > 0 ORDER BY Comision DESC, Nombre LIMIT 10", new { doc = documento.Trim(), idp = idPeriodoComision });
        }

        // The qualification table: the partner's points and rank in each points period up to the open one.
        public List<PuntosComisiones> ListaCalificacion(string documento)
        {
            // Periods after the open one are left out. If no period holds today, @activo is 0.
            return Lista<PuntosComisiones>("SELECT " + ColumnasPuntos + ", p.nombre AS Periodo FROM PeriodoCliente pc JOIN Periodo p ON p.idPeriodo = pc.idPeriodo " +
                "JOIN Cliente c ON c.numeroDoc = pc.numeroDoc WHERE pc.numeroDoc = @documento AND pc.idPeriodo <= @activo ORDER BY pc.idPeriodo DESC",
                new { documento, activo = MostrarIdPeriodoPuntosActivo() });
        }

        // The line above a partner in a commission period, nearest first, with each one's commission: its uplines or its sponsors.
        private static List<PuntosComisiones> LineaMultinivel(int idPeriodoComision, string idCliente, string enlace)
        {
            // Starts at Nivel 0 with the partner's own row and climbs one level per step through
            // the column named by enlace. The climb stops at an empty or NULL link, or after level
            // 30. UNION ALL does no duplicate check, so the level limit is what bounds the walk.
            // The final Nivel > 0 drops the partner itself.
            return Lista<PuntosComisiones>("WITH RECURSIVE Linea(numeroDoc, Nivel) AS (SELECT h.numeroDoc, 0 FROM PeriodoComisionCliente h " +
                "WHERE h.idCliente = @idCliente AND h.idPeriodoComision = @idp AND h.Pais = '01' UNION ALL SELECT " + enlace + ", Linea.Nivel + 1 FROM Linea " +
                "JOIN PeriodoComisionCliente h ON h.numeroDoc = Linea.numeroDoc AND h.idPeriodoComision = @idp AND h.Pais = '01' WHERE " + enlace + " <> '' AND Linea.Nivel < 30) " +
                "SELECT c.idCliente, c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, Linea.Nivel, pc.idPeriodoComision AS IdPeriodo, " +
                TotalComision + " AS Comision FROM Linea JOIN PeriodoComisionCliente pc ON pc.numeroDoc = Linea.numeroDoc AND pc.idPeriodoComision = @idp AND pc.Pais = '01' " +
                "JOIN Cliente c ON c.numeroDoc = Linea.numeroDoc WHERE Linea.Nivel > 0 ORDER BY Linea.Nivel", new { idCliente, idp = idPeriodoComision });
        }

        public List<PuntosComisiones> ListaLineaMultinivelUpline(int idPeriodoComision, string idCliente)
        {
            return LineaMultinivel(idPeriodoComision, idCliente, "h.factorComision");
        }

        public List<PuntosComisiones> ListaLineaMultinivelPatrocinio(int idPeriodoComision, string idCliente)
        {
            return LineaMultinivel(idPeriodoComision, idCliente, "h.patrocinador");
        }

        // MapaRed's VQ: the directs (sponsored) of a partner in the open points period, with their general volume.
        public List<PuntosComisiones> ListaDirectosVPR(string documento)
        {
            // Directs are matched by patrocinador against the sponsor's document, in the points
            // period open at call time.
            return Lista<PuntosComisiones>("SELECT " + ColumnasPuntos + " FROM PeriodoCliente pc JOIN Cliente c ON c.numeroDoc = pc.numeroDoc " +
                "WHERE pc.patrocinador = @documento AND pc.idPeriodo = @idp", new { documento, idp = MostrarIdPeriodoPuntosActivo() });
        }

        public bool ActualizarVQ(string documento, double VQ)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Same update as ActualizarVQPeriodo, but for the open points period, read at call
                // time.
                return cn.Execute("UPDATE PeriodoCliente SET VQ = @VQ WHERE numeroDoc = @documento AND idPeriodo = @idp",
                    new { documento, VQ, idp = MostrarIdPeriodoPuntosActivo() }) > 0;
            }
        }

        // ListadoActividad: the last six points periods up to the open one, and the PP of each line in them.
        private List<Periodo> PeriodosActividad()
        {
            // The inner query takes the six newest periods up to the open one, and the outer query
            // puts them oldest first. Example: with period 20 open, the columns run 15 to 20.
            return Lista<Periodo>("SELECT * FROM (SELECT idPeriodo, nombre FROM Periodo WHERE idPeriodo <= @activo ORDER BY idPeriodo DESC LIMIT 6) ORDER BY idPeriodo",
                new { activo = MostrarIdPeriodoPuntosActivo() });
        }

        public List<string> getHeadersActivity()
        {
            return PeriodosActividad().Select(p => p.nombre).ToList();
        }

        // One row per partner: its name, then its PP in each of those periods.
        private List<object> Actividad(string condicion, string idCliente)
        {
            // Period ids are read again here in the same order as getHeadersActivity. Columns line
            // up with headers while the open period stays the same between the two calls.
            var periodos = PeriodosActividad().Select(p => p.idPeriodo).ToList();
            // LEFT JOIN keeps a partner with no points rows, giving it period 0 and PP 0. The
            // partner named by idCliente sorts first, because the <> comparison is 0 for it, and
            // the rest sort by name (column 2).
            var puntos = Lista<(string Documento, string Nombre, int idPeriodo, double PP)>("SELECT c.numeroDoc, " + ElementosTreeGridLN.NombreCliente + ", " +
                "IFNULL(pc.idPeriodo, 0), IFNULL(pc.PP, 0.0) FROM Cliente c LEFT JOIN PeriodoCliente pc ON pc.numeroDoc = c.numeroDoc WHERE " + condicion + " ORDER BY c.idCliente <> @idCliente, 2",
                new { idCliente });
            // GroupBy keeps the SQL order of first appearance. Each row is the name followed by
            // the PP summed per period id, 0 where there is no row. Example: with periods 15 to 20
            // and 60 PP only in 18, the row is name, 0, 0, 0, 60, 0, 0.
            return puntos.GroupBy(p => p.Documento).Select(linea => (object)new List<object> { linea.First().Nombre }
                .Concat(periodos.Select(id => (object)linea.Where(p => p.idPeriodo == id).Sum(p => p.PP))).ToList()).ToList();
        }

        private const string Directos = "c.patrocinador = (SELECT numeroDoc FROM Cliente WHERE idCliente = @idCliente)";

        // The partner's own line and its directs' lines.
        public List<object> getDataActivityByIdSocio(string idCliente)
        {
            return Actividad("c.idCliente = @idCliente OR " + Directos, idCliente);
        }

        // The lines of a partner of the network: its directs.
        public List<object> getDataActivityByIdSocioRed(string idCliente)
        {
            return Actividad(Directos, idCliente);
        }
    }
}
