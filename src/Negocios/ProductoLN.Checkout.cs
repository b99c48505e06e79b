/*
 * Each method opens its own connection for one query.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Checkout: a product row's product, and the products a purchase type requires (active package promotions marked Obligatorio).
    public partial class ProductoLN
    {
        public string ObtenerIdProductoXIdProductoPais(string productoPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns null when no ProductoPais row has that code.
                return cn.ExecuteScalar<string>("SELECT IdProducto FROM ProductoPais WHERE IdProductoxPais = @productoPais", new { productoPais });
            }
        }

        public List<ProductoV2.PromoUnica_Paquete> Lista_Productos_Obligatorios(string tipoCompra)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // DISTINCT merges a product that appears in several matching promotions. The LEFT
                // JOIN keeps a product with no ProductoPais row, and its NombreProducto is then
                // null.
                return cn.Query<ProductoV2.PromoUnica_Paquete>("SELECT DISTINCT p.IdProductoXPais, pp.Nombre AS NombreProducto FROM PromoUnica_Paquete p " +
                    "JOIN PromoUnica_by_TCompra t ON t.IdPromoU = p.IdPromoU LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = p.IdProductoXPais " +
                    "WHERE p.Obligatorio = 1 AND p.Estado = 1 AND t.TipoCompra = @tipoCompra", new { tipoCompra }).ToList();
            }
        }
    }
}
