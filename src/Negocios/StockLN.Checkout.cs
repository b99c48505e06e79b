using Dapper;

namespace Negocios
{
    // Checkout: the units a purchase takes from its CDR's stock of the product row (the first of its rows that holds them).
    public partial class StockLN
    {
        public bool DescontarStock(string dniCDR, string productoPais, int cantidad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE StockCDR SET Cantidad = Cantidad - @cantidad WHERE IdStock = (SELECT IdStock FROM StockCDR WHERE DNICDR = @dniCDR " +
                    "AND IDProductoXPais = @productoPais ORDER BY Cantidad < @cantidad, IdStock LIMIT 1)", new { dniCDR, productoPais, cantidad }) > 0;
            }
        }
    }
}
