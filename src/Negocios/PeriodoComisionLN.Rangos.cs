using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // The unilevel bonus by level (the mirror of the Fast Start commission).
    public partial class PeriodoComisionLN
    {
        // Level and share of the downline's personal volume, by the name of the level's calculation.
        private static readonly Dictionary<string, Tuple<int, double>> NivelesUnilevel = new Dictionary<string, Tuple<int, double>>
        {
            ["USP_CALCULO_BONO_UNI_1ERNIVEL"] = Tuple.Create(1, 0.10),
            ["USP_CALCULO_BONO_UNI_2DONIVEL"] = Tuple.Create(2, 0.05),
            ["USP_CALCULO_BONO_UNI_3ERNIVEL"] = Tuple.Create(3, 0.05),
            ["USP_CALCULO_BONO_UNI_4TONIVEL"] = Tuple.Create(4, 0.03),
            ["USP_CALCULO_BONO_UNI_5TONIVEL"] = Tuple.Create(5, 0.02),
        };

        public List<PeriodoComision> ListaPeriodosComisionEspejo()
        {
            int activo = PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
            return activo == 0 ? new List<PeriodoComision>() : new List<PeriodoComision> { new PeriodoComision { idPeriodo = activo } };
        }

        // Each active partner (40 PP) earns the level's share of the personal volume of the partners that many levels
        // below it in the commission network (the commission factor, or the sponsor when it has none).
        public List<PeriodoComision> ListaComisionUnilevelxNivel(int idPeriodo, string calculo)
        {
            Tuple<int, double> nivel = NivelesUnilevel[calculo];
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<PeriodoComision>("WITH RECURSIVE Red(raiz, numeroDoc, nivel) AS (" +
                    "SELECT numeroDoc, numeroDoc, 0 FROM PeriodoComisionCliente WHERE idPeriodoComision = @idPeriodo AND Pais = '01' " +
                    "UNION ALL SELECT r.raiz, h.numeroDoc, r.nivel + 1 FROM Red r JOIN PeriodoComisionCliente h ON IFNULL(NULLIF(h.factorComision, ''), h.patrocinador) = r.numeroDoc " +
                    "AND h.idPeriodoComision = @idPeriodo AND h.Pais = '01' WHERE r.nivel < @nivel), " +
                    "Puntos AS (SELECT p.* FROM PeriodoCliente p JOIN Periodo d ON d.idPeriodo = p.idPeriodo JOIN PeriodoComision c ON c.fechaInicio = d.fechaInicio " +
                    "WHERE c.idPeriodoComision = @idPeriodo) " +
                    "SELECT c.idCliente, @idPeriodo AS idPeriodo, SUM(v.VP) * @porcentaje AS COMUNI FROM Red r " +
                    "JOIN PeriodoComisionCliente c ON c.numeroDoc = r.raiz AND c.idPeriodoComision = @idPeriodo AND c.Pais = '01' " +
                    "JOIN Puntos v ON v.numeroDoc = r.numeroDoc JOIN Puntos a ON a.numeroDoc = r.raiz AND a.PP >= 40 " +
                    "WHERE r.nivel = @nivel GROUP BY c.idCliente HAVING SUM(v.VP) > 0",
                    new { idPeriodo, nivel = nivel.Item1, porcentaje = nivel.Item2 }).ToList();
            }
        }

        public void Sincronizar_Espejo_Comision_FS(int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("UPDATE PeriodoComisionCliente SET COMUNI = NIVEL1 + NIVEL2 + NIVEL3 + NIVEL4 + NIVEL5 WHERE idPeriodoComision = @idPeriodo AND Pais = '01'",
                    new { idPeriodo });
            }
        }
    }
}
