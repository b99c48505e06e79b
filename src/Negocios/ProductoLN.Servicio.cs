/*
 * Returns every Producto row, ordered by IdProducto, mapped to ProductoV2.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        public List<ProductoV2> ListaProductos()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ProductoV2>("SELECT * FROM Producto ORDER BY IdProducto").ToList();
            }
        }
    }
}
