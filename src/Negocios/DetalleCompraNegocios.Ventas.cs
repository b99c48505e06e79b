/*
 * Reads and edits purchases through two helpers that each open a connection for one statement. The
 * combo lists come from distinct non-null values already stored in Compra, so an option shows up
 * only once some purchase holds it.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Negocios
{
    // Sales administration: a purchase's products, its header as the administrator edits it, and its customer's data.
    public partial class DetalleCompraNegocios
    {
        /// <summary>
        /// Builds the whole list before the connection is disposed; parametros stays null for
        /// queries without parameters.
        /// </summary>
        private static List<T> Lista<T>(string sql, object parametros = null)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<T>(sql, parametros).ToList();
            }
        }

        /// <summary>
        /// True only when at least one row changed, so an unknown ticket gives false.
        /// </summary>
        private static bool Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros) > 0;
            }
        }

        /// <summary>
        /// Lines come in IdDetalle order; a product code missing from ProductoPais still gives a
        /// line, with an empty NombreProducto.
        /// </summary>
        public List<DetalleCompra> ListaDetalleCompraGeneral(string ticket)
        {
            return Lista<DetalleCompra>("SELECT d.Ticket, d.CodigoProductoDC, d.IdProductoPeruShop, IFNULL(pp.Nombre, '') AS NombreProducto, d.Cantidad, d.CantiPS, " +
                "d.PrecioUnitario, d.PrecioPS, d.SubTotal FROM DetalleCompra d LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = d.CodigoProductoDC " +
                "WHERE d.Ticket = @ticket ORDER BY d.IdDetalle", new { ticket });
        }

        /// <summary>
        /// Returns exactly the rows of ListaDetalleCompraGeneral.
        /// </summary>
        public List<DetalleCompra> ListaDetalleCompraGeneral_Modal(string ticket)
        {
            return ListaDetalleCompraGeneral(ticket);
        }

        // The edit's combos: the purchase types, payment types, stores and states the purchases hold.
        public List<DetalleCompra> ListaTipoCompraDetalle()
        {
            // DISTINCT covers the id and name together, so one id stored under two names gives two
            // entries.
            return Lista<DetalleCompra>("SELECT DISTINCT idTipoCompra, TipoCompra AS nombreTipoCom FROM Compra WHERE idTipoCompra IS NOT NULL ORDER BY idTipoCompra");
        }

        public List<DetalleCompra> ListaTipoPagoDetalle()
        {
            return Lista<DetalleCompra>("SELECT DISTINCT TipoPago AS idTipoPago FROM Compra WHERE TipoPago IS NOT NULL ORDER BY TipoPago");
        }

        public List<DetalleCompra> ListaDespachoDetalle()
        {
            return Lista<DetalleCompra>("SELECT DISTINCT Despacho AS idDespacho FROM Compra WHERE Despacho IS NOT NULL ORDER BY Despacho");
        }

        public List<DetalleCompra> ListaEstadoDetalle()
        {
            return Lista<DetalleCompra>("SELECT DISTINCT Estado AS idEstado FROM Compra WHERE Estado IS NOT NULL ORDER BY Estado");
        }

        // The administrator's edit of a purchase's header (FechaCOM yyyy/MM/dd, the day it was paid).
        public bool ActualizarCompraDetalle(DetalleCompra d)
        {
            // ParseExact throws a FormatException on any other date shape before the update runs,
            // and the parsed date has midnight as its time.
            return Ejecutar("UPDATE Compra SET MontoAPagar = @MontoPagarCOM, montoComision = @MontoComisionCOM, PuntosTotal = @PuntosTotalCOM, MontoTotal = @MontoTotalCOM, " +
                "FechaPago = @fecha, Cantidad = @CantidadCOM, IdopPeruShop = @IdopCOM, idTipoCompra = @idTipoCompra, TipoCompra = @nombreTipoCom, TipoPago = @idTipoPago, " +
                "Estado = @idEstado, Despacho = @idDespacho WHERE Ticket = @TicketCOM",
                new { d.MontoPagarCOM, d.MontoComisionCOM, d.PuntosTotalCOM, d.MontoTotalCOM, fecha = DateTime.ParseExact(d.FechaCOM, "yyyy/MM/dd", CultureInfo.CurrentCulture),
                    d.CantidadCOM, d.IdopCOM, d.idTipoCompra, d.nombreTipoCom, d.idTipoPago, d.idEstado, d.idDespacho, d.TicketCOM });
        }

        // A purchase returned from the order web service: it has no order number any more, so that it can be sent again.
        public bool ActualizarCompraDetalle(string ticket)
        {
            // Blanks the order number and clears FechaEnvioPS; false when no purchase has the
            // ticket.
            return Ejecutar("UPDATE Compra SET IdopPeruShop = '', FechaEnvioPS = NULL WHERE Ticket = @ticket", new { ticket });
        }

        public List<Cliente.DatosDeliveryCall> ListaDetalleDatosCall(string ticket)
        {
            // Each row carries the purchase's MontoAPagar as MontoCompra; a ticket without call
            // data gives an empty list.
            return Lista<Cliente.DatosDeliveryCall>("SELECT d.*, c.MontoAPagar AS MontoCompra FROM DatosPedidoCall d JOIN Compra c ON c.Ticket = d.Ticket WHERE d.Ticket = @ticket",
                new { ticket });
        }

        public List<Compra.DetalleQR> ListaDetalleDatosQR(string ticket)
        {
            // Empty for a purchase with no DatosQR row.
            return Lista<Compra.DetalleQR>("SELECT * FROM DatosQR WHERE Ticket = @ticket", new { ticket });
        }
    }
}
