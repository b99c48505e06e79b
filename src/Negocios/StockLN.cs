/*
 * Gives access to the single StockLN instance and lists the clients of type '07' as StockCDR
 * objects, sorted by apodo, in two shapes: with the store code in CDRPS or with the apodo there.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class StockLN
    {
        private static StockLN objStock;

        private StockLN() { }
        public static StockLN getInstance()
        {
            if (objStock == null)
            {
                objStock = new StockLN();
            }
            return objStock;
        }

        // The CDR that serves each store: CDRPS is the store's code (IdPeruShop), as the shop's store combo holds it.
        public List<StockCDR> ListarCDRStock()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A client with no IdPeruShop gets an empty CDRPS rather than null.
                return cn.Query<StockCDR>("SELECT numeroDoc AS DNICDR, IFNULL(IdPeruShop, '') AS CDRPS, paisTienda AS Pais FROM Cliente WHERE tipoCliente = '07' ORDER BY apodo").ToList();
            }
        }

        public List<StockCDR> ListarCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The same clients and order as ListarCDRStock, but CDRPS holds the apodo instead
                // of the store code.
                return cn.Query<StockCDR>("SELECT numeroDoc AS DNICDR, apodo AS CDRPS, paisTienda AS Pais FROM Cliente WHERE tipoCliente = '07' ORDER BY apodo").ToList();
            }
        }
    }
}
