/*
 * Gives one shared ProductoNegocios, built on first use, and a name search over a store's stock:
 * it finds the type '07' customer whose apodo is the store, joins that customer's StockCDR rows to
 * ProductoPais and returns the sorted names that hold the word.
 */
using Dapper;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoNegocios
    {
        private static ProductoNegocios objProducto;

        private ProductoNegocios() { }
        public static ProductoNegocios getInstance()
        {
            if (objProducto == null)
            {
                objProducto = new ProductoNegocios();
            }
            return objProducto;
        }

        // The names of the products that the store's CDR (its CDRPS, the CDR's apodo) holds in stock and that contain the word.
        public List<string> FiltrarNombreProductos(string palabra, string tipoCliente, string tipoCompra, string tienda, string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // DISTINCT keeps a name once when several stock rows share it; the trimmed word
                // may sit anywhere in the name.
                return cn.Query<string>("SELECT DISTINCT pp.Nombre FROM ProductoPais pp JOIN StockCDR s ON s.IDProductoXPais = pp.IdProductoxPais " +
                    "JOIN Cliente c ON c.numeroDoc = s.DNICDR AND c.tipoCliente = '07' WHERE c.apodo = @tienda AND pp.Nombre LIKE '%' || @palabra || '%' ORDER BY pp.Nombre",
                    new { palabra = palabra.Trim(), tienda }).ToList();
            }
        }
    }
}
