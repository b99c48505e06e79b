/*
 * Exercises three administration pages over HTTP: the purchase report, the call-centre order page
 * and the QR-paid order page. Each test seeds its own rows through Sitio.Sql, using a distinct
 * document number so tests do not see each other's data. It then calls the page's web methods
 * through Sitio.Metodo and checks both the JSON answers and the database, stock and files left
 * behind. The helpers are meant to run in a fixed order: Tienda creates a CDR with a store and a
 * product, and Compra then adds a paid purchase dispatched from that store.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the same named xUnit collection run one after another rather than in parallel,
    /// which matters because all of them share the site's database and its pedidos folder.
    /// </summary>
    [Collection("Sitio")]
    public class VentasTests
    {
        /// <summary>
        /// Path prefixes of the three pages; a web method's name is appended to form the URL given
        /// to Sitio.Metodo.
        /// </summary>
        private const string Reporte = "ReporteCompras.aspx/", Call = "PedidoCallCenter.aspx/", QR = "GestionarPedidosQR.aspx/";

        /// <summary>A product sold in Peru at 20 (IdProductoxPais PP<id>) of which the CDR holds 10; answers its IdProductoxPais.</summary>
        private static string Producto(string id, string dniCDR)
        {
            // All three codes come from the same id, as P, PP and PS plus id. That lets Compra and
            // Fila rebuild the PS code from the PP code by dropping the first two characters.
            Sitio.Sql("INSERT INTO Producto (IdProducto, PrecioUnitario, Linea, Pais) VALUES ('P" + id + "', 20, '01', '01'); " +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais) VALUES ('PP" + id + "', 'P" + id + "', 'PRODUCTO " + id + "', 'PS" + id + "', '01'); " +
                "INSERT INTO StockCDR (DNICDR, IDProductoXPais, IDPS, Cantidad, Pais) VALUES ('" + dniCDR + "', 'PP" + id + "', 'PS" + id + "', 10, '01')");
            // Callers pass this PP code as the product of purchases and order lines.
            return "PP" + id;
        }

        /// <summary>A CDR with its store TIENDA<dni> (invoice series 001) and 10 of a product; answers the product.</summary>
        private static string Tienda(string dni)
        {
            // The store code set below is the same string Compra writes to Despacho, so a purchase
            // and the CDR's stock meet on one dni.
            Sitio.CDR(dni);
            Sitio.Sql("UPDATE Cliente SET IdPeruShop = 'TIENDA" + dni + "' WHERE numeroDoc = '" + dni + "'; INSERT INTO SerieCDR (DNICDR, Serie) VALUES ('" + dni + "', '001')");
            // The product reuses the dni as its id, so each CDR gets its own product and stock
            // row.
            return Producto(dni, dni);
        }

        /// <summary>A partner's cash purchase of 3 units (60) from the CDR's store, paid on 10/03/2026, inserted as the test's own setup.</summary>
        private static void Compra(string ticket, string dniCDR, string producto, string comprobante = "Boleta", string ruc = "")
        {
            // The partner's id, document and user are all S plus the ticket, so every purchase
            // brings a fresh partner. The purchase starts with Estado 1, TipoPago 02, type 01
            // COMPRA and an empty IdopPeruShop. The detail line's PS code drops the PP prefix, so
            // PP71300001 becomes PS71300001.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, correo, direccion, tipoCliente, IdPackete) VALUES " +
                "('S" + ticket + "', 'S" + ticket + "', 'S" + ticket + "', 'x', 'LUIS', 'SOTO', 'luis@mail.example', 'AV. LIMA 2', '01', 1); " +
                "INSERT INTO Compra (Ticket, IdCliente, Cantidad, MontoTotal, MontoAPagar, FechaPago, Estado, TipoPago, idTipoCompra, TipoCompra, Despacho, Comprobante, Ruc, IdopPeruShop) " +
                "VALUES ('" + ticket + "', 'S" + ticket + "', 3, 60, 60, '2026-03-10 10:00:00', 1, '02', '01', 'COMPRA', 'TIENDA" + dniCDR + "', '" + comprobante + "', '" + ruc + "', ''); " +
                "INSERT INTO DetalleCompra (Ticket, CodigoProductoDC, IdProductoPeruShop, Cantidad, CantiPS, PrecioUnitario, PrecioPS, SubTotal, LineaSend) " +
                "VALUES ('" + ticket + "', '" + producto + "', 'PS" + producto.Substring(2) + "', 3, 3, 20, 20, 60, '01')");
        }

        /// <summary>
        /// Joins the CDR's stock quantities with commas in IdStock order: "10" for a fresh store,
        /// or "8,9" once two products have been sold from.
        /// </summary>
        private static object Stock(string dniCDR)
        {
            // Only the single text value is returned, so tests compare it as a string.
            return Sitio.Sql("SELECT group_concat(Cantidad) FROM (SELECT Cantidad FROM StockCDR WHERE DNICDR = '" + dniCDR + "' ORDER BY IdStock)");
        }

        /// <summary>
        /// True when any entry of the returned list carries the given Ticket.
        /// </summary>
        private static bool Lista(HttpClient cliente, string metodo, object parametros, string ticket)
        {
            return Sitio.Metodo(cliente, metodo, parametros).Any(c => (string)c["Ticket"] == ticket);
        }

        /// <summary>
        /// Covers the report's listing, date filter, detail and lookup lists, and an edit that
        /// changes state, amount and date.
        /// </summary>
        [Fact]
        public void ReporteCompras_ListaFiltraDetallaYActualizaUnaCompra()
        {
            Compra("V1300001", "71300001", Tienda("71300001"));
            // admin2 is not admitted: its request is redirected, and the last segment of the
            // Location header is Principal.aspx.
            Assert.Equal("Principal.aspx", Sitio.Administrador("admin2").GetAsync("ReporteCompras.aspx").Result.Headers.Location.OriginalString.Split('/').Last());
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("ReporteCompras.aspx").Result.StatusCode);
            // The client name shown is the partner's first name and paternal surname, joined by a
            // space.
            Assert.Equal("LUIS SOTO", (string)Sitio.Metodo(admin, Reporte + "ListarCompraGeneral", new { }).Single(c => (string)c["Ticket"] == "V1300001")["NombreCliente"]);
            // Filter dates are dd/MM/yyyy. The first range is the payment day itself and must
            // include the purchase; the second starts the day after and must exclude it.
            Assert.True(Lista(admin, Reporte + "ListarCompraGeneralFiltrado", new { fecha1 = "10/03/2026", fecha2 = "10/03/2026" }, "V1300001"));
            Assert.False(Lista(admin, Reporte + "ListarCompraGeneralFiltrado", new { fecha1 = "11/03/2026", fecha2 = "31/03/2026" }, "V1300001"));
            // The only detail line gives 3 units at 20, so the subtotal is 60.
            var linea = Sitio.Metodo(admin, Reporte + "ListaDetalleComprasGeneral", new { id = "V1300001" }).Single();
            Assert.Equal(new[] { "PRODUCTO 71300001", "3", "60" }, new[] { (string)linea["NombreProducto"], (string)linea["Cantidad"], (string)linea["SubTotal"] });
            Assert.Contains(Sitio.Metodo(admin, Reporte + "ListaTipoCompraDetalle", new { }), t => (string)t["idTipoCompra"] == "01" && (string)t["nombreTipoCom"] == "COMPRA");
            Assert.Contains(Sitio.Metodo(admin, Reporte + "ListaTipoPagoDetalle", new { }), t => (string)t["idTipoPago"] == "02");
            Assert.Contains(Sitio.Metodo(admin, Reporte + "ListaDespachoDetalle", new { }), t => (string)t["idDespacho"] == "TIENDA71300001");
            Assert.Contains(Sitio.Metodo(admin, Reporte + "ListaEstadoDetalle", new { }), t => (int)t["idEstado"] == 1);

            // Every field is sent as a string. The edit moves the purchase to the next day, sets
            // Estado 2 and lowers the amount to 55.5.
            Assert.True((bool)Sitio.Metodo(admin, Reporte + "ActualizarCompraDetalle", new
            {
                ticketCom1 = "V1300001", montoPagarCom1 = "55.5", montoComisionCom1 = "0", puntosTotalCom1 = "10", montoTotalCom1 = "60", fechaCom1 = "11/03/2026",
                cantidadProdCom1 = "3", idopCom1 = "", idtipoCom1 = "01", tipoCom1 = "COMPRA", tipoPagoCom1 = "02", estadoCom1 = "2", despachoCom1 = "TIENDA71300001"
            }));
            // The purchase is found by filtering on the new day, which shows that the date change
            // was stored as well.
            var compra = Sitio.Metodo(admin, Reporte + "ListarCompraGeneralFiltrado", new { fecha1 = "11/03/2026", fecha2 = "11/03/2026" }).Single(c => (string)c["Ticket"] == "V1300001");
            Assert.Equal(2, (int)compra["Estado"]);
            Assert.Equal(55.5, (double)compra["MontoAPagar"]);
            // The change log writes the amount 55.5 with a comma as decimal separator, and a blank
            // between IDOP: and Monto because idopCom1 was empty.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Accion = 'Actualizar Compra' AND Detalle = 'IDOP:  Monto: 55,5 TipoPagoS: 02'"));
        }

        /// <summary>
        /// Resending an invoice purchase must register the RUC with the order service, send the
        /// order and store the returned IDOP; returning the purchase clears it again.
        /// </summary>
        [Fact]
        public void ReporteCompras_ReenviaUnaFacturaConElRucConsultadoYLaRetorna()
        {
            // An invoice (Factura) with a RUC, unlike the default Boleta with an empty RUC.
            Compra("V1300002", "71300002", Tienda("71300002"), "Factura", "20601300002");
            // Seeds the RUC lookup service with a company record, so the resend can take the name
            // and address parts from there.
            using (var http = new HttpClient())
                Assert.True(http.PostAsync(Sitio.UrlServicios["ruc"] + "v1/ruc/empresas", new StringContent("{\"ruc\":\"20601300002\",\"name\":\"VENTAS SAC\",\"address\":\"AV. SOL 1\"," +
                    "\"region\":\"LIMA\",\"province\":\"LIMA\",\"district\":\"MIRAFLORES\"}", Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
            // The pedidos folder under the site root holds puntos.txt, which is read, and
            // recibidos.txt, which is written, for the order service.
            Directory.CreateDirectory(Path.Combine(Sitio.raiz, "pedidos"));
            // This line for the store and series F001 is what leads the sent order to carry 7702
            // as idpuntov.
            File.AppendAllText(Path.Combine(Sitio.raiz, "pedidos", "puntos.txt"), "TIENDA71300002 01 F001 7702\n");
            var admin = Sitio.Administrador("admin1");

            // ReenviarCompra answers the new IDOP, which must be a 5 followed by five digits and
            // is saved on the purchase.
            string idop = (string)Sitio.Metodo(admin, Reporte + "ReenviarCompra", new { ticketS = "V1300002" });
            Assert.Matches("^5[0-9]{5}$", idop);
            Assert.Equal(idop, Sitio.Sql("SELECT IdopPeruShop FROM Compra WHERE Ticket = 'V1300002'"));
            // Each line of recibidos.txt is one JSON request. The test picks the addruc and
            // pCatalogo requests for this RUC.
            var recibidos = File.ReadAllLines(Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt")).Select(JObject.Parse).ToList();
            var ruc = recibidos.Single(r => (string)r["a"] == "addruc" && (string)r["ruc"] == "20601300002");
            // The address is built as region / province / district / address, and the document
            // type is sent as "6".
            Assert.Equal(new[] { "VENTAS SAC", "LIMA / LIMA / MIRAFLORES / AV. SOL 1", "6" }, new[] { (string)ruc["razon"], (string)ruc["dir_ruc"], (string)ruc["tipod"] });
            var pedido = recibidos.Single(r => (string)r["a"] == "pCatalogo" && (string)r["ruc"] == "20601300002");
            // idruc must equal the IdRuc row stored for the document, so the resend also records
            // the RUC locally. The purchase's payment type 02 shows up as EFECTIVO.
            Assert.Equal(new[] { "TIENDA71300002", "EFECTIVO", "7702", (string)Sitio.Sql("SELECT IdRuc FROM IdRuc WHERE Documento = '20601300002'") },
                new[] { (string)pedido["local"], (string)pedido["fpago"], (string)pedido["idpuntov"], (string)pedido["idruc"] });
            // Each product is an inner array: PS code, quantity, unit price with two decimals,
            // "101", "0", PS code again, "0".
            Assert.Equal("[[\"PS71300002\",\"3\",\"20.00\",\"101\",\"0\",\"PS71300002\",\"0\"]]", (string)pedido["prod"]);
            // The note begins with the ticket and a package label.
            Assert.StartsWith("Ticket: V1300002 BASICO - ", (string)pedido["not"]);

            Assert.True((bool)Sitio.Metodo(admin, Reporte + "RetornarCompra", new { ticketS = "V1300002" }));
            // RetornarCompra empties IdopPeruShop, which lets the same purchase be resent below.
            Assert.Equal("", Sitio.Sql("SELECT IdopPeruShop FROM Compra WHERE Ticket = 'V1300002'"));

            // A unit price of a thousand or more is sent with its decimal point alone.
            Sitio.Sql("UPDATE DetalleCompra SET PrecioPS = 1500 WHERE Ticket = 'V1300002'");
            Sitio.Metodo(admin, Reporte + "ReenviarCompra", new { ticketS = "V1300002" });
            // Last is used because the earlier pCatalogo request for this RUC is still in the
            // file.
            pedido = File.ReadAllLines(Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt")).Select(JObject.Parse).Last(r => (string)r["a"] == "pCatalogo" && (string)r["ruc"] == "20601300002");
            Assert.Equal("[[\"PS71300002\",\"3\",\"1500.00\",\"101\",\"0\",\"PS71300002\",\"0\"]]", (string)pedido["prod"]);
        }

        /// <summary>
        /// NuevoCIP issues a new payment code each time, keeps only the latest one and never marks
        /// it paid.
        /// </summary>
        [Fact]
        public void ReporteCompras_NuevoCIPReemplazaElCodigoDePagoSinPagarlo()
        {
            Compra("V1300003", "71300003", Tienda("71300003"));
            var admin = Sitio.Administrador("admin1");
            string primero = (string)Sitio.Metodo(admin, Reporte + "NuevoCIP", new { ticketS = "V1300003" });
            string cip = (string)Sitio.Metodo(admin, Reporte + "NuevoCIP", new { ticketS = "V1300003" });
            Assert.NotEqual(primero, cip);
            // Only one DatosPagoEfectivo row remains, holding the second code, the partner's id
            // and the amount 60.0.
            Assert.Equal(cip + " SV1300003 60.0", Sitio.Sql("SELECT group_concat(CIP || ' ' || IdCliente || ' ' || Monto) FROM DatosPagoEfectivo WHERE Ticket = 'V1300003'"));
            // The payment service knows the code under the ticket with amount 60, still unpaid.
            var pago = JObject.Parse(new HttpClient().GetStringAsync(Sitio.UrlServicios["pagoefectivo"] + "cip/" + cip).Result);
            Assert.Equal("V1300003", (string)pago["transactionCode"]);
            Assert.Equal(60m, (decimal)pago["amount"]);
            Assert.False((bool)pago["pagado"]);

            // With no email on the partner, NuevoCIP answers "" and the stored code stays as it
            // was.
            Sitio.Sql("UPDATE Cliente SET correo = '' WHERE idCliente = 'SV1300003'");
            Assert.Equal("", (string)Sitio.Metodo(admin, Reporte + "NuevoCIP", new { ticketS = "V1300003" }));
            Assert.Equal(cip, Sitio.Sql("SELECT CIP FROM DatosPagoEfectivo WHERE Ticket = 'V1300003'"));
        }

        /// <summary>
        /// Deleting a purchase returns its 3 units to stock (10 + 3 = 13), removes it from the
        /// listing and logs the deletion once.
        /// </summary>
        [Fact]
        public void ReporteCompras_EliminarCompraDevuelveElStockYLaBorra()
        {
            Compra("V1300004", "71300004", Tienda("71300004"));
            var admin = Sitio.Administrador("admin1");
            Assert.True((bool)Sitio.Metodo(admin, Reporte + "EliminarCompra", new { ticketS = "V1300004", idopS = "", nombreS = "LUIS SOTO", montoS = "60", tipoPagoS = "02" }));
            Assert.Equal("13", Stock("71300004"));
            Assert.False(Lista(admin, Reporte + "ListarCompraGeneral", new { }, "V1300004"));
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Accion = 'Eliminar Compra' AND Detalle = 'IDOP:  Nombre: LUIS SOTO Monto: 60 TipoPagoS: 02'"));
            // A second delete of the same ticket fails, and the stock stays at 13 rather than
            // rising to 16.
            Assert.False((bool)Sitio.Metodo(admin, Reporte + "EliminarCompra", new { ticketS = "V1300004", idopS = "", nombreS = "LUIS SOTO", montoS = "60", tipoPagoS = "02" }));
            Assert.Equal("13", Stock("71300004"));
        }

        /// <summary>Who the page does not admit: no one signed in, and an administrator whose document is not on its list.</summary>
        private static HttpClient[] Ajenos(string administrador)
        {
            // Sitio.Cliente() gives a client that has not signed in.
            return new[] { Sitio.Cliente(), Sitio.Administrador(administrador) };
        }

        /// <summary>
        /// Every report method must refuse the outsiders: listings answer JSON null, boolean
        /// methods false and string methods "".
        /// </summary>
        [Fact]
        public void ReporteCompras_QuienLaPaginaNoAdmiteNiVeNiCambiaCompras()
        {
            Compra("V1300009", "71300009", Tienda("71300009"));
            // A non-empty IDOP is set so the final check can show that RetornarCompra did not
            // clear it.
            Sitio.Sql("UPDATE Compra SET IdopPeruShop = '500999' WHERE Ticket = 'V1300009'");
            foreach (var ajeno in Ajenos("admin2"))
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Reporte + "ListarCompraGeneral", new { }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Reporte + "ListarCompraGeneralFiltrado", new { fecha1 = "10/03/2026", fecha2 = "10/03/2026" }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Reporte + "ListaDetalleComprasGeneral", new { id = "V1300009" }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, Reporte + "ActualizarCompraDetalle", new
                {
                    ticketCom1 = "V1300009", montoPagarCom1 = "1", montoComisionCom1 = "0", puntosTotalCom1 = "0", montoTotalCom1 = "1", fechaCom1 = "11/03/2026",
                    cantidadProdCom1 = "3", idopCom1 = "", idtipoCom1 = "01", tipoCom1 = "COMPRA", tipoPagoCom1 = "02", estadoCom1 = "2", despachoCom1 = "TIENDA71300009"
                }));
                Assert.Equal("", (string)Sitio.Metodo(ajeno, Reporte + "ReenviarCompra", new { ticketS = "V1300009" }));
                Assert.False((bool)Sitio.Metodo(ajeno, Reporte + "RetornarCompra", new { ticketS = "V1300009" }));
                Assert.Equal("", (string)Sitio.Metodo(ajeno, Reporte + "NuevoCIP", new { ticketS = "V1300009" }));
                Assert.False((bool)Sitio.Metodo(ajeno, Reporte + "EliminarCompra", new { ticketS = "V1300009", idopS = "", nombreS = "", montoS = "", tipoPagoS = "" }));
            }
            // After all attempts, the IDOP, Estado 1 and amount 60.0 are unchanged, no payment
            // code exists and the stock is still 10.
            Assert.Equal("500999 1 60.0", Sitio.Sql("SELECT IdopPeruShop || ' ' || Estado || ' ' || MontoAPagar FROM Compra WHERE Ticket = 'V1300009'"));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM DatosPagoEfectivo WHERE Ticket = 'V1300009'"));
            Assert.Equal("10", Stock("71300009"));
        }

        /// <summary>
        /// An invoice with an empty RUC is refused by the order service, and the purchase must be
        /// left without an IDOP.
        /// </summary>
        [Fact]
        public void ReporteCompras_ReenviarCompraQueElServicioRechazaNoGuardaUnIdop()
        {
            Compra("V1300011", "71300011", Tienda("71300011"), "Factura", "");
            // Posted directly, not through Sitio.Metodo, so the test can read the HTTP status of
            // the failed call.
            var respuesta = Sitio.Administrador("admin1").PostAsync(Reporte + "ReenviarCompra", new StringContent("{\"ticketS\":\"V1300011\"}", Encoding.UTF8, "application/json")).Result;
            Assert.False(respuesta.IsSuccessStatusCode);
            // " 1" is an empty IDOP, a space and Estado 1.
            Assert.Equal(" 1", Sitio.Sql("SELECT IdopPeruShop || ' ' || Estado FROM Compra WHERE Ticket = 'V1300011'"));
        }

        /// <summary>
        /// One call-centre order line at unit price 20. The codes drop the PP prefix, and subTotal
        /// is 20 times the quantity with ".00", so 2 gives "40.00".
        /// </summary>
        private static object Fila(string producto, int cantidad)
        {
            return new { codigo = producto.Substring(2), PS = "PS" + producto.Substring(2), cantidad = cantidad.ToString(), idProductoPais = producto, subTotal = (20 * cantidad) + ".00", precio = 20.0 };
        }

        /// <summary>
        /// A call-centre order is registered against the store's stock, then listed, edited, given
        /// a payment code and deleted. Deleting puts the stock back.
        /// </summary>
        [Fact]
        public void PedidoCallCenter_RegistraActualizaCobraYEliminaUnPedidoDeDosProductos()
        {
            // Both products are stocked at the same CDR, so Stock reports two quantities: a's row
            // first, then b's.
            string a = Tienda("71300005"), b = Producto("71300006", "71300005");
            var call = Sitio.Administrador("admin3");
            Assert.Equal(HttpStatusCode.OK, call.GetAsync("PedidoCallCenter.aspx").Result.StatusCode);
            Assert.Contains(Sitio.Metodo(call, Call + "ListaProductoCallCenter", new { }), p => (string)p["ProductoPais"] == b && (string)p["NombreProducto"] == "PRODUCTO 71300006");
            Assert.Equal(20m, (decimal)Sitio.Metodo(call, Call + "ListaDatosProductosCall", new { IDPRODUCTO = a }).Single()["PrecioUnitario"]);

            // Two lines for the same product are rejected with codigo 3, and no stock is taken.
            Assert.Equal(3, (int)Sitio.Metodo(call, Call + "RegistrarCompra", new { listaDetalle = new[] { Fila(a, 2), Fila(a, 1) }, montoPagoS = 0, cantidadS = 3, tiendaS = "TIENDA71300005" }).Single()["codigo"]);
            Assert.Equal("10,10", Stock("71300005"));
            // Product a with 2 units and product b with 1 is accepted with codigo 1. Stock drops
            // from 10,10 to 8,9, and the amount is 2*20 + 1*20 = 60.
            var respuesta = Sitio.Metodo(call, Call + "RegistrarCompra", new { listaDetalle = new[] { Fila(a, 2), Fila(b, 1) }, montoPagoS = 0, cantidadS = 3, tiendaS = "TIENDA71300005" });
            Assert.Equal(1, (int)respuesta.Single()["codigo"]);
            Assert.Equal("8,9", Stock("71300005"));
            var compra = Sitio.Metodo(call, Call + "ListarCompraCall", new { }).Single(c => (string)c["Despacho"] == "TIENDA71300005");
            // hoy is the calendar day of the moment two hours before now, as dd/MM/yyyy, and
            // filtering on that single day must include the new order.
            string ticket = (string)compra["Ticket"], hoy = DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            // A new call-centre order has Estado 2, type CALL CENTER and the client document
            // 00000001.
            Assert.Equal(new[] { "60", "2", "CALL CENTER", "00000001" }, new[] { (string)compra["MontoAPagar"], (string)compra["Estado"], (string)compra["TipoCompra"], (string)compra["DNICliente"] });
            Assert.True(Lista(call, Call + "ListarCompraCallFiltrado", new { fecha1 = hoy, fecha2 = hoy }, ticket));
            // Detail lines come back in the order they were sent, a then b.
            Assert.Equal(new[] { a, b }, Sitio.Metodo(call, Call + "ListaDetalleCompraCall", new { ticket }).Select(l => (string)l["CodigoProductoDC"]));

            Assert.True((bool)Sitio.Metodo(call, Call + "ActualizarDatosPedidoCall", new
            {
                ticketS = ticket, nombres = "ROSA", apellidos = "DIAZ", documento = "71300099", celular = "999000111", correo = "rosa@mail.example", direccion = "AV. SOL 3",
                referencia = "", latitud = "", longitud = "", docComprobante = "71300099", cboTipoDoc = "DNI", cbtoTipoComp = "Boleta", cboTipoPago = "02"
            }));
            var datos = Sitio.Metodo(call, Call + "ListaDetalleDatosCall", new { ticket }).Single();
            Assert.Equal(new[] { "ROSA", "rosa@mail.example", "60" }, new[] { (string)datos["Nombres"], (string)datos["Correo"], (string)datos["MontoCompra"] });
            // The answer is a payment URL that ends with the new code, which is stored with
            // IdClient 3.
            string url = (string)Sitio.Metodo(call, Call + "PagoEfectivo", new { ticket });
            Assert.StartsWith(Sitio.UrlServicios["pagoefectivo"] + "cip/", url);
            Assert.Equal(url.Split('/').Last() + " 3", Sitio.Sql("SELECT CIP || ' ' || IdCliente FROM DatosPagoEfectivo WHERE Ticket = '" + ticket + "'"));

            // Deleting puts 2 units back on a and 1 on b, restoring 10,10. Afterwards its customer
            // data is gone and a second delete fails.
            Assert.True((bool)Sitio.Metodo(call, Call + "EliminarCompraCall", new { ticketS = ticket }));
            Assert.Equal("10,10", Stock("71300005"));
            Assert.False(Lista(call, Call + "ListarCompraCall", new { }, ticket));
            Assert.Empty(Sitio.Metodo(call, Call + "ListaDetalleDatosCall", new { ticket }));
            Assert.False((bool)Sitio.Metodo(call, Call + "EliminarCompraCall", new { ticketS = ticket }));
        }

        /// <summary>
        /// admin1 is the outsider here. Only admin3's order of 2 units goes through, so the stock
        /// ends at 8.
        /// </summary>
        [Fact]
        public void PedidoCallCenter_QuienLaPaginaNoAdmiteNiVeNiCambiaPedidos()
        {
            string a = Tienda("71300010");
            var call = Sitio.Administrador("admin3");
            Assert.Equal(1, (int)Sitio.Metodo(call, Call + "RegistrarCompra", new { listaDetalle = new[] { Fila(a, 2) }, montoPagoS = 0, cantidadS = 2, tiendaS = "TIENDA71300010" }).Single()["codigo"]);
            string ticket = (string)Sitio.Metodo(call, Call + "ListarCompraCall", new { }).Single(c => (string)c["Despacho"] == "TIENDA71300010")["Ticket"];
            string hoy = DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            foreach (var ajeno in Ajenos("admin1"))
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Call + "ListarCompraCall", new { }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Call + "ListarCompraCallFiltrado", new { fecha1 = hoy, fecha2 = hoy }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Call + "ListaDetalleCompraCall", new { ticket }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Call + "ListaDetalleDatosCall", new { ticket }).Type);
                // Outsiders asking to register get codigo 3, the same answer as a rejected order,
                // and no stock moves.
                Assert.Equal(3, (int)Sitio.Metodo(ajeno, Call + "RegistrarCompra", new { listaDetalle = new[] { Fila(a, 1) }, montoPagoS = 0, cantidadS = 1, tiendaS = "TIENDA71300010" }).Single()["codigo"]);
                Assert.False((bool)Sitio.Metodo(ajeno, Call + "ActualizarDatosPedidoCall", new
                {
                    ticketS = ticket, nombres = "X", apellidos = "X", documento = "1", celular = "1", correo = "x@mail.example", direccion = "X",
                    referencia = "", latitud = "", longitud = "", docComprobante = "1", cboTipoDoc = "DNI", cbtoTipoComp = "Boleta", cboTipoPago = "02"
                }));
                Assert.Equal("", (string)Sitio.Metodo(ajeno, Call + "PagoEfectivo", new { ticket }));
                Assert.False((bool)Sitio.Metodo(ajeno, Call + "EliminarCompraCall", new { ticketS = ticket }));
            }
            Assert.Equal("8", Stock("71300010"));
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Compra WHERE Despacho = 'TIENDA71300010'"));
            // The order's customer data keeps an empty Nombres, so the outsiders' edits were not
            // stored.
            Assert.Equal("", Sitio.Sql("SELECT Nombres FROM DatosPedidoCall WHERE Ticket = '" + ticket + "'"));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM DatosPagoEfectivo WHERE Ticket = '" + ticket + "'"));
        }

        /// <summary>
        /// Only purchases with a DatosQR row appear on the QR page. Deleting one returns its stock
        /// once.
        /// </summary>
        [Fact]
        public void GestionarPedidosQR_ListaYEliminaUnPedidoPagadoConQR()
        {
            string producto = Tienda("71300007");
            // Both purchases come from the same store and product, but only the first one gets a
            // QR payment row.
            Compra("V1300007", "71300007", producto);
            Compra("V1300008", "71300007", producto);
            Sitio.Sql("INSERT INTO DatosQR (Ticket, Celular, NumOperacion, Monto, FechaPago) VALUES ('V1300007', '999888777', 'OP77', 60, '2026-03-10 10:05:00')");
            // admin3 is not admitted to this page, and the stock check after the loop shows that
            // its delete attempt took nothing back.
            foreach (var ajeno in Ajenos("admin3"))
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, QR + "ListaComprasQR", new { }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, QR + "ListaComprasQR_Filtrado", new { fecha1 = "10/03/2026", fecha2 = "10/03/2026" }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, QR + "ListaDetalleCompra", new { ticket = "V1300007" }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, QR + "ListaDetalleDatosQR", new { ticket = "V1300007" }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, QR + "EliminarCompraQR", new { ticketS = "V1300007" }));
            }
            Assert.Equal("10", Stock("71300007"));
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("GestionarPedidosQR.aspx").Result.StatusCode);
            Assert.True(Lista(admin, QR + "ListaComprasQR", new { }, "V1300007"));
            // The second purchase has no QR payment, so it is not listed.
            Assert.False(Lista(admin, QR + "ListaComprasQR", new { }, "V1300008"));
            Assert.True(Lista(admin, QR + "ListaComprasQR_Filtrado", new { fecha1 = "10/03/2026", fecha2 = "10/03/2026" }, "V1300007"));
            Assert.Equal(3, (int)Sitio.Metodo(admin, QR + "ListaDetalleCompra", new { ticket = "V1300007" }).Single()["Cantidad"]);
            Assert.Equal("OP77", (string)Sitio.Metodo(admin, QR + "ListaDetalleDatosQR", new { ticket = "V1300007" }).Single()["NumOperacion"]);

            Assert.True((bool)Sitio.Metodo(admin, QR + "EliminarCompraQR", new { ticketS = "V1300007" }));
            // The first purchase's 3 units return (10 + 3 = 13). The second purchase was never
            // deleted, so its units are not counted back.
            Assert.Equal("13", Stock("71300007"));
            Assert.False(Lista(admin, QR + "ListaComprasQR", new { }, "V1300007"));
            // A repeated delete fails and leaves the stock at 13.
            Assert.False((bool)Sitio.Metodo(admin, QR + "EliminarCompraQR", new { ticketS = "V1300007" }));
            Assert.Equal("13", Stock("71300007"));
        }
    }
}
