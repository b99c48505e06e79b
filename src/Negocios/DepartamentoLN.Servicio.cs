/*
 * Answers one Dapper query that returns a country's departments, sorted by name, for a single
 * service call, and keeps no state between calls.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class DepartamentoLN
    {
        // The departments of a country that have a CDR (client of type "07").
        public List<Departamento> ListaDepartamento_YW(string pais)
        {
            // The connection is opened for this call alone, and the using block disposes it once
            // the list has been built.
            using (var cn = Conexion.getInstance().Conectar())
            {
                // EXISTS puts each department in the list at most once, however many type "07"
                // clients share its Codigo, and a country without any gives an empty list.
                return cn.Query<Departamento>("SELECT * FROM Departamento d WHERE d.CodigoPais = @pais " +
                    "AND EXISTS (SELECT 1 FROM Cliente c WHERE c.tipoCliente = '07' AND c.departamento = d.Codigo) ORDER BY d.Nombre", new { pais }).ToList();
            }
        }
    }
}
