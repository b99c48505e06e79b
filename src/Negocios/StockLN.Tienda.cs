/*
 * Reads a CDR's stock of one product-country entry: whether stock is controlled, and how much is
 * held.
 */
using Dapper;
using System.Linq;

namespace Negocios
{
    // A CDR's stock of a product (StockCDR, written by the products and stock pages).
    public partial class StockLN
    {
        public bool ObtenerControlStockXIDPP(string productoPais, string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // With no matching row, FirstOrDefault gives false, so an unknown product reads as
                // not stock-controlled; with several rows, the first one returned wins.
                return cn.Query<bool>("SELECT ControlStock FROM StockCDR WHERE IDProductoXPais = @productoPais AND DNICDR = @dniCDR", new { productoPais, dniCDR }).FirstOrDefault();
            }
        }

        public int CantidadStockCDR(string dniCDR, string idPS, string lugar, string productoPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Adds up all matching rows, and IFNULL turns a sum over no rows into 0.
                return cn.ExecuteScalar<int>("SELECT IFNULL(SUM(Cantidad), 0) FROM StockCDR WHERE DNICDR = @dniCDR AND IDPS = @idPS AND IDProductoXPais = @productoPais",
                    new { dniCDR, idPS, productoPais });
            }
        }
    }
}
