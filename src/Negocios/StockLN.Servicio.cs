using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class StockLN
    {
        // How many units a product's presentation holds.
        public int UnidadPorPresentacionXProducto(string idProducto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("SELECT IFNULL(UnidadPresentacion, 0) FROM Producto WHERE IdProducto = @idProducto", new { idProducto });
            }
        }

        // The products of a CDR order (solicitud).
        public List<StockCDR> ListarProductosxSolicitud(int idSolicitud)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<StockCDR>("SELECT * FROM ProductoSolicitud WHERE IdSolicitud = @idSolicitud ORDER BY rowid", new { idSolicitud }).ToList();
            }
        }
    }
}
