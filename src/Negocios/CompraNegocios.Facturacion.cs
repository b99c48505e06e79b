/*
 * Reads and writes the partners' invoice rows in ControlCanjes, and lists the partners who still
 * owe an invoice for a period. Every read goes through ListaControlCanjes and every write goes
 * through EjecutarControlCanjes. Each of these opens its own connection from the Conexion
 * singleton, so no state is kept between calls. Writes answer true only when at least one row
 * changed. The pending list is the complement of ControlCanjes, so a partner drops out of it once
 * RegistrarFacturacionSocios inserts a row for that period.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;
using static Modelos.Compra;

namespace Negocios
{
    /// <summary>Commission billing: the partners' invoices per commission period and their redemption control (table ControlCanjes).</summary>
    public partial class CompraNegocios
    {
        private static List<Facturacion> ListaControlCanjes(string condicion, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Facturacion>("SELECT * FROM ControlCanjes WHERE " + condicion + " ORDER BY IdPeriodo DESC, Id_Datos", parametros).ToList();
            }
        }

        private static bool EjecutarControlCanjes(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros) > 0;
            }
        }

        public bool RegistrarFacturacionSocios(Facturacion datos)
        {
            return EjecutarControlCanjes("INSERT INTO ControlCanjes (IdPeriodo, IdCliente, TipoCliente, RUC, Archivo, DniCliente, Nombres, FechaRegistro) " +
                "VALUES (@IdPeriodo, @IdCliente, @TipoCliente, @RUC, @Archivo, @DniCliente, @Nombres, @FechaRegistro)", datos);
        }

        /// <summary>The partner's own invoice: its period, type, RUC and file.</summary>
        public bool ActualizarFacturacionSocios(Facturacion datos)
        {
            // Matching on both Id_Datos and IdCliente means a row id that belongs to another
            // partner changes nothing, and the call answers false.
            return EjecutarControlCanjes("UPDATE ControlCanjes SET IdPeriodo = @IdPeriodo, TipoCliente = @TipoCliente, RUC = @RUC, Archivo = @Archivo " +
                "WHERE Id_Datos = @Id_Datos AND IdCliente = @IdCliente", datos);
        }

        public List<Facturacion> ListaFacturacionSocios(string idCliente)
        {
            return ListaControlCanjes("IdCliente = @idCliente", new { idCliente });
        }

        public List<Facturacion> ListaCanjesAbono(int idPeriodo)
        {
            return ListaControlCanjes("IdPeriodo = @idPeriodo", new { idPeriodo });
        }

        public List<Facturacion> ListaDatalleCanjesAbono(int idDatos)
        {
            return ListaControlCanjes("Id_Datos = @idDatos", new { idDatos });
        }

        public bool ActualizarDetalleCanjesAbono(Facturacion datos)
        {
            // Sets the redemption fields with the same two-key match as
            // ActualizarFacturacionSocios. Any string left null on datos is written as NULL.
            return EjecutarControlCanjes("UPDATE ControlCanjes SET IdPeriodo = @IdPeriodo, EstadoSaldoDisponible = @EstadoSaldoDisponible, " +
                "SolicitudCanje = @SolicitudCanje, MontoCanje = @MontoCanje, EstadoCanje = @EstadoCanje, Tickets = @Tickets, Observacion = @Observacion, " +
                "Correcion = @Correcion WHERE Id_Datos = @Id_Datos AND IdCliente = @IdCliente", datos);
        }

        /// <summary>
        /// Matches on Id_Datos alone, with no client check. The row stays, and only its file name
        /// becomes empty.
        /// </summary>
        public bool EliminarNombrePDF_ControlCanjes(int idDatos)
        {
            return EjecutarControlCanjes("UPDATE ControlCanjes SET Archivo = '' WHERE Id_Datos = @idDatos", new { idDatos });
        }

        public bool SellarRegistro_ControlCanjes(int idDatos)
        {
            // Like the deletes below, this answers false when no row has that Id_Datos.
            return EjecutarControlCanjes("UPDATE ControlCanjes SET Sellado = 1 WHERE Id_Datos = @idDatos", new { idDatos });
        }

        public bool EliminarRegistro_ControlCanjes(int idDatos)
        {
            return EjecutarControlCanjes("DELETE FROM ControlCanjes WHERE Id_Datos = @idDatos", new { idDatos });
        }

        /// <summary>The partners with commissions in the period and no invoice for it.</summary>
        public List<PendienteFacturacion> ListaSociosPendienteFacturas(int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A partner is listed when ComisionesPorPeriodo has an amount for them in the
                // period but ControlCanjes has no row for them in it. Nombres trims only the ends:
                // nombre 'Ana', a null apellidoPat and 'Ruiz' give 'Ana  Ruiz' with two inner
                // spaces, and three nulls give ''.
                return cn.Query<PendienteFacturacion>("SELECT c.idPeriodoComision AS IdPeriodo, s.idCliente AS IdCliente, s.numeroDoc AS DniCliente, " +
                    "TRIM(IFNULL(s.nombre, '') || ' ' || IFNULL(s.apellidoPat, '') || ' ' || IFNULL(s.apellidoMat, '')) AS Nombres, s.tipoCliente AS TipoCliente, " +
                    "s.ruc AS RUC, c.Comision FROM (" + PeriodoComisionLN.ComisionesPorPeriodo + ") c JOIN Cliente s ON s.idCliente = c.idCliente " +
                    "WHERE c.idPeriodoComision = @idPeriodo AND NOT EXISTS (SELECT 1 FROM ControlCanjes f WHERE f.IdCliente = c.idCliente AND f.IdPeriodo = @idPeriodo) " +
                    "ORDER BY s.numeroDoc", new { idPeriodo }).ToList();
            }
        }
    }
}
