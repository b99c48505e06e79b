/*
 * Serves the checkout: totals what a partner paid over the two previous periods, checks an e-mail
 * address and that a ticket belongs to the partner, writes a purchase's delivery row and lists
 * card-paid purchases with their products. Delivery rows are keyed by Ticket:
 * RegistroDireccionDelivery inserts one, SaveDataDeliveryTicket updates or creates it, and
 * ListarComprasxIdPago reads its Direccion back.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace Negocios
{
    // Checkout (DetalleDeCompra, CompraVisaNet): a purchase's checks, its delivery rows and its card payment.
    public partial class CompraNegocios
    {
        // Paid over the two periods before the current one, as the insurance rule counts it.
        public double MontoComprasPeriodo(string idCliente)
        {
            // The sum runs from the first bound of the range two periods back to the second bound
            // of the range one period back, so both periods count as one span.
            DateTime[] anterior = RangoPeriodo(1, out _), antepasado = RangoPeriodo(2, out _);
            return SumaPagada("MontoAPagar", idCliente, antepasado[0], anterior[1]);
        }

        public bool ConfirmarCorreo(string correo)
        {
            try
            {
                return new MailAddress(correo).Address == correo && correo.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // 1 when the ticket is a purchase of the partner.
        public int CantidadTicket_DPE(string ticket, string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A count, so 0 when the ticket is unknown or another partner's, and above 1 if
                // the ticket repeats for this partner.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Compra WHERE Ticket = @ticket AND IdCliente = @idCliente", new { ticket, idCliente });
            }
        }

        public bool RegistroDireccionDelivery(Compra.DirectionDelivery direccion)
        {
            return Ejecutar("INSERT INTO DataDelivery (Ticket, Direccion, Referencia) VALUES (@Ticket, @Direccion, @Referencia)", direccion) > 0;
        }

        // The recipient and address of the purchase's delivery: its row if RegistroDireccionDelivery wrote one, else a new one.
        public bool SaveDataDeliveryTicket(DataDelivery datos)
        {
            const string columnas = "PaisId = @PaisId, DepartamentoId = @DepartamentoId, ProvinciaId = @ProvinciaId, DistritoId = @DistritoId, Direccion = @Direccion, " +
                "Referencia = @Refererencia, Nombres_ApellidosDestinatario = @Nombres_ApellidosDestinatario, DocumentoDestinatario = @DocumentoDestinatario, " +
                "CelularDestinatario = @CelularDestinatario";
            // The update runs first; only when it matches no row is a bare row inserted and the
            // same update run on it in one batch.
            return Ejecutar("UPDATE DataDelivery SET " + columnas + " WHERE Ticket = @Ticket", datos) > 0 ||
                Ejecutar("INSERT INTO DataDelivery (Ticket) VALUES (@Ticket); UPDATE DataDelivery SET " + columnas + " WHERE Ticket = @Ticket", datos) > 0;
        }

        // The purchases paid by card under one payment id, with the buyer and the products.
        public List<DatosPedidosVisaNet> ListarComprasxIdPago(string idPago)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The phone is the mobile unless it is null or empty; the address prefers the
                // delivery row over the client's own. The LEFT JOIN keeps purchases whose client
                // is missing.
                var pedidos = cn.Query<DatosPedidosVisaNet>("SELECT c.Despacho, IFNULL(NULLIF(cl.celular, ''), cl.telefono) AS Telefono, " +
                    "IFNULL((SELECT d.Direccion FROM DataDelivery d WHERE d.Ticket = c.Ticket), cl.direccion) AS Direccion, c.Ticket AS IdPedido, c.CardS AS NumTarjeta, " +
                    "c.Transaction_Date AS FechaHora, c.AMOUNT AS Importe, TRIM(IFNULL(cl.nombre, '') || ' ' || IFNULL(cl.apellidoPat, '')) AS TarjetaHabiente, " +
                    "c.ACTION_DESCRIPTION AS CodigoAccion FROM Compra c LEFT JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE c.IdPago = @idPago ORDER BY c.Ticket",
                    new { idPago }).ToList();
                foreach (var pedido in pedidos)
                {
                    // The purchase itself is the parameter object, so @IdPedido binds its
                    // IdPedido, which holds the Ticket; a product missing from ProductoPais shows
                    // its code.
                    pedido.Productos = cn.Query<DatosPedidosVisaNet.ListProductos>("SELECT IFNULL(pp.Nombre, d.CodigoProductoDC) AS Descripcion FROM DetalleCompra d " +
                        "LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = d.CodigoProductoDC WHERE d.Ticket = @IdPedido ORDER BY d.IdDetalle", pedido).ToList();
                }
                return pedidos;
            }
        }
    }
}
