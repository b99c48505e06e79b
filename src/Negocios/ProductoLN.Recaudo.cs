/*
 * Reads what a CDR's commission on a country product depends on: the product's CDR price and CDR
 * line, joined from ProductoPais to Producto, then the percentage that CDR earns on that line.
 * Each call opens and disposes its own connection.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        // A country product's CDR price and CDR line.
        public List<ProductoPais.Linea_PrecioCDR> ObtenerLineaPrecioCDR_By_IdProductoPais(string idProductoXPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ProductoPais.Linea_PrecioCDR>("SELECT IFNULL(p.precioCDR, 0) AS PrecioCDR, p.LineaCDR AS idLinea FROM ProductoPais pp JOIN Producto p ON p.IdProducto = pp.IdProducto " +
                    "WHERE pp.IdProductoxPais = @idProductoXPais", new { idProductoXPais }).ToList();
            }
        }

        // The commission percentage a CDR earns on a line (0 when none is set).
        public double ObtenerPorcentajeLineaCDR(string dniCDR, string idLinea)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // When no row matches, the scalar comes back null, which ?? turns into 0.
                return cn.ExecuteScalar<double?>("SELECT Porcentaje FROM PorcentajeLineaCDR WHERE CDRPS = @dniCDR AND IdLinea = @idLinea", new { dniCDR, idLinea }) ?? 0;
            }
        }
    }
}
