/*
 * Builds the shop's product lists from a single catalogue SELECT that joins ProductoPais to
 * Producto. Callers add only a WHERE condition with its parameters, either through Listar or
 * inline. The country and search lists also apply the PromocionAdmite filter, which checks active
 * package promotions against @tipoCliente and @tipoCompra. ListarPorVentas ranks a country's
 * products by the units in paid purchases and keeps ten of them.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // The shop's catalogue: one Producto per product row of a country (Codigo = IdProductoxPais).
    public partial class ProductoNegocios
    {
        /// <summary>
        /// A null, empty, '0' or '00' Paquete is returned as '0', and a null Peso as 0.0. The text
        /// ends in a space so a JOIN or WHERE can follow it.
        /// </summary>
        private const string Catalogo = "SELECT pp.IdProductoxPais AS Codigo, pp.IdProductoPeruShop AS IdProdPeruShop, pp.Nombre AS NombreProducto, " +
            "CASE WHEN IFNULL(p.Paquete, '') IN ('', '0', '00') THEN '0' ELSE p.Paquete END AS idPaquete, p.Linea, p.PrecioUnitario, p.Puntos, p.PuntosPromocion, " +
            "p.Corazones, pp.Foto, IFNULL(p.Peso, 0.0) AS Peso FROM ProductoPais pp JOIN Producto p ON p.IdProducto = pp.IdProducto ";

        // Products of a single-use package promotion are shown only to the customer types and purchase types it names.
        private const string PromocionAdmite = "NOT EXISTS (SELECT 1 FROM PromoUnica_Paquete u WHERE u.IdProductoXPais = pp.IdProductoxPais AND u.Estado = 1 AND (" +
            "(EXISTS (SELECT 1 FROM PromoUnica_by_TCliente t WHERE t.IdPromoU = u.IdPromoU) AND NOT EXISTS (SELECT 1 FROM PromoUnica_by_TCliente t WHERE t.IdPromoU = u.IdPromoU AND t.TipoCliente = @tipoCliente)) OR " +
            "(EXISTS (SELECT 1 FROM PromoUnica_by_TCompra t WHERE t.IdPromoU = u.IdPromoU) AND NOT EXISTS (SELECT 1 FROM PromoUnica_by_TCompra t WHERE t.IdPromoU = u.IdPromoU AND t.TipoCompra = @tipoCompra))))";

        /// <summary>
        /// The condition text is inserted after WHERE, and its values must be supplied in
        /// parametros. Results are sorted by product name.
        /// </summary>
        private static List<Producto> Listar(string condicion, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Producto>(Catalogo + "WHERE " + condicion + " ORDER BY pp.Nombre", parametros).ToList();
            }
        }

        // A product row by its code, or a product's rows by the product's own code (the parts of a bundle), Peru's first.
        public List<Producto> ListarProductosByCodigo(string codigo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The expression "IdProductoxPais <> @codigo" is 0 for the row whose own code
                // matches, so that row sorts ahead of the rows found through IdProducto. The
                // remaining rows are then ordered by Pais.
                return cn.Query<Producto>(Catalogo + "WHERE pp.IdProductoxPais = @codigo OR pp.IdProducto = @codigo ORDER BY pp.IdProductoxPais <> @codigo, pp.Pais", new { codigo }).ToList();
            }
        }

        public List<Producto> ListarProductosByLinea(string linea)
        {
            return Listar("p.Linea = @linea", new { linea });
        }

        public List<Producto> ListarProductosByNombre(string nombre)
        {
            // Wrapping the term in % makes this a substring search. An empty term matches every
            // name that is not null.
            return Listar("pp.Nombre LIKE @nombre", new { nombre = "%" + nombre + "%" });
        }

        public List<Producto> ListarProductosByPais(string pais, string tipoCliente, string tipoCompra, string tienda, string idCliente)
        {
            // Passing "" as the search term gives "%%", which keeps every named product of the
            // country.
            return ListarProductosByPaisv3(pais, "", tipoCliente, tipoCompra, tienda, idCliente);
        }

        public List<Producto> ListarProductosByPaisv3(string pais, string buscar, string tipoCliente, string tipoCompra, string tienda, string idCliente)
        {
            // The country is matched by its name in Pais, ignoring case. A product is hidden when
            // an active package promotion lists customer types and @tipoCliente is not one of
            // them, or lists purchase types and @tipoCompra is not one of them. A promotion with
            // an empty list does not restrict on that list.
            return Listar("pp.Pais IN (SELECT Codigo FROM Pais WHERE UPPER(Nombre) = UPPER(@pais)) AND pp.Nombre LIKE @buscar AND " + PromocionAdmite,
                new { pais, buscar = "%" + buscar + "%", tipoCliente, tipoCompra });
        }

        // The country's products by units bought (paid purchases), the most sold first or last.
        internal List<Producto> ListarPorVentas(string pais, bool masVendidos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only purchases with Estado = 2 are summed. For the best sellers, products with
                // no units are dropped. For the least sold, unsold products count as 0 and come
                // first. Ties are ordered by name, and at most 10 rows are returned.
                return cn.Query<Producto>(Catalogo + "LEFT JOIN (SELECT d.CodigoProductoDC AS Codigo, SUM(d.Cantidad) AS Unidades FROM DetalleCompra d JOIN Compra c ON c.Ticket = d.Ticket WHERE c.Estado = 2 GROUP BY d.CodigoProductoDC) v " +
                    "ON v.Codigo = pp.IdProductoxPais WHERE pp.Pais IN (SELECT Codigo FROM Pais WHERE UPPER(Nombre) = UPPER(@pais))" + (masVendidos ? " AND v.Unidades > 0" : "") +
                    " ORDER BY IFNULL(v.Unidades, 0) " + (masVendidos ? "DESC" : "ASC") + ", pp.Nombre LIMIT 10", new { pais }).ToList();
            }
        }

        public List<Producto> ListarProductosMasVendidos(string pais)
        {
            // Shows the same LIMIT 10 ranking, with the highest unit totals first.
            return ListarPorVentas(pais, true);
        }
    }
}
