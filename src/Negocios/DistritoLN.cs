/*
 * Lists every district's code, name and province code, sorted by name. The list comes from a
 * single DistritoLN created on first request, with one connection opened and disposed per call.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class DistritoLN
    {
        private static DistritoLN objDistrito;

        private DistritoLN() { }
        public static DistritoLN getInstance()
        {
            if (objDistrito == null)
            {
                objDistrito = new DistritoLN();
            }
            return objDistrito;
        }

        public List<Distrito> GetDistrito()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Distrito>("SELECT Codigo, Nombre, CodigoProvincia FROM Distrito ORDER BY Nombre").ToList();
            }
        }
    }
}
