/*
 * Reads and writes the partner data used by the network batches. A per-task flag in EstadoTarea is
 * read by ObtenerEstadoRecalculo and set by ActualizarEstadoRecalculo, and each recalculation can
 * be logged as an audit row. The remaining methods return partners filtered by points period,
 * purchases, registration date or bonus evaluation. Partner filters share TiposSocio, and date
 * cutoffs are applied in memory after each FechaRegistro is parsed with PeriodoLN.Fecha.
 * ListarClienteRecalculoPuntos clears the period's points as it lists the purchases to credit.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Partners as the rank, points, bonus and network batches read them.
    public partial class ClienteLN
    {
        // Client types that are partners of the network (not CDR nor administrators).
        private const string TiposSocio = "tipoCliente NOT IN ('07', '09', '10')";

        /// <summary>
        /// True only when the stored Estado is 1; a task with no row reads as 0 and so as false.
        /// </summary>
        public bool ObtenerEstadoRecalculo(int idTarea)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("SELECT IFNULL(MAX(Estado), 0) FROM EstadoTarea WHERE Tarea = @tarea", new { tarea = idTarea.ToString() }) == 1;
            }
        }

        /// <summary>
        /// INSERT OR REPLACE overwrites any row whose key conflicts with the new one, so with a
        /// unique Tarea each task keeps a single state.
        /// </summary>
        public void ActualizarEstadoRecalculo(int idTarea, bool estado)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("INSERT OR REPLACE INTO EstadoTarea (Tarea, Estado) VALUES (@tarea, @estado)", new { tarea = idTarea.ToString(), estado = estado ? 1 : 0 });
            }
        }

        public void RegistroRecalculoMultinivel(string usuario, string accion, string detalle)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The timestamp is the server clock moved back two hours, the same shift
                // ListarClienteSinCompras_FiltroPreregistro and ListaComprasExpiradasCDR apply.
                cn.Execute("INSERT INTO RecalculoMultinivel (Usuario, Fecha, Accion, Detalle) VALUES (@usuario, @fecha, @accion, @detalle)",
                    new { usuario, fecha = DateTime.Now.AddHours(-2), accion, detalle });
            }
        }

        // The partners of the points period, the deepest of the sponsor tree (the latest registered) first, so that a
        // line's ranks are set before its sponsor's qualified lines are counted.
        public List<Cliente> ListarClienteCalculoPuntosPeriodo(int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only the listed columns are filled on each Cliente.
                return cn.Query<Cliente>("SELECT idCliente, numeroDoc, patrocinador, PP, VP, VPR, VG FROM PeriodoCliente WHERE idPeriodo = @IDP ORDER BY rowid DESC",
                    new { IDP }).ToList();
            }
        }

        public List<Cliente> ListarClientePeriodo()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Uses whichever points period is reported active at the time of the call.
                return cn.Query<Cliente>("SELECT idCliente, numeroDoc, patrocinador FROM PeriodoCliente WHERE idPeriodo = @IDP",
                    new { IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo() }).ToList();
            }
        }

        // Partners with a paid purchase.
        public List<Cliente> ListarClienteConCompras()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Estado = 2 marks the paid purchases; partners without a registration date are
                // left out.
                return cn.Query<Cliente>("SELECT idCliente, numeroDoc, tipoCliente, FechaRegistro FROM Cliente c WHERE " + TiposSocio +
                    " AND IFNULL(FechaRegistro, '') <> '' AND EXISTS (SELECT 1 FROM Compra k WHERE k.IdCliente = c.idCliente AND k.Estado = 2)").ToList();
            }
        }

        // Partners pre-registered before the active points period began who never bought.
        public List<Cliente> ListarClienteSinCompras_FiltroPreregistro()
        {
            // The default cutoff is the first day of the month on the shifted clock. At 01:00 on a
            // month's first day the shifted clock is still in the previous month, so that month's
            // first day is used.
            DateTime inicio = DateTime.Now.AddHours(-2).Date;
            inicio = new DateTime(inicio.Year, inicio.Month, 1);
            using (var cn = Conexion.getInstance().Conectar())
            {
                string activo = cn.ExecuteScalar<string>("SELECT fechaInicio FROM Periodo WHERE idPeriodo = @IDP",
                    new { IDP = PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo() });
                // When the active period is found, its start replaces the default.
                if (activo != null) inicio = PeriodoLN.Fecha(activo);
                // The date comparison runs in memory after the SQL filter, parsing each
                // FechaRegistro with PeriodoLN.Fecha.
                return cn.Query<Cliente>("SELECT idCliente, numeroDoc, tipoCliente, FechaRegistro FROM Cliente c WHERE " + TiposSocio +
                    " AND PreRegistro = 1 AND IFNULL(FechaRegistro, '') <> '' AND NOT EXISTS (SELECT 1 FROM Compra k WHERE k.IdCliente = c.idCliente)")
                    .Where(c => PeriodoLN.Fecha(c.FechaRegistro) < inicio).ToList();
            }
        }

        public int ConsultaDirectosGeneral(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Counts every client with this sponsor, whatever its client type.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Cliente WHERE patrocinador = @documento", new { documento });
            }
        }

        // Partners to compress: registered before the last three closed points periods and under 40 PP in each of them.
        public List<Cliente.Compresion> ListarSociosComprimir()
        {
            // The first of the four periods returned is dropped; if fewer than three are left, no
            // one is compressed.
            List<Periodo> cerrados = PeriodoLN.getInstance().ListarUltimos4Periodos().Skip(1).ToList();
            if (cerrados.Count < 3) return new List<Cliente.Compresion>();
            // The registration cutoff is the start of the first period kept.
            DateTime inicio = PeriodoLN.Fecha(cerrados[0].fechaInicio);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Dapper expands the periodos array into the IN list. Reaching 40 PP in any one of
                // those periods excludes a partner. Documents containing -C, pre-registered
                // partners and partners without a registration date are never returned.
                return cn.Query<(string Documento, string IdCliente, string TipoCliente, string FechaRegistro)>(
                    "SELECT numeroDoc, idCliente, tipoCliente, FechaRegistro FROM Cliente c WHERE " + TiposSocio +
                    " AND numeroDoc NOT LIKE '%-C%' AND IFNULL(PreRegistro, 0) <> 1 AND IFNULL(FechaRegistro, '') <> '' AND NOT EXISTS " +
                    "(SELECT 1 FROM PeriodoCliente p WHERE p.idCliente = c.idCliente AND p.PP >= 40 AND p.idPeriodo IN @periodos)",
                    new { periodos = cerrados.Select(p => p.idPeriodo).ToArray() })
                    .Where(s => PeriodoLN.Fecha(s.FechaRegistro) < inicio)
                    .Select(s => new Cliente.Compresion { Documento = s.Documento, IdCliente = s.IdCliente, TipoCliente = s.TipoCliente }).ToList();
            }
        }

        // The partners of the commission period that are still to be evaluated for the Tiburon bonus.
        public List<Cliente> ListarClienteTiburon(int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // An EvalTiburon below 2, or NULL, keeps a partner in the list; only rows of
                // country '01' count.
                return cn.Query<Cliente>("SELECT c.idCliente, c.numeroDoc, c.FechaRegistro FROM PeriodoComisionCliente p JOIN Cliente c ON c.idCliente = p.idCliente " +
                    "WHERE p.idPeriodoComision = @IDP AND p.Pais = '01' AND IFNULL(p.EvalTiburon, 0) < 2 AND IFNULL(c.FechaRegistro, '') <> ''", new { IDP }).ToList();
            }
        }

        public bool ActualizarEvalTiburonFec(string documento, int evaluacion, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Writing 2 or more takes the partner out of ListarClienteTiburon for that period.
                return cn.Execute("UPDATE PeriodoComisionCliente SET EvalTiburon = @evaluacion WHERE numeroDoc = @documento AND idPeriodoComision = @IDP AND Pais = '01'",
                    new { documento, evaluacion, IDP }) > 0;
            }
        }

        // The sponsor of a partner in the commission period, with its package; null when it has none.
        public ComAfiliacion ListaDatosPatrocinioAfiliaciones(int IDP, string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The inner join gives null when the sponsor has no Cliente row; a NULL package
                // becomes ''.
                return cn.Query<ComAfiliacion>("SELECT s.numeroDoc AS documento, IFNULL(s.Packete, '') AS paquete FROM PeriodoComisionCliente p " +
                    "JOIN Cliente s ON s.numeroDoc = p.patrocinador WHERE p.numeroDoc = @documento AND p.idPeriodoComision = @IDP AND p.Pais = '01'",
                    new { IDP, documento }).FirstOrDefault();
            }
        }

        // The period's paid purchases to credit again from zero: the period's points are cleared first.
        public List<Cliente.RecalculoPuntos> ListarClienteRecalculoPuntos(int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The reset runs before the query and outside any transaction, so the points stay
                // cleared even if the query then fails.
                cn.Execute("UPDATE PeriodoCliente SET PP = 0, VIP = 0, VP = 0, VR = 0, VG = 0, VPR = 0 WHERE idPeriodo = @IDP", new { IDP });
                // Each paid purchase of the period comes with its real and promotional points and
                // the buyer's factor and sponsor, which are '' when NULL.
                return cn.Query<Cliente.RecalculoPuntos>("SELECT c.numeroDoc AS Documento, IFNULL(c.factorComision, '') AS Factor, IFNULL(c.patrocinador, '') AS Patrocinador, " +
                    "k.PaqueteSocio AS Paquete, k.IDP AS IDP_PP, k.PuntosTotal AS PuntosReales, k.PuntosTotalPromo AS PuntosPromo " +
                    "FROM Compra k JOIN Cliente c ON c.idCliente = k.IdCliente WHERE k.Estado = 2 AND k.IDP = @IDP",
                    new { IDP }).ToList();
            }
        }
    }
}
