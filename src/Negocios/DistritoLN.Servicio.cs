/*
 * Lists a department's districts, reached through their province and sorted by name. A district is
 * kept only if some client of type "07" has it in ditrito, and it appears once however many such
 * clients it has.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class DistritoLN
    {
        // The districts of a department that have a CDR (client of type "07").
        public List<Distrito> ListarDistrito_by_Departamento_YW(string departamento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Distrito>("SELECT d.* FROM Distrito d JOIN Provincia p ON p.Codigo = d.CodigoProvincia WHERE p.CodigoDepartamento = @departamento " +
                    "AND EXISTS (SELECT 1 FROM Cliente c WHERE c.tipoCliente = '07' AND c.ditrito = d.Codigo) ORDER BY d.Nombre", new { departamento }).ToList();
            }
        }
    }
}
