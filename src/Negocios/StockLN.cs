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

        public List<StockCDR> ListarCDRStock()
        {
            return ListarCDR();
        }

        public List<StockCDR> ListarCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<StockCDR>("SELECT numeroDoc AS DNICDR, apodo AS CDRPS, paisTienda AS Pais FROM Cliente WHERE tipoCliente = '07' ORDER BY apodo").ToList();
            }
        }
    }
}
