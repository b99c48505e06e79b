/*
 * Manages a CDR's stock rows and its stock requests: the country catalogue, stock per product
 * summed over duplicate rows, and updates that put the quantity on the lowest IdStock row. It also
 * runs a request through its life: GenerarIDSolicitud, then its product lines and PDF, then
 * approval or deletion. Every request list reuses the Solicitudes select and adds its own WHERE.
 * Dates passed as text are converted to yyyy-MM-dd before they are stored or compared, so text
 * comparison follows date order. Prices come from Producto through the ProductoPais row.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class StockLN
    {
        /// <summary>
        /// LEFT JOIN keeps requests whose CDR has no Cliente row, with null name and country. The
        /// date is shown as dd/mm/yyyy. Callers append their WHERE, which is why the string ends in
        /// a space.
        /// </summary>
        private const string Solicitudes = "SELECT s.IdSolicitud, s.DNICDR, c.apodo AS CDRPS, c.paisTienda AS Pais, strftime('%d/%m/%Y', s.Fecha) AS FechaSolicitud, " +
            "s.TipoPago, s.Monto, s.Estado, s.IDOP, s.FechaAprobacion, s.PDF, s.Voucher FROM SolicitudCDR s LEFT JOIN Cliente c ON c.numeroDoc = s.DNICDR ";

        public List<StockCDR> ListarProductosRegistro(string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Columns are aliased to StockCDR names. Cantidad and DNICDR stay unset because
                // ProductoPais has no such columns.
                return cn.Query<StockCDR>("SELECT IdProducto AS IDProducto, IdProductoPeruShop AS IDPS, Foto AS Imagen, IdProductoxPais AS IDProductoXPais, " +
                    "Prod_Promo AS ProdPromo, Pais, Nombre AS NombreProducto FROM ProductoPais WHERE Pais = @pais ORDER BY Nombre", new { pais }).ToList();
            }
        }

        public List<StockCDR> ListarProductosxCDR(string dniCDR, string pais)
        {
            // Pais IS @pais also matches when both the column and the argument are null, which =
            // would not.
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A product registered more than once for the CDR is one stock: the sum of its rows.
                return cn.Query<StockCDR>("SELECT s.DNICDR, s.IDProducto, s.IDPS, s.Imagen, SUM(s.Cantidad) AS Cantidad, s.IDProductoXPais, s.ControlStock, s.ProdPromo, s.Pais, " +
                    "pp.Nombre AS NombreProducto FROM StockCDR s LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = s.IDProductoXPais " +
                    "WHERE s.DNICDR = @dniCDR AND s.Pais IS @pais GROUP BY s.IDProductoXPais ORDER BY pp.Nombre", new { dniCDR, pais }).ToList();
            }
        }

        public bool ActualizarStock(StockCDR stock)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Every row of the product for the CDR gets the new ControlStock, but only the
                // lowest IdStock row keeps the quantity and the others drop to 0. The summed
                // quantity then equals @Cantidad. Example: rows 4 (3 units) and 9 (5 units) with
                // Cantidad 10 give row 4 = 10 and row 9 = 0.
                return cn.Execute("UPDATE StockCDR SET Cantidad = CASE WHEN IdStock = (SELECT MIN(IdStock) FROM StockCDR WHERE DNICDR = @DNICDR AND IDProductoXPais = @IDProductoXPais) " +
                    "THEN @Cantidad ELSE 0 END, ControlStock = @ControlStock WHERE DNICDR = @DNICDR AND IDProductoXPais = @IDProductoXPais", stock) > 0;
            }
        }

        /// <summary>Adds to a holder's stock of a product (its first row), creating the row from the product when it has none.</summary>
        public bool IncrementarStock_Pedido_YW(string documento, string idProductoXPais, int cantidad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                var valores = new { documento, idProductoXPais, cantidad };
                // Adds to the lowest IdStock row first. Only when no row changed does it insert a
                // new row copied from ProductoPais, with ControlStock 1. If the product is missing
                // from ProductoPais as well, nothing is written and false is returned.
                return cn.Execute("UPDATE StockCDR SET Cantidad = Cantidad + @cantidad WHERE IdStock = (SELECT MIN(IdStock) FROM StockCDR WHERE DNICDR = @documento AND IDProductoXPais = @idProductoXPais)", valores) > 0
                    || cn.Execute("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Imagen, Cantidad, IDProductoXPais, ControlStock, ProdPromo, Pais) " +
                        "SELECT @documento, IdProducto, IdProductoPeruShop, Foto, @cantidad, IdProductoxPais, 1, Prod_Promo, Pais FROM ProductoPais WHERE IdProductoxPais = @idProductoXPais", valores) > 0;
            }
        }

        public string GenerarIDSolicitud(string documento, string fecha, string tipoPago, double monto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Both statements run as one command on the same connection, so last_insert_rowid
                // gives this insert's id, returned as text. fecha is parsed by Convert.ToDateTime
                // under the current culture.
                return cn.ExecuteScalar<long>("INSERT INTO SolicitudCDR (DNICDR, Fecha, TipoPago, Monto) VALUES (@documento, @fecha, @tipoPago, @monto); SELECT last_insert_rowid();",
                    new { documento, fecha = Convert.ToDateTime(fecha).ToString("yyyy-MM-dd"), tipoPago, monto }).ToString();
            }
        }

        public bool RegistrarPDF_CDR(string archivo, int idSolicitud)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns false when no request has that id.
                return cn.Execute("UPDATE SolicitudCDR SET PDF = @archivo WHERE IdSolicitud = @idSolicitud", new { archivo, idSolicitud }) > 0;
            }
        }

        public bool RegistroProductoSolicitud(StockCDR producto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Parameters bind by name to StockCDR properties; IdSolicitud should hold the id
                // returned by GenerarIDSolicitud so the line links to its request.
                return cn.Execute("INSERT INTO SolicitudProductoCDR (IdSolicitud, DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) " +
                    "VALUES (@IdSolicitud, @DNICDR, @IDProducto, @IDPS, @Cantidad, @IDProductoXPais)", producto) > 0;
            }
        }

        public int UnidadPorPresentacionXProducto(string idProducto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Gives 0 for an unknown product, since no row becomes default(int).
                return cn.ExecuteScalar<int>("SELECT UnidadPresentacion FROM Producto WHERE IdProducto = @idProducto", new { idProducto });
            }
        }

        public List<StockCDR> ListarSolicitudesGeneradas(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Newest request first.
                return cn.Query<StockCDR>(Solicitudes + "WHERE s.DNICDR = @documento ORDER BY s.IdSolicitud DESC", new { documento }).ToList();
            }
        }

        public List<StockCDR> ListarSolicitudesPendientes_Voucher(string documento)
        {
            return SolicitudesPendientes(documento, new[] { "10", "11" });
        }

        public List<StockCDR> ListarSolicitudesPendientes_Canje(string documento)
        {
            return SolicitudesPendientes(documento, new[] { "13", "14" });
        }

        /// <summary>A CDR's orders still pending, of the purchase types paid by deposit (10, 11) or by exchange (13, 14), with no voucher yet.</summary>
        private List<StockCDR> SolicitudesPendientes(string documento, string[] tipos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Dapper expands IN @tipos into one parameter per element. Only PENDIENTE requests
                // with no Voucher are listed, oldest first.
                return cn.Query<StockCDR>(Solicitudes + "WHERE s.DNICDR = @documento AND s.Estado = 'PENDIENTE' AND s.TipoPago IN @tipos AND s.Voucher IS NULL ORDER BY s.IdSolicitud",
                    new { documento, tipos }).ToList();
            }
        }

        public List<StockCDR> ListarSolicitudesTotales(string fecha1, string fecha2)
        {
            return SolicitudesPais("01", fecha1, fecha2);
        }

        public List<StockCDR> ListarSolicitudesTotalesBolivia(string fecha1, string fecha2)
        {
            return SolicitudesPais("02", fecha1, fecha2);
        }

        private List<StockCDR> SolicitudesPais(string pais, string fecha1, string fecha2)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // BETWEEN includes both end dates. Filtering on c.paisTienda drops requests whose
                // CDR has no Cliente row, despite the LEFT JOIN.
                return cn.Query<StockCDR>(Solicitudes + "WHERE c.paisTienda = @pais AND s.Fecha BETWEEN @desde AND @hasta ORDER BY s.IdSolicitud",
                    new { pais, desde = Convert.ToDateTime(fecha1).ToString("yyyy-MM-dd"), hasta = Convert.ToDateTime(fecha2).ToString("yyyy-MM-dd") }).ToList();
            }
        }

        public List<StockCDR> ListarProductosxSolicitud(int idSolicitud)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // LEFT JOIN keeps lines whose product is missing from ProductoPais, with null name
                // and image.
                return cn.Query<StockCDR>("SELECT p.IdSolicitud, p.DNICDR, p.IDProducto, p.IDPS, p.Cantidad, p.IDProductoXPais, pp.Nombre AS NombreProducto, pp.Foto AS Imagen " +
                    "FROM SolicitudProductoCDR p LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = p.IDProductoXPais WHERE p.IdSolicitud = @idSolicitud", new { idSolicitud }).ToList();
            }
        }

        public bool EliminarPedidoCDR(int idSolicitud)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The product lines are deleted before the request row they belong to.
                return cn.Execute("DELETE FROM SolicitudProductoCDR WHERE IdSolicitud = @idSolicitud; DELETE FROM SolicitudCDR WHERE IdSolicitud = @idSolicitud", new { idSolicitud }) > 0;
            }
        }

        public bool ActualizarEstadoSolicitud(int idSolicitud, string idop, string saldoLC, string fecha)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Sets APROBADO whatever the current state is. The approval date is stored as
                // given, without the conversion applied to Fecha.
                return cn.Execute("UPDATE SolicitudCDR SET Estado = 'APROBADO', IDOP = @idop, SaldoLC = @saldoLC, FechaAprobacion = @fecha WHERE IdSolicitud = @idSolicitud",
                    new { idSolicitud, idop, saldoLC, fecha }) > 0;
            }
        }

        public double ObtenerPrecioCdrXIDPP(string idProductoXPais, string documento)
        {
            return Precio("precioCDR", idProductoXPais);
        }

        public double ObtenerPrecioXidPP_SD(string idProductoXPais)
        {
            return Precio("PrecioUnitario", idProductoXPais);
        }

        private double Precio(string columna, string idProductoXPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Reads the named price column of the product behind the ProductoPais row; ?? 0
                // gives 0 when the row is missing or the price is null.
                return cn.ExecuteScalar<double?>("SELECT p." + columna + " FROM Producto p JOIN ProductoPais pp ON pp.IdProducto = p.IdProducto WHERE pp.IdProductoxPais = @idProductoXPais",
                    new { idProductoXPais }) ?? 0;
            }
        }
    }
}
