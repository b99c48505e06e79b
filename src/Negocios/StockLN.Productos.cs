/*
 * Inserts and updates StockCDR rows with Dapper, binding each @ parameter to the StockCDR property
 * of the same name; both methods return true when at least one row was affected.
 */
using Dapper;
using Modelos;

namespace Negocios
{
    public partial class StockLN
    {
        public bool RegistroStock(StockCDR stock)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Imagen, Cantidad, IDProductoXPais, ControlStock, ProdPromo, Pais) " +
                    "VALUES (@DNICDR, @IDProducto, @IDPS, @Imagen, @Cantidad, @IDProductoXPais, @ControlStock, @ProdPromo, @Pais)", stock) > 0;
            }
        }

        public bool ActualizarProductosenStock(StockCDR stock)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Rows are matched by product and product-country only, so every CDR's row for
                // that pair changes, while Cantidad, ControlStock and DNICDR stay as they are.
                return cn.Execute("UPDATE StockCDR SET IDPS = @IDPS, Imagen = @Imagen, ProdPromo = @ProdPromo, Pais = @Pais WHERE IDProducto = @IDProducto AND IDProductoXPais = @IDProductoXPais", stock) > 0;
            }
        }
    }
}
