using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ElementosTreeGridLN
    {
        private static ElementosTreeGridLN objElementos;

        private ElementosTreeGridLN() { }
        public static ElementosTreeGridLN getInstance()
        {
            if (objElementos == null)
            {
                objElementos = new ElementosTreeGridLN();
            }
            return objElementos;
        }

        // A partner's network in a points period: the partner and everyone below it through the commission factor
        // (PeriodoCliente.factorComision), with their points of the period.
        public List<ElementosTreeGrid> ListaTreeGridByPeriodo(string documento, int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ElementosTreeGrid>("WITH RECURSIVE Red(numeroDoc, nivel) AS (SELECT @documento, 0 " +
                    "UNION SELECT pc.numeroDoc, r.nivel + 1 FROM PeriodoCliente pc JOIN Red r ON pc.factorComision = r.numeroDoc WHERE pc.idPeriodo = @idPeriodo AND pc.numeroDoc <> @documento AND r.nivel < 50) " +
                    "SELECT pc.numeroDoc AS Documento, TRIM(IFNULL(c.nombre, '') || ' ' || IFNULL(c.apellidoPat, '') || ' ' || IFNULL(c.apellidoMat, '')) AS LastName, " +
                    "pc.PP, pc.VIP, pc.VP, pc.VR, pc.VG, c.FechaRegistro AS Fecha, c.celular AS Telefono, p.Nombre AS Pais " +
                    "FROM Red r JOIN PeriodoCliente pc ON pc.numeroDoc = r.numeroDoc AND pc.idPeriodo = @idPeriodo JOIN Cliente c ON c.numeroDoc = pc.numeroDoc " +
                    "LEFT JOIN Pais p ON p.Codigo = c.pais ORDER BY r.nivel, pc.numeroDoc", new { documento, idPeriodo }).ToList();
            }
        }
    }
}
