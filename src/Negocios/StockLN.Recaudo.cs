using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class StockLN
    {
        private static int Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros);
            }
        }

        // Adds units to a CDR's stock of a product (a row is made when it has none).
        public bool IncrementarStock_Pedido_YW(string dniCDR, string idProductoXPais, int cantidad)
        {
            var datos = new { dniCDR, idProductoXPais, cantidad };
            return Ejecutar("UPDATE StockCDR SET Cantidad = Cantidad + @cantidad WHERE DNICDR = @dniCDR AND IDProductoXPais = @idProductoXPais", datos) > 0
                || Ejecutar("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais, ControlStock, ProdPromo, Pais) SELECT @dniCDR, IdProducto, IdProductoPeruShop, " +
                    "@cantidad, IdProductoxPais, 1, Prod_Promo, Pais FROM ProductoPais WHERE IdProductoxPais = @idProductoXPais", datos) > 0;
        }

        // A new CDR order (solicitud); answers its id.
        public string GenerarIDSolicitud(string dniCDR, string fecha, string tipoCompra, double monto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<long>("INSERT INTO Solicitud (DNICDR, Fecha, TipoCompra, Monto, Estado, FechaRegistro) VALUES (@dniCDR, @fecha, @tipoCompra, @monto, 0, @ahora); " +
                    "SELECT last_insert_rowid()", new { dniCDR, fecha, tipoCompra, monto, ahora = DateTime.Now.AddHours(-2) }).ToString();
            }
        }

        public bool RegistroProductoSolicitud(StockCDR producto)
        {
            return Ejecutar("INSERT INTO ProductoSolicitud (IdSolicitud, DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES (@IdSolicitud, @DNICDR, @IDProducto, @IDPS, @Cantidad, @IDProductoXPais)", producto) > 0;
        }

        // The order was attended (paid or approved): its order number, code and date.
        public bool ActualizarEstadoSolicitud(int idSolicitud, string idop, string codigo, string fecha)
        {
            return Ejecutar("UPDATE Solicitud SET Estado = 1, IDOP = @idop, Codigo = @codigo, FechaAprobacion = @fecha WHERE IdSolicitud = @idSolicitud", new { idSolicitud, idop, codigo, fecha }) > 0;
        }

        public void ActualizarEstadoSolicitudPE(int idSolicitud, string idop)
        {
            Ejecutar("UPDATE Solicitud SET Estado = 1, IDOP = @idop WHERE IdSolicitud = @idSolicitud", new { idSolicitud, idop });
        }

        public void ActualizarEstadoSolicitudTupay(int idSolicitud, string idop)
        {
            ActualizarEstadoSolicitudPE(idSolicitud, idop);
        }

        // The CDR with products below zero in stock, and those products with their CDR price.
        public List<StockCDR> ListaCDR_Reposicion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<StockCDR>("SELECT DISTINCT DNICDR FROM StockCDR WHERE Cantidad < 0 ORDER BY DNICDR").ToList();
            }
        }

        public List<StockCDR.Reposicion> ListaProductos_Reposicion(string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<StockCDR.Reposicion>("SELECT s.IDProducto AS IdProducto, s.IDPS, s.IDProductoXPais AS IdProductoXPais, s.Cantidad AS cantidad, IFNULL(p.precioCDR, 0) AS precioCDR " +
                    "FROM StockCDR s JOIN Producto p ON p.IdProducto = s.IDProducto WHERE s.DNICDR = @dniCDR AND s.Cantidad < 0 ORDER BY s.IdStock", new { dniCDR }).ToList();
            }
        }

        private static double Precio(string columna, string idProductoXPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<double?>("SELECT p." + columna + " FROM ProductoPais pp JOIN Producto p ON p.IdProducto = pp.IdProducto WHERE pp.IdProductoxPais = @idProductoXPais",
                    new { idProductoXPais }) ?? 0;
            }
        }

        // A product's price for CDR (the same for every CDR), and its unit price.
        public double ObtenerPrecioCdrXIDPP(string idProductoXPais, string dniCDR)
        {
            return Precio("precioCDR", idProductoXPais);
        }

        public double ObtenerPrecioXidPP_SD(string idProductoXPais)
        {
            return Precio("PrecioUnitario", idProductoXPais);
        }
    }
}
