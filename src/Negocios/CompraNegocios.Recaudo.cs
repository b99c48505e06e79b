/*
 * Handles the payment side of purchases: bank queries, payments and reversals for tickets,
 * PagoEfectivo and Tupay notifications, and the queues of paid purchases still to be sent as
 * orders. A bank payment sets Estado 2 at once, and the purchase stays in the bank queue until it
 * gets an IdopPeruShop. PagoEfectivo and Tupay purchases wait at Estado 1 with their payment
 * recorded. ActualizarEstadoPagoEfectivo and ActualizarEstadoTupay move them to 2, and
 * ReestablecerEstadoPagoEfectivo returns them to 1. Each query opens its own connection through
 * Compras or Ejecutar, and the dates written here are the server clock minus two hours.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class CompraNegocios
    {
        // A purchase as the paid purchases' job and the banks read it: its buyer's data from Cliente.
        private const string DatosCompra = "SELECT c.Ticket, c.IdCliente, cl.numeroDoc AS DNICliente, IFNULL(cl.factorComision, '') AS DNIFactorComision, " +
            "IFNULL(cl.patrocinador, '') AS DNIPatrocinador, IFNULL(c.PaqueteSocio, '') AS PaqueteSocio, " +
            "TRIM(IFNULL(cl.nombre, '') || ' ' || IFNULL(cl.apellidoPat, '') || ' ' || IFNULL(cl.apellidoMat, '')) AS NombreCliente, " +
            "IFNULL(cl.direccion, '') AS DireccionCliente, c.Despacho, IFNULL(c.Ruc, '') AS Ruc, c.Comprobante, IFNULL(c.DireccionRUC, '') AS DireccionRUC, " +
            "IFNULL(c.NotaPS, '') AS NotaPS, IFNULL(c.NotaDelivery, '') AS NotaDelivery, c.FechaPago, c.FechaExpiracionRecaudo, c.MontoAPagar, c.TipoCompra, " +
            "c.idTipoCompra, cl.tipoCliente, c.IDP, c.Estado, c.TipoPago, c.IdopPeruShop, c.PuntosTotal, c.PuntosTotalPromo, c.Corazones, c.montoComision";

        /// <summary>
        /// Dapper maps columns to Compra by name, so the aliases in DatosCompra decide which
        /// properties get filled.
        /// </summary>
        private static List<Compra> Compras(string sql, object parametros = null)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Compra>(sql, parametros).ToList();
            }
        }

        /// <summary>
        /// Answers the number of rows changed. Callers that return bool compare it with zero.
        /// </summary>
        private static int Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros);
            }
        }

        /// <summary>
        /// Only tickets with TipoPago '01' are found. Any other ticket gives null, just like an
        /// unknown one, and if several rows match, the first is used.
        /// </summary>
        private static Compra CompraRecaudo(string ticket)
        {
            return Compras(DatosCompra + " FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE c.Ticket = @ticket AND c.TipoPago = '01'", new { ticket }).FirstOrDefault();
        }

        private static List<ConsultaCompraBBVA> Respuesta(string codigo, string descripcion)
        {
            return new List<ConsultaCompraBBVA> { new ConsultaCompraBBVA { codigo = codigo, descripcion = descripcion } };
        }

        /// <summary>
        /// The same list instance is returned to every caller, so callers must not modify it.
        /// </summary>
        private static readonly List<ConsultaCompraBBVA> Correcto = Respuesta("0001", "TRANSACCION REALIZADA CORRECTAMENTE");

        // A collection ticket's debt: 0101 unknown ticket, 3009 nothing left to pay, 0001 its debt can be paid.
        public List<ConsultaCompraBBVA> ValidarTicket_Recaudo(string ticket)
        {
            Compra compra = CompraRecaudo(ticket);
            // Any Estado other than 1, not only 2, answers 3009. Only Estado 1 answers 0001.
            return compra == null ? Respuesta("0101", "NO SE ENCONTRO EL TICKET") : compra.Estado != 1 ? Respuesta("3009", "CLIENTE SIN DEUDAS") : Correcto;
        }

        // Before a payment: 0106 unknown ticket, 3002 already paid.
        public List<ConsultaCompraBBVA> ValidarTicketPagoBBVA(string ticket)
        {
            Compra compra = CompraRecaudo(ticket);
            // Same checks as ValidarTicket_Recaudo, but with the payment step's codes. Any Estado
            // other than 1 answers 3002.
            return compra == null ? Respuesta("0106", "REFERENCIA NO EXISTE") : compra.Estado != 1 ? Respuesta("3002", "LA DEUDA YA FUE PAGADA") : Correcto;
        }

        // Before a reversal: 3014 when the ticket has no collected payment still unsent to the order web service.
        public List<ConsultaCompraBBVA> ValidarTicketExtornoBBVA(string ticket)
        {
            Compra compra = CompraRecaudo(ticket);
            // Three cases are refused: no ticket, a purchase not at Estado 2, or one that already
            // has an IdopPeruShop.
            return compra == null || compra.Estado != 2 || !string.IsNullOrEmpty(compra.IdopPeruShop)
                ? Respuesta("3014", "NO EXISTE REGISTRO DEL PAGO") : Correcto;
        }

        public List<Compra> ListaDatosComprasRecaudo(string ticket)
        {
            // Unlike CompraRecaudo, this has no TipoPago filter, so it finds a ticket of any
            // payment type. An unknown ticket gives an empty list.
            return Compras(DatosCompra + " FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE c.Ticket = @ticket", new { ticket });
        }

        // The bank collected the ticket: the purchase is paid that day (yyyyMMdd) with the bank's operation number.
        public void ActualizaEstadoCompraRecaudo(string ticket)
        {
            // NumOperacion takes the latest successful ASBANC payment (Codigo '00') for the
            // ticket, otherwise the latest BBVA payment, otherwise NULL. The bank's request must
            // therefore be recorded before this runs. Both dates use the clock minus two hours, so
            // at 01:30 FechaPagada is the previous day's yyyyMMdd.
            Ejecutar("UPDATE Compra SET Estado = 2, FechaPagada = @hoy, FechaDeposito = @ahora, NumOperacion = COALESCE(" +
                "(SELECT NumOperacionBanco FROM RequestASBANC WHERE IdConsulta = @ticket AND Tipo = 'PAGO' AND Codigo = '00' ORDER BY IdRequest DESC LIMIT 1), " +
                "(SELECT numeroOperacion FROM RequestBBVA WHERE numeroReferenciaDeuda = @ticket AND Tipo = 'PAGO' ORDER BY IdRequest DESC LIMIT 1)) WHERE Ticket = @ticket",
                new { ticket, hoy = DateTime.Now.AddHours(-2).ToString("yyyyMMdd"), ahora = DateTime.Now.AddHours(-2) });
        }

        // The bank reversed its payment: the purchase waits for its payment again.
        public void ActualizaEstadoCompraExtornoRecaudo(string ticket)
        {
            // FechaDeposito is left as it was. With FechaPagada cleared and Estado back at 1, the
            // purchase leaves the bank queue.
            Ejecutar("UPDATE Compra SET Estado = 1, FechaPagada = NULL, NumOperacion = NULL WHERE Ticket = @ticket", new { ticket });
        }

        public void RegistroRequestBBVA(string codigoOperacion, string numeroOperacion, string fechaOperacion, string horaOperacion, string codigo,
            string numeroReferenciaDeuda, DateTime fecha, string tipo)
        {
            // Rows with Tipo 'PAGO' here are the fallback that ActualizaEstadoCompraRecaudo reads
            // for the operation number.
            Ejecutar("INSERT INTO RequestBBVA (codigoOperacion, numeroOperacion, fechaOperacion, horaOperacion, codigo, numeroReferenciaDeuda, Fecha, Tipo) " +
                "VALUES (@codigoOperacion, @numeroOperacion, @fechaOperacion, @horaOperacion, @codigo, @numeroReferenciaDeuda, @fecha, @tipo)",
                new { codigoOperacion, numeroOperacion, fechaOperacion, horaOperacion, codigo, numeroReferenciaDeuda, fecha, tipo });
        }

        // Records an ASBANC call; answers its id.
        public string RegistroRequestASBANC(string numOperacionBanco, string fecha, string hora, string canalPago, string formaPago, string codigoBanco,
            string idConsulta, string tipo, string codigo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // last_insert_rowid runs on the same connection as the insert, so it gives this
                // row's id, which is returned as decimal text.
                return cn.ExecuteScalar<long>("INSERT INTO RequestASBANC (NumOperacionBanco, Fecha, Hora, CanalPago, FormaPago, CodigoBanco, IdConsulta, Tipo, Codigo) " +
                    "VALUES (@numOperacionBanco, @fecha, @hora, @canalPago, @formaPago, @codigoBanco, @idConsulta, @tipo, @codigo); SELECT last_insert_rowid()",
                    new { numOperacionBanco, fecha, hora, canalPago, formaPago, codigoBanco, idConsulta, tipo, codigo }).ToString();
            }
        }

        // PagoEfectivo notified the payment of a partner's CIP.
        public bool ActualizarDatosCompraPE(string cip, string fechaPagada, string numOperacion)
        {
            // Answers false when no row has that CIP. Setting FechaPagada is what puts the
            // purchase into ListaCompraDatosPagoEfectivoPendiente.
            return Ejecutar("UPDATE DatosPagoEfectivo SET FechaPagada = @fechaPagada, NumOperacion = @numOperacion WHERE CIP = @cip", new { cip, fechaPagada, numOperacion }) > 0;
        }

        // How many partners' purchases (SOCIOS) and CDR orders (YW) a Tupay deposit belongs to.
        public List<CountDepositID> GetAllCountDepositID(int depositId)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Each COUNT without GROUP BY yields exactly one row, so the answer has two rows,
                // with 0 for a table that has no match.
                return cn.Query<CountDepositID>("SELECT 'SOCIOS' AS TipoConsulta, COUNT(Ticket) AS Cantidad FROM DatosTupay WHERE DepositID = @depositId " +
                    "UNION ALL SELECT 'YW', COUNT(*) FROM DatosTupay_CDR WHERE DepositID = @depositId", new { depositId }).ToList();
            }
        }

        private static void ActualizarTupay(DatosTupay datos, string tabla)
        {
            // The table name is spliced into the SQL and comes only from the two methods below.
            // Only DatosTupay gets FechaPagada, and every row with that DepositID is updated.
            Ejecutar("UPDATE " + tabla + " SET FechaNotificacion = @FechaNotificacion, Status = @Status, Estado = @Estado, PaymentMethod = @PaymentMethod, " +
                "PaymentType = @PaymentType" + (tabla == "DatosTupay" ? ", FechaPagada = @fechaPagada" : "") + " WHERE DepositID = @DepositID",
                new { datos.FechaNotificacion, datos.Status, datos.Estado, datos.PaymentMethod, datos.PaymentType, datos.DepositID, fechaPagada = DateTime.Now.AddHours(-2).ToString("yyyyMMdd") });
        }

        public void ActualizarDatosTupay(DatosTupay datos)
        {
            ActualizarTupay(datos, "DatosTupay");
        }

        public void ActualizarDatosTupay_YW(DatosTupay datos)
        {
            ActualizarTupay(datos, "DatosTupay_CDR");
        }

        // The paid purchases the job sends to the order web service: unsent, paid through PagoEfectivo, a bank or Tupay.
        private const string SinEnviar = " AND IFNULL(c.IdopPeruShop, '') = ''";

        public List<Compra> ListaCompraDatosPagoEfectivoPendiente()
        {
            // A PagoEfectivo purchase becomes due once its CIP's FechaPagada is set while the
            // purchase is still at Estado 1 and has no order id.
            return Compras(DatosCompra + ", d.CIP, d.FechaPagada, d.NumOperacion FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente " +
                "JOIN DatosPagoEfectivo d ON d.Ticket = c.Ticket WHERE d.FechaPagada IS NOT NULL AND c.Estado = 1" + SinEnviar);
        }

        public List<Compra> ListaCompraDatosRecaudoPendiente()
        {
            // The bank queue requires Estado 2, which ActualizaEstadoCompraRecaudo sets, and a
            // FechaPagada. A missing operation number comes back as ''.
            return Compras(DatosCompra + ", c.FechaPagada, IFNULL(c.NumOperacion, '') AS NumOperacion FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente " +
                "WHERE c.TipoPago = '01' AND c.Estado = 2 AND c.FechaPagada IS NOT NULL" + SinEnviar);
        }

        public List<Compra> ListaCompraDatosTupayPendiente()
        {
            // A Tupay purchase becomes due when its deposit's Status is COMPLETED and the purchase
            // is still at Estado 1. The deposit id is carried as text in Codigo_Tupay.
            return Compras(DatosCompra + ", CAST(t.DepositID AS TEXT) AS Codigo_Tupay, t.FechaPagada, '' AS NumOperacion FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente " +
                "JOIN DatosTupay t ON t.Ticket = c.Ticket WHERE t.Status = 'COMPLETED' AND c.Estado = 1" + SinEnviar);
        }

        private static bool Estado(string ticket, int estado)
        {
            // Answers false when no purchase has the ticket.
            return Ejecutar("UPDATE Compra SET Estado = @estado WHERE Ticket = @ticket", new { ticket, estado }) > 0;
        }

        public bool ActualizarEstadoPagoEfectivo(string ticket)
        {
            // Setting Estado 2 takes the purchase out of the PagoEfectivo queue, which requires
            // Estado 1.
            return Estado(ticket, 2);
        }

        public void ActualizarEstadoTupay(string ticket)
        {
            // Does the same for the Tupay queue. The result of the update is discarded.
            Estado(ticket, 2);
        }

        // The order web service gave no order number: a PagoEfectivo or Tupay purchase goes back to its queue (a bank's stays in its own);
        // one whose order was already sent keeps its state.
        public bool ReestablecerEstadoPagoEfectivo(string ticket)
        {
            // A NULL TipoPago makes the <> test unknown, so such a purchase is not reset either.
            return Ejecutar("UPDATE Compra SET Estado = 1 WHERE Ticket = @ticket AND TipoPago <> '01' AND IFNULL(IdopPeruShop, '') = ''", new { ticket }) > 0;
        }

        public void ActualizarFecha_Envio_PS(string ticket, DateTime fecha)
        {
            Ejecutar("UPDATE Compra SET FechaEnvioPS = @fecha WHERE Ticket = @ticket", new { ticket, fecha });
        }

        public bool ActualizarIdopYEstadoCompra(string ticket, string idop)
        {
            // Storing the id and Estado 2 together takes the purchase out of every pending queue,
            // through SinEnviar.
            return Ejecutar("UPDATE Compra SET IdopPeruShop = @idop, Estado = 2 WHERE Ticket = @ticket", new { ticket, idop }) > 0;
        }

        public Compra DatosPuntosYMontosCompra(string ticket)
        {
            // Only these columns are filled. Answers null when the ticket is unknown.
            return Compras("SELECT Ticket, PuntosTotal, PuntosTotalPromo, Corazones, montoComision, MontoAPagar FROM Compra WHERE Ticket = @ticket", new { ticket }).FirstOrDefault();
        }

        // The delivery address of a purchase, as the order's note carries it.
        public Delivery GetDataDeliveryForNote(string ticket)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Without a delivery row, this returns a Delivery with an empty note rather than
                // null. If there are several rows, the first is used.
                return cn.Query<Delivery>("SELECT TRIM(IFNULL(Direccion, '') || ' ' || IFNULL(Referencia, '')) AS aditionalNote FROM DataDelivery WHERE Ticket = @ticket",
                    new { ticket }).FirstOrDefault() ?? new Delivery { aditionalNote = "" };
            }
        }

        // Whether the paid purchases' job is running.
        public bool ObtenerEstadoTareaCompras()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // No row reads as null and so as not running. Only a stored 1 counts as running.
                return cn.ExecuteScalar<long?>("SELECT Estado FROM EstadoTarea WHERE Tarea = 'COMPRAS'") == 1;
            }
        }

        public void ActualizarEstadoTareaCompras(bool estado)
        {
            // ObtenerEstadoTareaCompras reads this value back and treats only 1 as running.
            Ejecutar("INSERT OR REPLACE INTO EstadoTarea (Tarea, Estado) VALUES ('COMPRAS', @estado)", new { estado });
        }
    }
}
