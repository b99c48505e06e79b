/*
 * Keeps the single ProvinciaLN instance and lists every province with its department code, ordered
 * by name.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProvinciaLN
    {
        private static ProvinciaLN objProvincia;

        private ProvinciaLN() { }
        /// <summary>
        /// The instance is created lazily, on the first call.
        /// </summary>
        public static ProvinciaLN getInstance()
        {
            if (objProvincia == null)
            {
                objProvincia = new ProvinciaLN();
            }
            return objProvincia;
        }

        public List<Provincia> GetProvincia()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Provincia>("SELECT Codigo, Nombre, CodigoDepartamento FROM Provincia ORDER BY Nombre").ToList();
            }
        }
    }
}
