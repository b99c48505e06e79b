using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Sales administration: the purchase report, call-centre orders (idTipoCompra 28) and QR-paid orders (a DatosQR row).
    public partial class CompraNegocios
    {
        // The columns a purchase is registered with, as Compra names them (its buyer goes to IdCliente from CodCliente).
        private static readonly string[] ColumnasCompra = { "Ticket", "DireccionRUC", "IdopPeruShop", "Cantidad", "MontoTotal", "PuntosTotal", "Corazones",
            "PuntosTotalPromo", "MontoAPagar", "FechaPago", "FechaStock", "FechaExpiracionRecaudo", "FechaDeposito", "Estado", "TipoPago", "idTipoCompra",
            "TipoCompra", "DepositoTotal", "DepositoFraccionado", "Despacho", "montoComision", "montoComisionCI", "IdPromo", "cantPromo", "cantRegalo",
            "puntosGastados", "IdPago", "Transaction_Date", "Merchant", "Id_Unico", "Transaction_ID", "CardS", "Aauthorization_Code", "AMOUNT", "CURRENCY",
            "BRAND", "STATUSS", "ACTION_DESCRIPTION", "NotaDelivery", "NotaPS", "Comprobante", "Ruc", "PaqueteSocio", "PaquetePosterior", "IDP" };

        // A purchase as the sales pages list it: DatosCompra, its amounts, card brand and last PagoEfectivo CIP.
        private const string Listado = DatosCompra + ", c.Cantidad, c.MontoTotal, IFNULL(c.BRAND, '') AS BRAND, " +
            "IFNULL((SELECT p.CIP FROM DatosPagoEfectivo p WHERE p.Ticket = c.Ticket ORDER BY p.rowid DESC LIMIT 1), '') AS CIP " +
            "FROM Compra c LEFT JOIN Cliente cl ON cl.idCliente = c.IdCliente ";

        private const string Call = "WHERE c.idTipoCompra = '28' ";
        private const string QR = "WHERE EXISTS (SELECT 1 FROM DatosQR q WHERE q.Ticket = c.Ticket) ";

        // Purchases paid from the first date to the whole last day (dates as the site writes them, dd/MM/yyyy).
        private static List<Compra> ComprasEntre(string filtro, string fecha1, string fecha2)
        {
            return Compras(Listado + filtro + "AND c.FechaPago >= @desde AND c.FechaPago < @hasta ORDER BY c.FechaPago DESC",
                new { desde = Convert.ToDateTime(fecha1).Date, hasta = Convert.ToDateTime(fecha2).Date.AddDays(1) });
        }

        public List<Compra> ListaComprasGeneral()
        {
            return Compras(Listado + "ORDER BY c.FechaPago DESC");
        }

        public List<Compra> ListaComprasGeneralFiltrado(string fecha1, string fecha2)
        {
            return ComprasEntre("WHERE 1 ", fecha1, fecha2);
        }

        public List<Compra> ListaComprasCall()
        {
            return Compras(Listado + Call + "ORDER BY c.FechaPago DESC");
        }

        public List<Compra> ListaComprasCallFiltrado(string fecha1, string fecha2)
        {
            return ComprasEntre(Call, fecha1, fecha2);
        }

        public List<Compra> ListaComprasQR()
        {
            return Compras(Listado + QR + "ORDER BY c.FechaPago DESC");
        }

        public List<Compra> ListaComprasQR_Filtrado(string fecha1, string fecha2)
        {
            return ComprasEntre(QR, fecha1, fecha2);
        }

        public List<Compra> ListaCompraDatosxTicket(string ticket)
        {
            return Compras(Listado + "WHERE c.Ticket = @ticket", new { ticket });
        }

        // The products of a purchase and the store they were taken from, to put its stock back.
        public List<Compra> ListarProductosxTicket(string ticket)
        {
            return Compras("SELECT c.Ticket, c.Despacho, d.CodigoProductoDC AS IdProductoPais, d.Cantidad FROM DetalleCompra d " +
                "JOIN Compra c ON c.Ticket = d.Ticket WHERE d.Ticket = @ticket ORDER BY d.IdDetalle", new { ticket });
        }

        // Registers a purchase and its products under a new ticket ("T" and a number never given before, so that a paid CIP's
        // transactionCode is not taken for a CDR order's number), which it answers. A product's order-service
        // id and line come from ProductoPais and Producto when the cart does not carry them.
        public string RegistrarCompraAndDetalle(Compra compra, List<ProductoCarrito> productos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                compra.Ticket = "T" + cn.ExecuteScalar<long>("INSERT INTO NumeroTicket DEFAULT VALUES; SELECT 100000 + last_insert_rowid()", null, tx);
                cn.Execute("INSERT INTO Compra (IdCliente, " + string.Join(", ", ColumnasCompra) + ") VALUES (@CodCliente, @" + string.Join(", @", ColumnasCompra) + ")", compra, tx);
                foreach (var p in productos)
                {
                    cn.Execute("INSERT INTO DetalleCompra (Ticket, CodigoProductoDC, IdProductoPeruShop, Cantidad, CantiPS, PrecioUnitario, PrecioPS, SubTotal, Puntos, " +
                        "PuntosPromocion, Corazones, LineaSend) SELECT @Ticket, @Codigo, IFNULL(NULLIF(@IdProdPeruShop, ''), pp.IdProductoPeruShop), @Cantidad, @cantidadPeruShop, " +
                        "@PrecioUnitario, @montoSend, @SubTotal, @Puntos, @PuntosPromocion, @Corazones, pr.Linea FROM (SELECT 1) LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = @Codigo " +
                        "LEFT JOIN Producto pr ON pr.IdProducto = pp.IdProducto",
                        new { compra.Ticket, p.Codigo, p.IdProdPeruShop, p.Cantidad, p.cantidadPeruShop, p.PrecioUnitario, p.montoSend, p.SubTotal, p.Puntos, p.PuntosPromocion, p.Corazones }, tx);
                }
                tx.Commit();
                return compra.Ticket;
            }
        }

        public List<Compra.NuevoCIP> ListaDatosNuevoCIP(string ticket)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Compra.NuevoCIP>("SELECT c.MontoAPagar, cl.correo AS Correo, c.IdCliente, cl.nombre AS Nombres, " +
                    "TRIM(IFNULL(cl.apellidoPat, '') || ' ' || IFNULL(cl.apellidoMat, '')) AS Apellidos, cl.numeroDoc AS Documento " +
                    "FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE c.Ticket = @ticket", new { ticket }).ToList();
            }
        }

        // A CIP of the purchase; without a buyer given, the purchase's own.
        public bool RegistroDatosPagoEfectivo(DatosPagoEfectivo datos)
        {
            return Ejecutar("INSERT INTO DatosPagoEfectivo (Ticket, IdCliente, FechaCreacion, FechaExpiracion, CIP, Monto, CodeStatus) VALUES (@Ticket, " +
                "IFNULL(@IdCliente, (SELECT IdCliente FROM Compra WHERE Ticket = @Ticket)), @FechaCreacion, @FechaExpiracion, @CIP, @Monto, @CodeStatus)", datos) > 0;
        }

        // The purchase's new CIP replaces the one it had (registered when it had none).
        public bool ActualizarDatosPagoEfectivo(DatosPagoEfectivo datos)
        {
            return Ejecutar("UPDATE DatosPagoEfectivo SET FechaCreacion = @FechaCreacion, FechaExpiracion = @FechaExpiracion, CIP = @CIP, Monto = @Monto, " +
                "CodeStatus = @CodeStatus, FechaPagada = NULL, NumOperacion = NULL WHERE Ticket = @Ticket", datos) > 0 || RegistroDatosPagoEfectivo(datos);
        }

        private const string DatosCall = "Ticket, Nombres, Apellidos, Celular, Correo, Tipo_Documento, Documento, Direccion, Referencia, Latitud, Longitud, Doc_Comprobante, Tipo_Comprobante, Tipo_Pago";

        public bool RegistroDatosPedidoCall(Cliente.DatosDeliveryCall datos)
        {
            return Ejecutar("INSERT INTO DatosPedidoCall (" + DatosCall + ") VALUES (@" + DatosCall.Replace(", ", ", @") + ")", datos) > 0;
        }

        public bool ActualizarDatosPedidoCall(Cliente.DatosDeliveryCall datos)
        {
            return Ejecutar("UPDATE DatosPedidoCall SET " + string.Join(", ", DatosCall.Split(new[] { ", " }, StringSplitOptions.None).Skip(1).Select(c => c + " = @" + c)) +
                " WHERE Ticket = @Ticket", datos) > 0;
        }

        // A call-centre order goes with its customer's data and its products.
        public bool EliminarCompraCall(string ticket)
        {
            Ejecutar("DELETE FROM DatosPedidoCall WHERE Ticket = @ticket; DELETE FROM DetalleCompra WHERE Ticket = @ticket", new { ticket });
            return EliminarCompraCliente(ticket);
        }
    }
}
