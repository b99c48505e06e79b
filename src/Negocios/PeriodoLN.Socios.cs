/*
 * Gives a new partner its period rows and keeps those rows in step with later changes. Each insert
 * copies idCliente and numeroDoc from the Cliente row whose numeroDoc matches, so an unknown
 * document inserts nothing and returns false. Commission rows carry a country code, either '01',
 * '02' or '08', depending on which public method is called. The update methods rewrite the
 * document on every row the client has in a table. They can also rewrite the commission factor on
 * one period row.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoLN
    {
        // The current and coming periods (end date, d/M/yyyy, today or later): a new partner gets a row in each.
        private static List<int> PeriodosAbiertos(string sql)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime hoy = DateTime.Now.AddHours(-2).Date;
                // Dapper fills the value tuple by column position, so the SQL must select the id
                // first and the end date second.
                return cn.Query<(int id, string fin)>(sql)
                    .Where(p => Fecha(p.fin) >= hoy)
                    .Select(p => p.id).ToList();
            }
        }

        public List<Periodo> ListarIdPeriodo()
        {
            // Only idPeriodo is set on each returned Periodo; the other fields keep their
            // defaults.
            return PeriodosAbiertos("SELECT idPeriodo, fechaFin FROM Periodo ORDER BY idPeriodo").Select(id => new Periodo { idPeriodo = id }).ToList();
        }

        public List<Periodo> ListarIdPeriodoComision()
        {
            // Returns whole commission period rows ending today or later, not just ids.
            return ListarPeriodoComisionMayorIgualActual();
        }

        public bool RegistroClientePeriodoMultiple(string documento, string factorComision, int idPeriodo, string tipoCliente, string patrocinador)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The insert happens only if a Cliente row has this document. If several Cliente
                // rows share it, one period row is inserted for each.
                return cn.Execute("INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, tipoCliente, patrocinador) " +
                    "SELECT @idPeriodo, idCliente, numeroDoc, @factorComision, @tipoCliente, @patrocinador FROM Cliente WHERE numeroDoc = @documento",
                    new { documento, factorComision, idPeriodo, tipoCliente, patrocinador }) > 0;
            }
        }

        private static bool RegistroComision(string pais, string documento, string factorComision, string patrocinador, int idPeriodoComision, string tipoCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Takes the country code exactly as given. Only the three public methods below
                // call this, with '01', '02' and '08'.
                return cn.Execute("INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, factorComision, patrocinador, tipoCliente) " +
                    "SELECT @idPeriodoComision, @pais, idCliente, numeroDoc, @factorComision, @patrocinador, @tipoCliente FROM Cliente WHERE numeroDoc = @documento",
                    new { pais, documento, factorComision, patrocinador, idPeriodoComision, tipoCliente }) > 0;
            }
        }

        public bool RegistroClientePeriodoMultipleComision(string documento, string factorComision, string patrocinador, int idPeriodoComision, string tipoCliente)
        {
            return RegistroComision("01", documento, factorComision, patrocinador, idPeriodoComision, tipoCliente);
        }

        public bool RegistroCLientePeriodoMultipleComision_Bolivia(string documento, string factorComision, string patrocinador, int idPeriodoComision, string tipoCliente)
        {
            return RegistroComision("02", documento, factorComision, patrocinador, idPeriodoComision, tipoCliente);
        }

        public bool RegistroCLientePeriodoMultipleComision_EEUU(string documento, string factorComision, string patrocinador, int idPeriodoComision, string tipoCliente)
        {
            return RegistroComision("08", documento, factorComision, patrocinador, idPeriodoComision, tipoCliente);
        }

        public bool RegistroSocioRetencionXPeriodo(string documento, int idPeriodoComision)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The new retention row starts at 0.
                return cn.Execute("INSERT INTO RetencionSocio (idPeriodoComision, idCliente, numeroDoc, Retencion) " +
                    "SELECT @idPeriodoComision, idCliente, numeroDoc, 0 FROM Cliente WHERE numeroDoc = @documento", new { documento, idPeriodoComision }) > 0;
            }
        }

        // After an administrator changes a partner's document, its period rows follow it.
        private static bool ActualizarDocumento(string tabla, string documento, string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The table name is joined into the SQL, and the three callers pass fixed names.
                // Every row of the client is updated, whatever its period. The result is false
                // when the client has no rows in that table.
                return cn.Execute("UPDATE " + tabla + " SET numeroDoc = @documento WHERE idCliente = @idCliente", new { documento, idCliente }) > 0;
            }
        }

        public bool ActualizarDocumentoPeriodo(string documento, string idCliente)
        {
            return ActualizarDocumento("PeriodoCliente", documento, idCliente);
        }

        public bool ActualizarDocumentoPeriodoComision(string documento, string idCliente)
        {
            return ActualizarDocumento("PeriodoComisionCliente", documento, idCliente);
        }

        public bool ActualizarDocumentoRetencion(string documento, string idCliente)
        {
            return ActualizarDocumento("RetencionSocio", documento, idCliente);
        }

        public bool ActualizarUplinePeriodo(string factorComision, string idCliente, int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Changes only the row for that client and points period, and returns false when
                // that row does not exist.
                return cn.Execute("UPDATE PeriodoCliente SET factorComision = @factorComision WHERE idCliente = @idCliente AND idPeriodo = @idPeriodo",
                    new { factorComision, idCliente, idPeriodo }) > 0;
            }
        }

        public bool ActualizarUplinePeriodoComision(string factorComision, string idCliente, int idPeriodoComision)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // There is no Pais filter, so the client's rows for every country in that period
                // are changed.
                return cn.Execute("UPDATE PeriodoComisionCliente SET factorComision = @factorComision WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodoComision",
                    new { factorComision, idCliente, idPeriodoComision }) > 0;
            }
        }
    }
}
