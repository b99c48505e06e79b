using Dapper;

namespace Negocios
{
    public partial class StockLN
    {
        // A deleted purchase's products go back to the stock row of the CDR it took them from.
        public bool IncrementarStock(string dniCDR, string idProductoPais, int cantidad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE StockCDR SET Cantidad = Cantidad + @cantidad WHERE IdStock = (SELECT MIN(IdStock) FROM StockCDR WHERE DNICDR = @dniCDR AND IDProductoXPais = @idProductoPais)",
                    new { dniCDR, idProductoPais, cantidad }) > 0;
            }
        }
    }
}
