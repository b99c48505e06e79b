/*
 * Reads and writes the rank data of the PeriodoCliente rows of one points period. The rank table,
 * the counts and volumes of a partner's directs and a recursive count of qualified lines feed
 * NewProcessToRecalculationRange, which gives each partner of the period a rank name, a rank id, a
 * VQ and a LineaCalificada. Every update goes through ActualizarPeriodo, which appends the period
 * filter, so each write touches only rows of period IDP. Each method opens and disposes its own
 * connection. The only state kept between calls is the DatosRangoIndividual queue, which
 * ActualizarEstadoByPeriodo empties entry by entry, and the recalculation flag that ClienteLN
 * holds for the task number in TareaRangoIndividual.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Ranks of the points periods (PeriodoCliente) and the rank table DatosRango.
    public partial class PuntosNegocios
    {
        /// <summary>
        /// Task number passed to ClienteLN's recalculation flag methods. ObtenerEstadoTareaRangos
        /// and ActualizarEstadoTareaRango both use it, so they read and write the same flag.
        /// </summary>
        private const int TareaRangoIndividual = 5;

        public List<DatosRango> ListaCalculaRango()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Ranks come highest IdRango first, so the loop in NewProcessToRecalculationRange
                // tries the top rank first and stops at the first one met.
                return cn.Query<DatosRango>("SELECT IdRango, Nombre, PuntajeRango, PP, PML, Num_Calificada FROM DatosRango ORDER BY IdRango DESC").ToList();
            }
        }

        // Directs (by sponsor) of the period with at least 40 PP.
        public int ListaGenerarPPDirectosPeriodo(string documento, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Directs are matched by their patrocinador column against the sponsor's document.
                // ExecuteScalar turns the count into 0 when there are none.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PeriodoCliente WHERE patrocinador = @documento AND idPeriodo = @IDP AND PP >= 40",
                    new { documento, IDP });
            }
        }

        public List<PuntosComisiones> ListaDirectosVPRPeriodo(string documento, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Columns are aliased to PuntosComisiones names. VG lands in VolumenGeneral, which
                // is the value the rank loop caps per direct.
                return cn.Query<PuntosComisiones>("SELECT VG AS VolumenGeneral, VR AS VolumenRed, PP AS PuntosPersonales, VP AS VolumenPersonal " +
                    "FROM PeriodoCliente WHERE patrocinador = @documento AND idPeriodo = @IDP", new { documento, IDP }).ToList();
            }
        }

        public List<CalculoPuntosStructure> ListaDirectosRango(string idCliente, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Finds the sponsor's row by idCliente and joins its directs through numeroDoc =
                // patrocinador within the same period. Only VG is selected.
                return cn.Query<CalculoPuntosStructure>("SELECT d.VG FROM PeriodoCliente d JOIN PeriodoCliente s ON s.numeroDoc = d.patrocinador " +
                    "AND s.idPeriodo = d.idPeriodo WHERE s.idCliente = @idCliente AND d.idPeriodo = @IDP", new { idCliente, IDP }).ToList();
            }
        }

        // The partner's volumes: VolumenRed is the volume the rank rule compares (VPR).
        public List<PuntosComisiones> ListaDatosRangoIndividual(string documento, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // VPR is read into VolumenRed here, while ListaDirectosVPRPeriodo reads VR into
                // it. An unknown document or period gives an empty list.
                return cn.Query<PuntosComisiones>("SELECT VPR AS VolumenRed, PP AS PuntosPersonales, VP AS VolumenPersonal, VG AS VolumenGeneral " +
                    "FROM PeriodoCliente WHERE numeroDoc = @documento AND idPeriodo = @IDP", new { documento, IDP }).ToList();
            }
        }

        // Directs whose line (the direct or anyone it sponsored, down the period's sponsor tree) holds the rank below IdRango or higher.
        public int CantidadLineasCalificadas(string idCliente, int IdRango, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The anchor pairs each direct with itself as raiz. Each recursive step adds the
                // partners sponsored by a member and keeps the same raiz, and UNION drops repeated
                // pairs. A root counts once if any member of its line has LineaCalificada or
                // IdRango (NULL read as 0) at least IdRango - 1. Example: for IdRango 5 the
                // minimum is 4, so a direct whose grandchild holds 4 counts one line, however many
                // of its members qualify.
                return cn.ExecuteScalar<int>("WITH RECURSIVE Linea(raiz, numeroDoc) AS (" +
                    "SELECT d.numeroDoc, d.numeroDoc FROM PeriodoCliente d JOIN PeriodoCliente s ON s.numeroDoc = d.patrocinador AND s.idPeriodo = d.idPeriodo " +
                    "WHERE s.idCliente = @idCliente AND d.idPeriodo = @IDP " +
                    "UNION SELECT l.raiz, h.numeroDoc FROM Linea l JOIN PeriodoCliente h ON h.patrocinador = l.numeroDoc AND h.idPeriodo = @IDP) " +
                    "SELECT COUNT(DISTINCT l.raiz) FROM Linea l JOIN PeriodoCliente p ON p.numeroDoc = l.numeroDoc AND p.idPeriodo = @IDP " +
                    "WHERE MAX(IFNULL(p.LineaCalificada, 0), IFNULL(p.IdRango, 0)) >= @minimo", new { idCliente, IDP, minimo = IdRango - 1 });
            }
        }

        private static bool ActualizarPeriodo(string campos, string filtro, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The SET list and WHERE filter are pasted in, and idPeriodo = @IDP is always
                // added. The parameters object must therefore carry IDP and every name used in
                // campos and filtro. Returns true when at least one row changed.
                return cn.Execute("UPDATE PeriodoCliente SET " + campos + " WHERE " + filtro + " AND idPeriodo = @IDP", parametros) > 0;
            }
        }

        public void ActualizarRango_Periodo(string documento, string rango, int idRango, int IDP)
        {
            ActualizarPeriodo("Rango = @rango, IdRango = @idRango", "numeroDoc = @documento", new { documento, rango, idRango, IDP });
        }

        // The tree of the network map reads the same rank, found by the partner's id.
        public void ActualizarDataArbol(string rango, int idRango, string idCliente, int IDP)
        {
            ActualizarPeriodo("Rango = @rango, IdRango = @idRango", "idCliente = @idCliente", new { idCliente, rango, idRango, IDP });
        }

        public void ActualizarLineaCalificada(string idCliente, int idRango, int IDP)
        {
            // Stores the rank id as LineaCalificada, which CantidadLineasCalificadas compares
            // against the rank just below the one being tested.
            ActualizarPeriodo("LineaCalificada = @idRango", "idCliente = @idCliente", new { idCliente, idRango, IDP });
        }

        public bool ActualizarVQPeriodo(string documento, double VQ, int IDP)
        {
            return ActualizarPeriodo("VQ = @VQ", "numeroDoc = @documento", new { documento, VQ, IDP });
        }

        public void ActualizarVQ_Periodo(string documento, double VQ, int IDP)
        {
            // Discards the result of ActualizarVQPeriodo. Callers that need to know whether a row
            // changed call that method directly.
            ActualizarVQPeriodo(documento, VQ, IDP);
        }

        // The rank of a partner recalculated alone; it leaves the queue of RegistrarDatosRangoIndividual.
        public bool ActualizarEstadoByPeriodo(string documento, string rango, int IDP, int idRango)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Deletes every queue entry of this document and period on its own connection,
                // whatever the rank update below then returns.
                cn.Execute("DELETE FROM DatosRangoIndividual WHERE Documento = @documento AND IdPeriodo = @IDP", new { documento, IDP });
            }
            return ActualizarPeriodo("Rango = @rango, IdRango = @idRango", "numeroDoc = @documento", new { documento, rango, idRango, IDP });
        }

        public List<PuntosComisiones.DatosIndividualRango> ListaSociosRangoIndividual()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // DISTINCT collapses repeated document and period pairs, so each queued partner
                // appears once per period.
                return cn.Query<PuntosComisiones.DatosIndividualRango>("SELECT DISTINCT Documento, IdPeriodo FROM DatosRangoIndividual").ToList();
            }
        }

        public bool ObtenerEstadoTareaRangos()
        {
            return ClienteLN.getInstance().ObtenerEstadoRecalculo(TareaRangoIndividual);
        }

        public void ActualizarEstadoTareaRango(bool estado)
        {
            ClienteLN.getInstance().ActualizarEstadoRecalculo(TareaRangoIndividual, estado);
        }

        // The legacy loop of GeneraRangoADO for the later periods: under 40 PP "NO ACTIVO"; under two qualified directs
        // "EMPRENDEDOR"; otherwise the first rank of the table (highest first) whose volume (VPR), PP, volume with each line
        // capped at PML and, above rank 3, qualified lines are met, with its VQ.
        public void NewProcessToRecalculationRange(int IDP)
        {
            // The rank table is read once, before the loop, and stays ordered highest rank first.
            List<DatosRango> rangos = ListaCalculaRango();
            foreach (Cliente socio in ClienteLN.getInstance().ListarClienteCalculoPuntosPeriodo(IDP))
            {
                string nombre = "NO ACTIVO";
                int idRango = 0;
                // 40 PP is the activity threshold, the same one ListaGenerarPPDirectosPeriodo
                // applies to directs.
                if (socio.PP >= 40)
                {
                    nombre = "EMPRENDEDOR";
                    idRango = 1;
                    if (ListaGenerarPPDirectosPeriodo(socio.numeroDoc, IDP) >= 2)
                    {
                        List<PuntosComisiones> directos = ListaDirectosVPRPeriodo(socio.numeroDoc, IDP);
                        // Only ranks whose PuntajeRango the partner's VPR reaches, and whose PP
                        // the partner's PP reaches, are tried, highest first.
                        foreach (DatosRango rango in rangos.Where(r => socio.VPR >= r.PuntajeRango && socio.PP >= r.PP))
                        {
                            // Example: PML 1000, directs with VG 1500, 400 and 800, own VP 200:
                            // 1000 + 400 + 800 + 200 = 2400, which then must reach PuntajeRango.
                            double total = directos.Sum(d => Math.Min(d.VolumenGeneral, rango.PML)) + Math.Min(socio.VP, rango.PML);
                            // Ranks up to IdRango 3 skip the qualified-lines test. For higher
                            // ranks the count query runs only after the volume test passes, once
                            // per rank tried.
                            if (total >= rango.PuntajeRango && (rango.IdRango <= 3 || rango.Num_Calificada <= CantidadLineasCalificadas(socio.idCliente, rango.IdRango, IDP)))
                            {
                                // VQ is written only when a rank above EMPRENDEDOR is reached;
                                // otherwise the partner's earlier VQ stays as it was.
                                ActualizarVQ_Periodo(socio.numeroDoc, total, IDP);
                                nombre = rango.Nombre;
                                idRango = rango.IdRango;
                                break;
                            }
                        }
                    }
                }
                // Every partner of the period gets a rank written, NO ACTIVO with id 0 included.
                ActualizarRango_Periodo(socio.numeroDoc, nombre, idRango, IDP);
                // LineaCalificada gets the same id. Later partners in this loop count lines
                // against the ranks their downline holds at that moment.
                ActualizarLineaCalificada(socio.idCliente, idRango, IDP);
            }
        }

        public string ObtenerIdSocioByDocumento(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns an empty string, not null, when no Cliente row has that document.
                return cn.ExecuteScalar<string>("SELECT idCliente FROM Cliente WHERE numeroDoc = @documento", new { documento }) ?? "";
            }
        }

        public void ActualizarIdSocioUplinePuntos(string idCliente, string idSocio)
        {
            // Writes only to the open points period. When no period holds today,
            // MostrarIdPeriodoPuntosActivo gives 0 and the update filters on period 0.
            ActualizarPeriodo("idPatrocinador = @idSocio", "idCliente = @idCliente", new { idCliente, idSocio, IDP = MostrarIdPeriodoPuntosActivo() });
        }

        // PP of the points period that starts with the commission period IDP.
        public double ObtenerSumaPPRecalculo(string documento, int IDP)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The points period is matched by equal fechaInicio. IFNULL makes the sum 0 when
                // no row matches.
                return cn.ExecuteScalar<double>("SELECT IFNULL(SUM(PP), 0) FROM PeriodoCliente WHERE numeroDoc = @documento AND idPeriodo IN " +
                    "(SELECT p.idPeriodo FROM Periodo p JOIN PeriodoComision c ON c.fechaInicio = p.fechaInicio WHERE c.idPeriodoComision = @IDP)",
                    new { documento, IDP });
            }
        }
    }
}
