/*
 * Holds the single ProductoLN that every part of this partial class is reached through, and lists
 * the LineaCDR lines.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        private static ProductoLN objProducto;

        private ProductoLN() { }
        /// <summary>
        /// The instance is created lazily, on the first call.
        /// </summary>
        public static ProductoLN getInstance()
        {
            if (objProducto == null)
            {
                objProducto = new ProductoLN();
            }
            return objProducto;
        }

        public List<CombosProducto> ListadoLinea_Comision_CDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Rows are ordered by idLinea.
                return cn.Query<CombosProducto>("SELECT idLinea, nombreLinea FROM LineaCDR ORDER BY idLinea").ToList();
            }
        }
    }
}
