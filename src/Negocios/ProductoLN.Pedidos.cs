/*
 * Lists products as a CDR sees them. Each result joins a Producto row to one ProductoPais row for
 * a country. The country is either passed as a fixed code or read from the CDR's paisTienda.
 * ListaUP_Producto returns only each product's presentation unit.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        /// <summary>
        /// The aliases map the country row's name and code onto ProductoV2 properties. Queries add
        /// their own WHERE clause after the trailing space.
        /// </summary>
        private const string ProductosCDR = "SELECT p.*, pp.Nombre AS NombreProducto, pp.IdProductoxPais AS ProductoPais, pp.IdProductoPeruShop, pp.Foto " +
            "FROM Producto p JOIN ProductoPais pp ON pp.IdProducto = p.IdProducto ";

        public List<ProductoV2> ListaProductoCDR()
        {
            // '01' is the general country code used by the other queries here.
            return ProductosCDRPais("01");
        }

        public List<ProductoV2> ListaProductoCDR_Bolivia()
        {
            return ProductosCDRPais("02");
        }

        private List<ProductoV2> ProductosCDRPais(string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A product with no row for the country is left out, because the JOIN is an inner
                // join.
                return cn.Query<ProductoV2>(ProductosCDR + "WHERE pp.Pais = @pais ORDER BY pp.Nombre", new { pais }).ToList();
            }
        }

        /// <summary>A product as the CDR orders it: its row for the CDR's country.</summary>
        public List<ProductoV2> ListaDatosProductosCDR(string idProducto, string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // If no Cliente has that document, the subquery gives NULL. The comparison then
                // matches nothing, and the list is empty.
                return cn.Query<ProductoV2>(ProductosCDR + "WHERE p.IdProducto = @idProducto AND pp.Pais = (SELECT paisTienda FROM Cliente WHERE numeroDoc = @documento)",
                    new { idProducto, documento }).ToList();
            }
        }

        public List<ProductoV2> ListaUP_Producto()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Covers every product, including those with no country row.
                return cn.Query<ProductoV2>("SELECT IdProducto, UnidadPresentacion FROM Producto").ToList();
            }
        }
    }
}
