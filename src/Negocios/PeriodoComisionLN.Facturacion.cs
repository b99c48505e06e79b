using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PeriodoComisionLN
    {
        /// <summary>The partners' commissions in each commission period (all its bonuses, all countries' rows together), for commission billing.</summary>
        internal const string ComisionesPorPeriodo = "SELECT idPeriodoComision, idCliente, TOTAL(COMUNI + COMAFI + COMBRONCE + COMMERCADEO + COMESCOLARIDAD) AS Comision " +
            "FROM PeriodoComisionCliente GROUP BY idPeriodoComision, idCliente HAVING Comision > 0";

        private const string CamposPeriodo = "SELECT p.idPeriodoComision, p.nombre, p.fechaInicio, p.fechaFin FROM PeriodoComision p ";

        /// <summary>The periods in which the partner has commissions and has not invoiced them yet, and the period given (the invoice being edited).</summary>
        public List<PeriodoComision> ListaPeriodoComisionFacturacionModal(string idCliente, int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<PeriodoComision>(CamposPeriodo + "JOIN (" + ComisionesPorPeriodo + ") c ON c.idPeriodoComision = p.idPeriodoComision AND c.idCliente = @idCliente " +
                    "WHERE p.idPeriodoComision = @idPeriodo OR NOT EXISTS (SELECT 1 FROM ControlCanjes f WHERE f.IdCliente = @idCliente AND f.IdPeriodo = p.idPeriodoComision) " +
                    "ORDER BY p.idPeriodoComision DESC", new { idCliente, idPeriodo }).ToList();
            }
        }

        public List<PeriodoComision> ListaPeriodoComisionFacturacion(string idCliente)
        {
            return ListaPeriodoComisionFacturacionModal(idCliente, 0);
        }

        /// <summary>The periods a redemption of the given period can be credited in: that period up to the active one.</summary>
        public List<PeriodoComision> ListaPeriodoModalCanjesAbono(int idPeriodo)
        {
            int activo = PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<PeriodoComision>(CamposPeriodo + "WHERE p.idPeriodoComision BETWEEN @idPeriodo AND MAX(@idPeriodo, @activo) ORDER BY p.idPeriodoComision",
                    new { idPeriodo, activo }).ToList();
            }
        }
    }
}
