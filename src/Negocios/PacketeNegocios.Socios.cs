/*
 * Lists every package's code and name in code order, using one connection for the query.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PacketeNegocios
    {
        public List<Packete> ListarPacketeGeneral()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Packete>("SELECT Codigo, _Packete FROM Packete ORDER BY Codigo").ToList();
            }
        }
    }
}
