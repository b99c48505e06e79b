/*
 * Runs scheduled batch jobs as web methods. Pending paid purchases become order ids (idop), and
 * each success then drives points, commissions, discounts and a confirmation mail. Paid CDR stock
 * requests become either stock increases or credit lines for a period. Other jobs recalculate
 * individual ranks, copy unilevel commissions into mirror columns per period, and return stock
 * held by expired CDR orders. The purchase job and the individual rank job each guard themselves
 * with a stored task flag: it is set to true before work and cleared when the job ends or fails,
 * so a call that finds it set does nothing. Every web method returns a fixed status string, never
 * a count.
 */
using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace MelroNia
{
    public partial class Autocompletado : System.Web.Services.WebService
    {
        /// <summary>
        /// Processes the three pending lists in a fixed order: cash payments, then recaudo, then
        /// Tupay. For each purchase it reads the detail lines, builds a note, requests an idop and
        /// records the send time. With a non-empty idop it runs the success chain; otherwise it
        /// restores the purchase state and logs the failure. Returns "2xx" whether or not work ran.
        /// </summary>
        [WebMethod]
        public string ObtenerIDOP_Puntos_Comision(string prueba)
        {
            // The flag lives in the data store and acts as the job's lock. While it reads true,
            // the call skips all work and still returns "2xx".
            bool TareaCompras = CompraNegocios.getInstance().ObtenerEstadoTareaCompras();
            if (!TareaCompras)
            {
                // Set before the lists are read so a concurrent trigger sees the job as running.
                // The per-item failure branches and exception handlers below clear it again, and
                // so does the end of the method. The failure branches clear it but let the loop go
                // on.
                CompraNegocios.getInstance().ActualizarEstadoTareaCompras(true);

                // All three lists are read up front, so purchases that become pending while the
                // job runs wait for the next call.
                List<Compra> list_compra_pe = CompraNegocios.getInstance().ListaCompraDatosPagoEfectivoPendiente();
                List<Compra> list_compra_rec = CompraNegocios.getInstance().ListaCompraDatosRecaudoPendiente();
                List<Compra> list_compra_tupay = CompraNegocios.getInstance().ListaCompraDatosTupayPendiente();

                // Cash-payment purchases: each gets its payment state marked first, and its CIP is
                // sent as the payment reference.
                foreach (var item in list_compra_pe)
                {
                    // An exception for one purchase restores that purchase's payment state, logs
                    // the exception text under the fixed document value and clears the task flag.
                    // It is then rethrown, which ends the whole call, so the remaining purchases
                    // in this list and in the later lists wait for the next run.
                    try
                    {
                        List<DetalleCompra> list_detalle = DetalleCompraNegocios.getInstance().ListaDetalleCompraDelCliente(item.Ticket);
                        // The mark is made before the idop is requested;
                        // ReestablecerEstadoPagoEfectivo in both failure paths undoes it.
                        bool resultUpdate = CompraNegocios.getInstance().ActualizarEstadoPagoEfectivo(item.Ticket);

                        // Only the text after the first 12 characters is used below; a
                        // 20-character value yields its last 8 characters. A value shorter than 12
                        // characters makes Substring throw, which lands in the catch block.
                        string PaqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(item.DNICliente);
                        // "VD" is passed as the last argument to ObtenerIdopCompra only for client
                        // type "11"; every other type passes an empty string.
                        string cadena = item.tipoCliente == "11" ? "VD" : "";
                        // Delivery data is looked up only for client type "11" or the delivery
                        // dispatch value. Otherwise an empty Delivery is used and the alias stays
                        // empty, so the lookup is skipped for ordinary purchases.
                        var DeliveryData = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? CompraNegocios.getInstance().GetDataDeliveryForNote(item.Ticket) : new Delivery();
                        string alias_delivery = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? DeliveryData.aditionalNote : "";

                        // Yields "Ticket: <ticket> <package tail> - <NotaPS> - <dd/MM/yyyy>
                        // <alias>". Substring(0, 10) keeps the whole ten-character date. With no
                        // alias the note ends in a space.
                        string notaped = "Ticket: " + item.Ticket + " " + PaqueteSocio.Substring(12, PaqueteSocio.Length - 12) + " - " + item.NotaPS + " - " + item.FechaPago.ToString("dd/MM/yyyy").Substring(0, 10) + " " + alias_delivery + "";

                        // The three empty strings and the empty idMove are fixed for this channel;
                        // the recaudo loop passes a computed idMove in that position.
                        string idop = ObtenerIdopCompra(item.DNICliente, item.Despacho, item.NombreCliente, item.DireccionCliente, notaped, "", "", "", list_detalle, item.Ruc, item.Comprobante, item.CIP, item.DireccionRUC, "", cadena);

                        // Recorded before the idop is checked, so failed attempts also get a send
                        // time. Like every timestamp in this job, it is the server clock shifted
                        // back two hours.
                        CompraNegocios.getInstance().ActualizarFecha_Envio_PS(item.Ticket, DateTime.Now.AddHours(-2));

                        // An empty or null idop means the order was not created, and none of the
                        // points, commission or mail steps run for this purchase.
                        if (idop != "" && idop != null)
                        {
                            // Success chain order: CDR line commissions, then storing the idop and
                            // purchase state. The points and amounts are then reread, followed by
                            // discounts, points, commissions, the upgrade discount and finally the
                            // mail.
                            Comisiones_Linea_CDR(list_detalle, item.Despacho, item.FechaPago);

                            bool resultUpdateIDOP = CompraNegocios.getInstance().ActualizarIdopYEstadoCompra(item.Ticket, idop);
                            // Read after ActualizarIdopYEstadoCompra so that points and
                            // commissions use the stored figures of the purchase rather than the
                            // list row.
                            Compra datos_compra = CompraNegocios.getInstance().DatosPuntosYMontosCompra(item.Ticket);

                            ClienteLN.getInstance().ActualizarDescuentoYPreregistro(item.IdCliente, item.idTipoCompra);
                            // Trim on the three document values and PaqueteSocio throws if any is
                            // null; that ends up in the catch block after the idop has already
                            // been stored.
                            actualizarPuntos(item.DNICliente.Trim(), item.DNIFactorComision.Trim(), item.DNIPatrocinador.Trim(), item.PaqueteSocio.Trim(), datos_compra, item.FechaPago, item.IdCliente);
                            actualizarComisiones(item.DNICliente, item.DNIFactorComision, item.DNIPatrocinador, item.PaqueteSocio, datos_compra, item.FechaPago, item.idTipoCompra,
                                item.tipoCliente, item.IDP);

                            ClienteLN.getInstance().ActualizarDescuentoUpgrade(item.IdCliente, item.idTipoCompra);

                            // Date and amount go through Convert.ToString, so their text follows
                            // the current culture. The cash loop passes its delivery note and CIP,
                            // which the other two loops leave empty.
                            bool resultmailConfirmation = SendMailPE(item.DNICliente, item.Despacho, Convert.ToString(item.FechaPago), Convert.ToString(item.MontoAPagar), item.NotaDelivery, idop,
                                item.NombreCliente, item.CIP, item.FechaPagada, item.NumOperacion, item.Comprobante + " " + item.Ruc, item.NotaPS);
                        }
                        else
                        {
                            // Failure branch: the payment mark is undone and a "Consulta RUC"
                            // failure is logged against the ticket. The flag is cleared, and the
                            // loop carries on with the next purchase.
                            bool ReestableceEstadoCompra = CompraNegocios.getInstance().ReestablecerEstadoPagoEfectivo(item.Ticket);
                            bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2),
                                "Error Sistema" + item.Ticket, "Falla en sistema de Consulta RUC");
                            CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        }
                    }
                    catch (Exception e)
                    {
                        // The purchase is restored before logging so the next run picks it up
                        // again even if logging fails.
                        bool ReestableceEstadoCompra = CompraNegocios.getInstance().ReestablecerEstadoPagoEfectivo(item.Ticket);
                        bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema" + item.Ticket, Convert.ToString(e));
                        CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        throw e;
                    }
                }

                //Recaudo
                foreach (var item in list_compra_rec)
                {
                    // This handler only logs, clears the flag and rethrows; no payment mark was
                    // made in this loop before the failure point.
                    try
                    {
                        List<DetalleCompra> list_detalle = DetalleCompraNegocios.getInstance().ListaDetalleCompraDelCliente(item.Ticket);

                        // FechaPagada is expected as eight digits with the year first; "12345678"
                        // becomes "1234/56/78". A shorter value throws into the catch block.
                        string FechaPagada = item.FechaPagada.Substring(0, 4) + "/" + item.FechaPagada.Substring(4, 2) + "/" + item.FechaPagada.Substring(6, 2);

                        string PaqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(item.DNICliente);

                        var DeliveryData = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? CompraNegocios.getInstance().GetDataDeliveryForNote(item.Ticket) : new Delivery();
                        string alias_delivery = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? DeliveryData.aditionalNote : "";

                        // Same note as the cash loop but without the "Ticket:" prefix.
                        string notaped = PaqueteSocio.Substring(12, PaqueteSocio.Length - 12) + " - " + item.NotaPS + " - " + item.FechaPago.ToString("dd/MM/yyyy").Substring(0, 10) + " " + alias_delivery + "";

                        // Requested for every recaudo purchase, even those whose dispatch skips
                        // the idop request below.
                        string idMove = ObtenerIdMove(item.NumOperacion, FechaPagada, item.MontoAPagar.ToString(), item.Despacho);

                        string cadena = item.tipoCliente == "11" ? "VD" : "";
                        // For any dispatch other than the delivery and direct-sale values, no
                        // order is requested and the fixed "123456" becomes the idop. The success
                        // chain then runs and stores that value. Only those two dispatches send
                        // the note, detail lines and idMove to ObtenerIdopCompra.
                        var idop = (item.Despacho != "DeliveryCovina"
                             && item.Despacho != "VtaDirectaCovina")
                            ? "123456" : ObtenerIdopCompra(item.DNICliente, item.Despacho,
                            item.NombreCliente, item.DireccionCliente, notaped, "", "", "", list_detalle,
                            item.Ruc, item.Comprobante, item.NumOperacion, item.DireccionRUC, idMove, cadena);

                        // Send time is stored regardless of which idop path was taken.
                        CompraNegocios.getInstance().ActualizarFecha_Envio_PS(item.Ticket, DateTime.Now.AddHours(-2));

                        // Only reachable as false when ObtenerIdopCompra was called and returned
                        // empty or null.
                        if (idop != "" && idop != null)
                        {
                            // Same success chain as the cash loop, in the same order.
                            Comisiones_Linea_CDR(list_detalle, item.Despacho, item.FechaPago);

                            bool resultUpdateIDOP = CompraNegocios.getInstance().ActualizarIdopYEstadoCompra(item.Ticket, idop);
                            Compra datos_compra = CompraNegocios.getInstance().DatosPuntosYMontosCompra(item.Ticket);

                            ClienteLN.getInstance().ActualizarDescuentoYPreregistro(item.IdCliente, item.idTipoCompra);
                            actualizarPuntos(item.DNICliente.Trim(), item.DNIFactorComision.Trim(), item.DNIPatrocinador.Trim(), item.PaqueteSocio.Trim(), datos_compra, item.FechaPago, item.IdCliente);
                            actualizarComisiones(item.DNICliente, item.DNIFactorComision, item.DNIPatrocinador, item.PaqueteSocio, datos_compra, item.FechaPago, item.idTipoCompra,
                                item.tipoCliente, item.IDP);

                            ClienteLN.getInstance().ActualizarDescuentoUpgrade(item.IdCliente, item.idTipoCompra);

                            // Sends the reformatted yyyy/MM/dd payment date; the delivery note and
                            // CIP slots stay empty for this channel.
                            bool resultmailConfirmation = SendMailPE(item.DNICliente, item.Despacho, Convert.ToString(item.FechaPago), Convert.ToString(item.MontoAPagar), "", idop,
                                item.NombreCliente, "", FechaPagada, item.NumOperacion, item.Comprobante + " " + item.Ruc, item.NotaPS);
                        }
                        else
                        {
                            // Restores the purchase, logs a "Generar IDOP" failure and clears the
                            // flag, then moves to the next purchase.
                            bool ReestableceEstadoCompra = CompraNegocios.getInstance().ReestablecerEstadoPagoEfectivo(item.Ticket);
                            bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema" + item.Ticket, "Falla en sistema de Generar IDOP");
                            CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        }
                    }
                    catch (Exception e)
                    {
                        bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2),
                            "Error Sistema" + item.Ticket, Convert.ToString(e));
                        CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        throw e;
                    }
                }

                //TUPAY
                foreach (var item in list_compra_tupay)
                {
                    try
                    {
                        List<DetalleCompra> list_detalle = DetalleCompraNegocios.getInstance().ListaDetalleCompraDelCliente(item.Ticket);

                        // Marked before any other step; both failure paths restore the purchase
                        // through ReestablecerEstadoPagoEfectivo.
                        CompraNegocios.getInstance().ActualizarEstadoTupay(item.Ticket);

                        // Same eight-digit to yyyy/MM/dd conversion as the recaudo loop.
                        string FechaPagada = item.FechaPagada.Substring(0, 4) + "/" + item.FechaPagada.Substring(4, 2) + "/" + item.FechaPagada.Substring(6, 2);

                        string PaqueteSocio = ClienteLN.getInstance().ObtenerPaqueteSocio(item.DNICliente);

                        var DeliveryData = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? CompraNegocios.getInstance().GetDataDeliveryForNote(item.Ticket) : new Delivery();
                        string alias_delivery = (item.tipoCliente == "11" || item.Despacho == "DeliveryCovina") ? DeliveryData.aditionalNote : "";

                        // Same "Ticket:" note format as the cash loop.
                        string notaped = "Ticket: " + item.Ticket + " " + PaqueteSocio.Substring(12, PaqueteSocio.Length - 12) + " - " + item.NotaPS + " - " + item.FechaPago.ToString("dd/MM/yyyy").Substring(0, 10) + " " + alias_delivery + "";

                        string cadena = item.tipoCliente == "11" ? "VD" : "";
                        string idop = ObtenerIdopCompra(item.DNICliente, item.Despacho, item.NombreCliente, item.DireccionCliente, notaped, "", "", "", list_detalle,
                              item.Ruc, item.Comprobante, item.Codigo_Tupay, item.DireccionRUC, "", cadena);

                        CompraNegocios.getInstance().ActualizarFecha_Envio_PS(item.Ticket, DateTime.Now.AddHours(-2));

                        // Unlike recaudo, an idop is always requested here, so an empty result
                        // means order creation failed.
                        if (idop != "" && idop != null)
                        {
                            Comisiones_Linea_CDR(list_detalle, item.Despacho, item.FechaPago);

                            bool resultUpdateIDOP = CompraNegocios.getInstance().ActualizarIdopYEstadoCompra(item.Ticket, idop);
                            Compra datos_compra = CompraNegocios.getInstance().DatosPuntosYMontosCompra(item.Ticket);

                            ClienteLN.getInstance().ActualizarDescuentoYPreregistro(item.IdCliente, item.idTipoCompra);
                            actualizarPuntos(item.DNICliente.Trim(), item.DNIFactorComision.Trim(), item.DNIPatrocinador.Trim(), item.PaqueteSocio.Trim(), datos_compra, item.FechaPago, item.IdCliente);
                            actualizarComisiones(item.DNICliente, item.DNIFactorComision, item.DNIPatrocinador, item.PaqueteSocio, datos_compra, item.FechaPago, item.idTipoCompra,
                                item.tipoCliente, item.IDP);

                            ClienteLN.getInstance().ActualizarDescuentoUpgrade(item.IdCliente, item.idTipoCompra);

                            bool resultmailConfirmation = SendMailPE(item.DNICliente, item.Despacho, Convert.ToString(item.FechaPago), Convert.ToString(item.MontoAPagar), "", idop,
                                item.NombreCliente, "", FechaPagada, item.NumOperacion, item.Comprobante + " " + item.Ruc, item.NotaPS);
                        }
                        else
                        {
                            bool ReestableceEstadoCompra = CompraNegocios.getInstance().ReestablecerEstadoPagoEfectivo(item.Ticket);
                            bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema" + item.Ticket, "Falla en sistema de Generar IDOP");
                            CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        }
                    }
                    catch (Exception e)
                    {
                        bool ReestableceEstadoCompra = CompraNegocios.getInstance().ReestablecerEstadoPagoEfectivo(item.Ticket);
                        bool Registromodificacion = ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema" + item.Ticket, Convert.ToString(e));
                        CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
                        throw e;
                    }
                }

                // Normal completion clears the flag, letting the next scheduled call run.
                CompraNegocios.getInstance().ActualizarEstadoTareaCompras(false);
            }
            // "2xx" is also returned when the flag was already set and nothing was processed.
            return "2xx";
        }

        /// <summary>
        /// Processes paid CDR stock requests from two sources: cash-payment and Tupay. Each request
        /// gets its product lines and an IdOp, and its request state is updated. Credit-line
        /// purchase types then add credit for the matching period; all other types register an
        /// investment and raise stock. No task flag guards this job. Any exception is logged with
        /// its message and rethrown with its original stack.
        /// </summary>
        [WebMethod]
        public string ProcesamientoComprasCDR(string prueba)
        {
            try
            {
                List<Modelos.Cliente.CDR.DatosProcesamientoComprasCDR> ListaDatosProcesamientoComprasCDR = CdrLN.getInstance().ListaDatosProcesamientoComprasCDR();
                List<Modelos.Cliente.CDR.DatosProcesamientoComprasCDR> ListarDatosProcesamientoComprasTupay = CdrLN.getInstance().ListaDatosProcesamientoComprasCDR_Tupay();
                //Pago Efectivo
                foreach (var item in ListaDatosProcesamientoComprasCDR)
                {
                    List<StockCDR> ListaProductos = StockLN.getInstance().ListarProductosxSolicitud(item.IdPedido);
                    string IdOp = ObtenerIdopCompraCDR(item.DniCDR, ListaProductos, item.IdPedido, item.TipoCompra, item.CIP, "PAGOEFECTIVO");

                    StockLN.getInstance().ActualizarEstadoSolicitudPE(item.IdPedido, IdOp);
                    // Type "9" is the credit-line type for this source; the Tupay loop uses "18"
                    // instead.
                    if(item.TipoCompra != "9")
                    {
                        // Every investment registered here has IdInicial "0".
                        string id_inicial = "0";
                        // Convert.ToDecimal and Convert.ToInt32 parse with the current culture; a
                        // non-numeric Monto or TipoCompra throws into the outer catch.
                        Modelos.Cliente.CDR.InversionCDR inversion = new Modelos.Cliente.CDR.InversionCDR()
                        {
                            Fecha = DateTime.Now.AddHours(-2),
                            Monto = Convert.ToDecimal(item.Monto),
                            DNICDR = item.DniCDR,
                            IdInicial = id_inicial,
                            TipoCompra = Convert.ToInt32(item.TipoCompra)
                        };
                        bool ResultInversion = CdrLN.getInstance().RegistroInversionCDR(inversion);

                        foreach (var item2 in ListaProductos)
                        {
                            // For type "1", quantities are in packs and are multiplied by the
                            // product's presentation units. For example, 3 packs of a product with
                            // 12 units add 36. A product missing from ListaUP_Producto gives 0
                            // units, and thus adds 0. The unit list is fetched again for every
                            // product line.
                            int cantidad = item2.Cantidad;
                            if(item.TipoCompra == "1")
                            {
                                List<ProductoV2> UnidadxProducto = ProductoLN.getInstance().ListaUP_Producto();
                                int UP = UnidadxProducto
                                    .Where(up => up.IdProducto == item2.IDProducto)
                                    .Select(up => up.UnidadPresentacion).FirstOrDefault();
                                cantidad = item2.Cantidad * UP;
                            }
                            bool IncrementaPedido = StockLN.getInstance().IncrementarStock_Pedido_YW(item.DniCDR, item2.IDProductoXPais, cantidad);
                        }
                    }
                    else
                    {
                        // The request's period is the first listed period whose start-of-day range
                        // contains item.Fecha. If none contains it, IDPeriodo stays 0 and the
                        // credit lines are stored under period 0.
                        int IDPeriodo = 0;
                        int contPeriodo = 0;
                        bool BanderaPeriodo = false;
                        List<Modelos.Cliente.CDR.ComisionLineaCDR> ListaComLinea = new List<Modelos.Cliente.CDR.ComisionLineaCDR>();
                        List<Modelos.Cliente.CDR.PERIODOCDR> ListPeriodoCDR = CdrLN.getInstance().ListaPeriodoCDR();
                        for(; !BanderaPeriodo && contPeriodo < ListPeriodoCDR.Count(); contPeriodo++)
                        {
                            // The dates must be in d/M/yyyy form; any other text throws
                            // FormatException, which the outer catch logs and rethrows.
                            DateTime fecha1 = DateTime.ParseExact(ListPeriodoCDR[contPeriodo].FechaInicio, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            // The end date parses to midnight, so one day is added and compared
                            // with < to cover the whole last day.
                            DateTime fecha2 = DateTime.ParseExact(ListPeriodoCDR[contPeriodo].FechaFin, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1); //Aumentamos un día para que se tome en cuenta la última fecha.
                            if (item.Fecha >= fecha1 && item.Fecha < fecha2)
                            {
                                BanderaPeriodo = true;
                                IDPeriodo = ListPeriodoCDR[contPeriodo].IdPeriodo;
                            }
                        }

                        
                        foreach (var item2 in ListaProductos)
                        {
                           
                            List<Modelos.ProductoPais.Linea_PrecioCDR> ObtenerComision = ProductoLN.getInstance().
                                                                                      ObtenerLineaPrecioCDR_By_IdProductoPais(item2.IDProductoXPais);

                            // Credit equals quantity times the first price row's PrecioCDR, for
                            // example 4 × 25.5 = 102. Commission is always 0 here. A product with
                            // no price rows makes ObtenerComision[0] throw.
                            Modelos.Cliente.CDR.ComisionLineaCDR comision = new Modelos.Cliente.CDR.ComisionLineaCDR()
                            {
                                Comision = 0,
                                LineaCredito = item2.Cantidad * ObtenerComision[0].PrecioCDR,
                                IDPeriodoCDR = IDPeriodo,
                                DniCDR = item.DniCDR
                            };
                            ListaComLinea.Add(comision);
                        }

                        
                        // All lines for the request are written in one call after the loop, so a
                        // failure on a later product writes none of them.
                        bool ResultInsercion = CdrLN.getInstance().ActualizarComisionLineaCDRLista(ListaComLinea);

                    }

                }
                //TUPAY
                foreach (var item in ListarDatosProcesamientoComprasTupay)
                {
                    List<StockCDR> ListaProductos = StockLN.getInstance().ListarProductosxSolicitud(item.IdPedido);
                    string IdOp = ObtenerIdopCompraCDR(item.DniCDR, ListaProductos, item.IdPedido, item.TipoCompra, item.Reference, "TUPAY");
                    StockLN.getInstance().ActualizarEstadoSolicitudTupay(item.IdPedido, IdOp);
                    // Every type other than "18", including "9", takes the investment and stock
                    // path for this source.
                    if (item.TipoCompra != "18")
                    {
                        string id_inicial = "0";
                        Modelos.Cliente.CDR.InversionCDR inversion = new Modelos.Cliente.CDR.InversionCDR()
                        {
                            Fecha = DateTime.Now.AddHours(-2),
                            Monto = Convert.ToDecimal(item.Monto),
                            DNICDR = item.DniCDR,
                            IdInicial = id_inicial,
                            TipoCompra = Convert.ToInt32(item.TipoCompra)
                        };
                        bool ResultInversionTupay = CdrLN.getInstance().RegistroInversionCDR(inversion);

                        foreach (var item2 in ListaProductos)
                        {
                            int cantidad = item2.Cantidad;
                            if(item.TipoCompra == "1")
                            {
                                List<ProductoV2> UnidadxProducto = ProductoLN.getInstance().ListaUP_Producto();
                                int UP = UnidadxProducto
                                    .Where(up => up.IdProducto == item2.IDProducto)
                                    .Select(up => up.UnidadPresentacion).FirstOrDefault();
                                cantidad = item2.Cantidad * UP;
                            }
                            bool IncrementaPedidoTupay = StockLN.getInstance().IncrementarStock_Pedido_YW(item.DniCDR, item2.IDProductoXPais, cantidad);
                        }
                    }
                    else
                    {
                        int IDPeriodo = 0;
                        int contPeriodo = 0;
                        bool BanderaPeriodoTupay = false;

                        //Obtenemos la lista de los productos y sus respectivas comisiones, despues se crea un objeto con esta
                        //informacion y se almacena en la lista, finalmente se agrega todo lo de la lista a la base de datos

                        List<Modelos.Cliente.CDR.ComisionLineaCDR> ListaComLinea = new List<Modelos.Cliente.CDR.ComisionLineaCDR>();
                        List<Modelos.Cliente.CDR.PERIODOCDR> ListPeriodoCDRTupay = CdrLN.getInstance().ListaPeriodoCDR();

                        // Same first-match period search as above, with the same
                        // midnight-plus-one-day end.
                        for (; !BanderaPeriodoTupay && contPeriodo < ListPeriodoCDRTupay.Count(); contPeriodo++)
                        {
                            DateTime fecha1 = DateTime.ParseExact(ListPeriodoCDRTupay[contPeriodo].FechaInicio, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                            DateTime fecha2 = DateTime.ParseExact(ListPeriodoCDRTupay[contPeriodo].FechaFin, "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture).AddDays(1); //Aumentamos un día para que se tome en cuenta la última fecha.
                            if (item.Fecha >= fecha1 && item.Fecha < fecha2)
                            {
                                BanderaPeriodoTupay = true;
                                IDPeriodo = ListPeriodoCDRTupay[contPeriodo].IdPeriodo;
                            }
                        }

                        foreach (var item2 in ListaProductos)
                        {

                            List<Modelos.ProductoPais.Linea_PrecioCDR> ObtenerComision = ProductoLN.getInstance().
                                                                                      ObtenerLineaPrecioCDR_By_IdProductoPais(item2.IDProductoXPais);

                            Modelos.Cliente.CDR.ComisionLineaCDR comision = new Modelos.Cliente.CDR.ComisionLineaCDR()
                            {
                                Comision = 0,
                                LineaCredito = item2.Cantidad * ObtenerComision[0].PrecioCDR,
                                IDPeriodoCDR = IDPeriodo,
                                DniCDR = item.DniCDR
                            };
                            ListaComLinea.Add(comision);

                        }
                        bool ResultInsercion = CdrLN.getInstance().ActualizarComisionLineaCDRLista(ListaComLinea);

                    }

                }

                
            }
            catch(Exception e)
            {
                // Only the message is logged, under a fixed document value. Requests handled
                // before the failure keep their updates.
                ClienteLN.getInstance().RegistroModificaciones("123456780", DateTime.Now.AddHours(-2), "Error ProcesamientoComprasCDR", e.Message);
                throw;
            }
            // Reached only when both lists were processed without an exception.
            return "OK";
        }

        /// <summary>
        /// Returns every product from ProductoLN; the query selects each item as is, and ToList
        /// builds a new list of the same objects.
        /// </summary>
        [WebMethod]
        public List<ProductoV2> ListaProductos()
        {
            List<ProductoV2> ListaProductos = ProductoLN.getInstance().ListaProductos();

            var query = from item in ListaProductos
                        select item;

            return query.ToList();
        }

        /// <summary>
        /// Sends the product lines of one fixed request number through EnviarArchivoCSV with a
        /// fixed second argument, and stores "2xx" in the shared respuestaPrueba field before
        /// returning it.
        /// </summary>
        [WebMethod]
        public string PruebaCSV(string prueba)
        {
            List<StockCDR> ListaProductos = StockLN.getInstance().ListarProductosxSolicitud(27);
            EnviarArchivoCSV(ListaProductos, "123456");
            respuestaPrueba = "2xx";
            return respuestaPrueba;
        }

        /// <summary>
        /// Recalculates ranks for every partner and period returned by ListaSociosRangoIndividual.
        /// The task flag is cleared in a finally block, so an exception still releases it before it
        /// propagates.
        /// </summary>
        [WebMethod]
        public string CalculoIndividualRango(string prueba)
        {
            bool TareaRango = PuntosNegocios.getInstance().ObtenerEstadoTareaRangos();
            if (!TareaRango)
            {
                PuntosNegocios.getInstance().ActualizarEstadoTareaRango(true);
                try
                {
                    List<Modelos.PuntosComisiones.DatosIndividualRango> ListaIndividualRango = PuntosNegocios.getInstance().ListaSociosRangoIndividual();

                    foreach (var item in ListaIndividualRango)
                    {
                        GenerarRangoIndividual(item.Documento, item.IdPeriodo);
                    }
                }
                finally
                {
                    PuntosNegocios.getInstance().ActualizarEstadoTareaRango(false);
                }
            }
            return "2xx";
        }

        /// <summary>
        /// Sets one partner's rank for one period. If PP is below 40, the rank is "NO ACTIVO" with
        /// id 0. With fewer than 2 directs counted by ListaGenerarPPDirectosPeriodo, it is
        /// "EMPRENDEDOR" with id 1. Otherwise ranks are tried in ListaCalculaRango order until
        /// ObtenerRango passes. If no rank passes, the name stays empty and the id stays 1.
        /// </summary>
        private void GenerarRangoIndividual(string Documento, int IDP)
        {
            List<PuntosComisiones> ListaDirectos = null;
            //Datos principales
            List<Modelos.DatosRango> ListaRango = PuntosNegocios.getInstance().ListaCalculaRango();
            // DatosVolumen[0] throws if the partner has no row for the period. VRP, PPP and VPP
            // come from its VolumenRed, PuntosPersonales and VolumenPersonal.
            List<PuntosComisiones> DatosVolumen = PuntosNegocios.getInstance().ListaDatosRangoIndividual(Documento, IDP);
            int DirectosPP = 0;
            double VRP = DatosVolumen[0].VolumenRed, PPP = DatosVolumen[0].PuntosPersonales, VPP = DatosVolumen[0].VolumenPersonal, AUxsi = 0;
            string Nombre = "";
            int rangoID = 1, i0 = 0;
            bool Controlrango = false;
            ListaDirectos = PuntosNegocios.getInstance().ListaDirectosVPRPeriodo(Documento, IDP);
            DirectosPP = PuntosNegocios.getInstance().ListaGenerarPPDirectosPeriodo(Documento, IDP);
            if (PPP >= 40)
            {
                if (DirectosPP >= 2)
                {
                    // The first passing rank wins, so list order decides the result. ObtenerRango
                    // also writes VQ when it passes, which means only the winning rank's VQ is
                    // stored.
                    while (Controlrango == false && i0 < ListaRango.Count())
                    {
                        //Generar ranco
                        Controlrango = ObtenerRango(VRP, ListaRango[i0].PuntajeRango, ListaRango[i0].PP, ListaRango[i0].PML, PPP, ListaDirectos, VPP, i0, IDP, Documento, ListaRango[i0].IdRango);

                        if (Controlrango == true)
                        {
                            Nombre = ListaRango[i0].Nombre;
                            rangoID = ListaRango[i0].IdRango;
                        }
                        i0++;
                    }
                }
                else
                {
                    Nombre = "EMPRENDEDOR";
                    rangoID = 1;
                }
            }
            else
            {
                Nombre = "NO ACTIVO";
                rangoID = 0;
            }

            // Written even when no rank passed, which stores the empty name with id 1.
            bool resultUpdate = PuntosNegocios.getInstance().ActualizarEstadoByPeriodo(Documento, Nombre, IDP, rangoID);
        }


        /// <summary>
        /// Copies unilevel commissions into per-level mirror columns for each mirror period. The
        /// loop runs five levels: index i selects both the stored procedure name and the target
        /// column. For example, i = 2 uses "USP_CALCULO_BONO_UNI_3ERNIVEL" and writes column
        /// "NIVEL3". Each client's COMUNI is then written for that period.
        /// </summary>
        [WebMethod]
        public string CalculoEspejoFastStart(string prueba)
        {
            List<PeriodoComision> ListaPeriodos = PeriodoComisionLN.getInstance().ListaPeriodosComisionEspejo();

            foreach (var periodo in ListaPeriodos)
            {
                for (int i = 0; i < 5; i++)
                {

                    string controlUnilvl = i == 4 ? "USP_CALCULO_BONO_UNI_5TONIVEL" : i == 3 ? "USP_CALCULO_BONO_UNI_4TONIVEL" :
                                           i == 2 ? "USP_CALCULO_BONO_UNI_3ERNIVEL" : i == 1 ? "USP_CALCULO_BONO_UNI_2DONIVEL" :
                                           "USP_CALCULO_BONO_UNI_1ERNIVEL";

                    string campoUnilvl = i == 4 ? "NIVEL5" : i == 3 ? "NIVEL4" :
                                         i == 2 ? "NIVEL3" : i == 1 ? "NIVEL2" :
                                         "NIVEL1";

                    List<PeriodoComision> ListaComUnilvlPerido = PeriodoComisionLN.getInstance().
                        ListaComisionUnilevelxNivel(periodo.idPeriodo, controlUnilvl);

                    foreach (var item in ListaComUnilvlPerido)
                    {
                        CompraNegocios.getInstance().ActualizarComUni_Espejo(item.idCliente, periodo.idPeriodo, campoUnilvl, item.COMUNI);
                    }
                }
                // Synchronisation runs once per period, after all five level columns are filled.
                PeriodoComisionLN.getInstance().Sincronizar_Espejo_Comision_FS(periodo.idPeriodo);

            }

            return "2xx";
        }

        /// <summary>
        /// Releases every expired CDR request: its product quantities go back to stock, then its
        /// data is deleted.
        /// </summary>
        [WebMethod]
        public string EliminarComprasExpiradasCDR(string prueba)
        {
            List<Modelos.Cliente.CDR.DatosPagoEfectivoCDR> ListaDatosPedidosExpirados = Negocios.CdrLN.getInstance().ListaComprasExpiradasCDR();

            foreach(var item in ListaDatosPedidosExpirados)
            {
                // Stock is restored before deletion; the product lines are read by request id
                // inside RecuperarStockCDR.
                this.RecuperarStockCDR(item.IdDatos, item.DniCDR);
                bool EliminarDatos = Negocios.CdrLN.getInstance().EliminarDatosComprasExpiradasCDR(item.IdDatos);
            }

            respuestaPrueba = "2xx";
            return respuestaPrueba;

        }

        /// <summary>
        /// Adds each product line's Cantidad back for the given document through
        /// IncrementarStock_Pedido_YW. Quantities are added as stored, with no presentation-unit
        /// multiplication.
        /// </summary>
        private void RecuperarStockCDR(int idPedido, string documento)
        {
            List<StockCDR> ListaProductos = Negocios.StockLN.getInstance().ListarProductosxSolicitud(idPedido);

            foreach(var item in ListaProductos)
            {
                bool Incrementar = Negocios.StockLN.getInstance().IncrementarStock_Pedido_YW(documento, item.IDProductoXPais, item.Cantidad);
            }

        }
    }
}
