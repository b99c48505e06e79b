/*
 * Lists ProductoPais rows for country code '01', joined to Producto for price and line. Both
 * queries share the same SELECT and each appends its own tail to it.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        // The Peru products the call centre sells (ProductoPais = IdProductoxPais), with their price.
        private const string ProductosCall = "SELECT pp.IdProductoxPais AS ProductoPais, pp.IdProducto, pp.Nombre AS NombreProducto, pp.IdProductoPeruShop, pp.Foto, " +
            "pp.Pais, p.PrecioUnitario, p.Linea FROM ProductoPais pp JOIN Producto p ON p.IdProducto = pp.IdProducto WHERE pp.Pais = '01' ";

        public List<ProductoV2> ListaProductoCallCenter()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The shared SELECT ends in a space, so this tail can be appended directly.
                return cn.Query<ProductoV2>(ProductosCall + "ORDER BY pp.Nombre").ToList();
            }
        }

        public List<ProductoV2> ListaDatosProductosCall(string idProductoPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns an empty list when the code is not a product row of country '01'.
                return cn.Query<ProductoV2>(ProductosCall + "AND pp.IdProductoxPais = @idProductoPais", new { idProductoPais }).ToList();
            }
        }
    }
}
