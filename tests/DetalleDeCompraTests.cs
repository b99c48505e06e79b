/*
 * Tests the purchase checkout page against store PS121, which the static constructor seeds once
 * for the whole class. ConCarrito creates and signs in a new partner, and EnCarrito puts the
 * store, the purchase type and the products into that client's session. Comprar and Afiliar then
 * call the checkout methods with fixed form values. Results are checked both in the JSON the
 * methods return and through Sitio.Sql against the Compra, DetalleCompra, stock and payment
 * tables. The stock rows are shared by every test, so tests read stock before acting, and each
 * test uses its own partner document.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "Sitio" collection keeps these tests from running at the same time as the other classes
    /// in that collection.
    /// </summary>
    [Collection("Sitio")]
    public class DetalleDeCompraTests
    {
        /// <summary>
        /// Prefix for this page's methods. Calls to other pages spell out their full path.
        /// </summary>
        private const string Pagina = "DetalleDeCompra.aspx/";

        /// <summary>
        /// A static constructor runs once, before the first test of the class uses it, so these
        /// rows and the 10 units of each product are shared and used up across all the tests.
        /// </summary>
        static DetalleDeCompraTests()
        {
            // The store PS121 served by CDR 71212001, with PP12101 (line 02, S/100, 20 pts) and PP12102 (line 03, S/50, 10 pts), 10 of each;
            // also PP12104 (line 03, S/1500, 20 pts) and PP12105 (line 07, S/40, 5 pts).
            Sitio.CDR("71212001");
            Sitio.Sql("UPDATE Cliente SET IdPeruShop = 'PS121' WHERE numeroDoc = '71212001';" +
                "INSERT INTO Establecimiento (IdPeruShop, apodo, numeroDoc, ruc, Premio, Delivery) VALUES ('PS121', 'TIENDA 121', '71212001', '20100000121', 0, 1);" +
                "INSERT INTO Producto (IdProducto, Linea, PrecioUnitario, Puntos, PuntosPromocion, Corazones, Paquete, Peso) VALUES " +
                "('P12101', '02', 100, 20, 2, 1, '00', 1), ('P12102', '03', 50, 10, 1, 0, '00', 1), ('P12103', '03', 10, 0, 0, 0, '00', 0), " +
                "('P12104', '03', 1500, 20, 2, 0, '00', 1), ('P12105', '07', 40, 5, 1, 0, '00', 1);" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais) VALUES ('PP12101', 'P12101', 'Colageno 121', '12101', '01'), " +
                "('PP12102', 'P12102', 'Te 121', '12102', '01'), ('PP12103', 'P12103', 'Regalo 121', '12103', '01'), " +
                "('PP12104', 'P12104', 'Equipo 121', '12104', '01'), ('PP12105', 'P12105', 'Batido 121', '12105', '01');" +
                "INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais, ControlStock, Pais) VALUES ('71212001', 'P12101', '12101', 10, 'PP12101', 1, '01'), " +
                "('71212001', 'P12102', '12102', 10, 'PP12102', 1, '01'), ('71212001', 'P12103', '12103', 10, 'PP12103', 1, '01'), " +
                "('71212001', 'P12104', '12104', 10, 'PP12104', 1, '01'), ('71212001', 'P12105', '12105', 10, 'PP12105', 1, '01')");
        }

        /// <summary>A signed-in partner of type 01 in store PS121 with the "Consumo" purchase type and the given products (code, units) in the cart.</summary>
        private static HttpClient ConCarrito(string doc, params (string codigo, int cantidad)[] productos)
        {
            // Each call inserts a partner whose usuario is "COMPRA"+doc and whose ruc is
            // "10"+doc+"1", so doc 71210002 gives "10712100021". The rows are never removed, so
            // each call needs a document not used before.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, correo, tipoCliente, patrocinador, PreRegistro, FechaClave, ruc) VALUES " +
                "('" + doc + "', '" + doc + "', 'COMPRA" + doc + "', 'Clave2027', 'SOCIO', 'COMPRA', 'socio" + doc + "@correo.example', '01', '', 0, datetime('now'), '10" + doc + "1');" +
                "INSERT INTO PreguntaSeguridad (idCliente, Pregunta, Respuesta) VALUES ('" + doc + "', 'color', 'azul')");
            var cliente = Sitio.Cliente();
            // Sign-in must answer 302 Found. The signed-in session stays with this client for all
            // later calls.
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(cliente, "COMPRA" + doc, "Clave2027").StatusCode);
            return EnCarrito(cliente, productos);
        }

        /// <summary>A signed-in partner's client in store PS121 with the "Consumo" purchase type and the given products in the cart.</summary>
        internal static HttpClient EnCarrito(HttpClient cliente, params (string codigo, int cantidad)[] productos)
        {
            // Puts store PS121 and then purchase type 30 into the session before any product is
            // added. The method is also used on clients that already have a session, such as after
            // a purchase or for a partner from SociosTests.
            Sitio.Metodo(cliente, Pagina + "GuardarIDCombos", new { comboS = "TiendaS", idComboS = "PS121" });
            Sitio.Metodo(cliente, Pagina + "GuardarIDCombos", new { comboS = "TCompra", idComboS = "30" });
            foreach (var (codigo, cantidad) in productos)
            {
                // The quantity is sent as text, as the product page expects it.
                Sitio.Metodo(cliente, "TiendaSN.aspx/AgregarProducto", new { codProductoCarrito = codigo, cantidadProductos = cantidad.ToString() });
            }
            return cliente;
        }

        /// <summary>
        /// Sends a BOLETA receipt with no RUC holder, purchase type 30 "Consumo" and the given
        /// payment type. It calls RealizarCompraConsumoCanje unless another method name is passed.
        /// </summary>
        internal static JToken Comprar(HttpClient cliente, string tipoPago, string metodo = "RealizarCompraConsumoCanje")
        {
            return Sitio.Metodo(cliente, Pagina + metodo, new { cTienda = "PS121", txTienda = "TIENDA 121", cComprobante = "1", txComprobante = "BOLETA", cTitularRUC = "0",
                idTCompra = "30", txTCompra = "Consumo", cTipoPago = tipoPago, txRUCCOM = "", txDirRUC = "" });
        }

        /// <summary>
        /// Sends an affiliation (type "01", "Afiliación: BASICO", payment "04") for a new partner.
        /// The tests check that the signed-in partner becomes the new partner's patrocinador. The
        /// e-mail uses the trimmed document, so a document with padding still gives a clean
        /// address. The default birth date is that of an adult.
        /// </summary>
        private static JToken Afiliar(HttpClient cliente, string metodo, string usuario, string documento, string fechaNac = "1990-05-10")
        {
            return Sitio.Metodo(cliente, Pagina + metodo, new { cTienda = "PS121", txTienda = "TIENDA 121", cComprobante = "1", txComprobante = "BOLETA", cTitularRUC = "0",
                idTCompra = "01", txTCompra = "Afiliación: BASICO", cTipoPago = "04", txCorreo = "nuevo" + documento.Trim() + "@correo.example", txDocumento = documento, txUsuario = usuario,
                txFechaNac = fechaNac, txCDRPreferido = "PS121", txCDRPremio = "PS121", txClave = "Clave2027", txNombre = "Nuevo", txApellidoPat = "Socio", txApellidoMat = "Red",
                txSexo = "M", txTipoDoc = "DNI", txTelefono = "", txCelular = "999000111", cPais = "01", cDepartamento = "0115", cProvincia = "011501", cDistrito = "01150101",
                txDireccion = "Av. Uno 1", txReferencia = "", txDetraccion = "", txRUC = "", txBanco = "", txNumCuenta = "", txInterbancaria = "", cTCliente = "01", txUpline = "",
                txRUCCOM = "", txDirRUC = "" });
        }

        private static long Stock(string codigo)
        {
            // Totals Cantidad over every stock row of the product for CDR 71212001.
            return (long)Sitio.Sql("SELECT SUM(Cantidad) FROM StockCDR WHERE DNICDR = '71212001' AND IDProductoXPais = '" + codigo + "'");
        }

        [Fact]
        public void ActualizarYEliminarProductoCambianLosTotales()
        {
            var cliente = ConCarrito("71210001", ("PP12101", 1), ("PP12102", 1));
            // The cart total before the change, read from the same session.
            double antes = (double)Sitio.Metodo(cliente, Pagina + "ObtenerRUC_Perfil", new { })["montoTotalPagar"];

            // Raising PP12101 from 1 to 2 units must add 85 to the total, and points become 2×20 +
            // 10 = 50.
            var actualizado = Sitio.Metodo(cliente, Pagina + "ActualizarProducto", new { idProdPais = "PP12101", nuevaCantidad = "2", tipCompra = "30", reenviarActualizar = false });
            Assert.Equal("OK", (string)actualizado["Mensaje"]);
            Assert.Equal(Math.Round(antes + 85, 2), (double)actualizado["Monto"]);
            Assert.Equal(50d, (double)actualizado["Puntos"]);

            // Removing PP12102 leaves 2 units of PP12101. Monto 170 = 2×85, so purchase type 30 is
            // expected to charge 85 for each unit listed at S/100, and points are 2×20 = 40. This
            // method answers "1" rather than "OK".
            var eliminado = Sitio.Metodo(cliente, Pagina + "EliminarProducto", new { idProdPais = "PP12102" });
            Assert.Equal("1", (string)eliminado["Mensaje"]);
            Assert.Equal(170d, (double)eliminado["Monto"]);
            Assert.Equal(40d, (double)eliminado["Puntos"]);

            // A quantity of 0 is refused with this message.
            Assert.Equal("La cantidad mínima seleccionable es de 1 unidad", (string)Sitio.Metodo(cliente, Pagina + "ActualizarProducto",
                new { idProdPais = "PP12101", nuevaCantidad = "0", tipCompra = "30", reenviarActualizar = false })["Mensaje"]);
        }

        [Fact]
        public void ObtenerRUCyLimpiarDeliveryLeenLaSesion()
        {
            var cliente = ConCarrito("71210002", ("PP12102", 2));
            var inicio = Sitio.Metodo(cliente, Pagina + "ObtenerRUC_Perfil", new { });
            // The RUC comes from the partner row that ConCarrito built. puntosTotal is 2 units ×
            // 10 points of PP12102 = 20.
            Assert.Equal("10712100021", (string)inicio["RUC"]);
            Assert.Equal(20d, (double)inicio["puntosTotal"]);
            // After the delivery data is cleared, the checkout page must still load with 200.
            Assert.True((bool)Sitio.Metodo(cliente, Pagina + "ClearDataDeliverySession", new { }));
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("DetalleDeCompra.aspx").Result.StatusCode);
        }

        [Fact]
        public void CompraConsumoCanjeGuardaLaCompraDescuentaStockYVaciaElCarrito()
        {
            var cliente = ConCarrito("71210003", ("PP12101", 2), ("PP12102", 1));
            // Read before buying, because earlier tests may already have used the shared stock.
            long stock = Stock("PP12101");

            Assert.Equal("OK", (string)Comprar(cliente, "01")["Mensaje"]);

            // The ticket of this partner's only purchase.
            string ticket = (string)Sitio.Sql("SELECT Ticket FROM Compra WHERE IdCliente = '71210003'");
            // Two detail rows for the two products, Estado 1, and PP12101 stock down by the 2
            // units bought.
            Assert.Equal(2L, Sitio.Sql("SELECT COUNT(*) FROM DetalleCompra WHERE Ticket = '" + ticket + "'"));
            Assert.Equal(1L, Sitio.Sql("SELECT Estado FROM Compra WHERE Ticket = '" + ticket + "'"));
            Assert.Equal(stock - 2, Stock("PP12101"));
            // With the cart emptied, opening the checkout page redirects to TiendaSN.aspx.
            Assert.EndsWith("TiendaSN.aspx", cliente.GetAsync("DetalleDeCompra.aspx").Result.Headers.Location.OriginalString);

            // Deleted in ReporteCompras, its ticket is not given to the next purchase.
            Assert.True((bool)Sitio.Metodo(Sitio.Administrador("admin1"), "ReporteCompras.aspx/EliminarCompra", new { ticketS = ticket, idopS = "", nombreS = "SOCIO", montoS = "0", tipoPagoS = "01" }));
            // The same client gets a new cart through EnCarrito, and the second purchase must
            // receive a ticket different from the deleted one.
            Assert.Equal("OK", (string)Comprar(EnCarrito(cliente, ("PP12102", 1)), "01")["Mensaje"]);
            Assert.NotEqual(ticket, (string)Sitio.Sql("SELECT Ticket FROM Compra WHERE IdCliente = '71210003'"));
        }

        [Fact]
        public void CompraConTupayDevuelveSuUrlYElDepositoQuedaSinPagar()
        {
            var cliente = ConCarrito("71210004", ("PP12101", 1));
            // Payment type "10" must answer OK with a checkout URL on the local test server that
            // ends in a numeric id.
            var respuesta = Comprar(cliente, "10");
            Assert.Equal("OK", (string)respuesta["Mensaje"]);
            Assert.Matches("^http://127.0.0.1:[0-9]+/v3/checkout/[0-9]+$", (string)respuesta["URL"]);

            string ticket = (string)Sitio.Sql("SELECT Ticket FROM Compra WHERE IdCliente = '71210004'");
            // One DatosTupay row must carry the same ticket, client and exact URL with Estado 1
            // and Status CREATED, so the deposit is still unpaid.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM DatosTupay WHERE Ticket = '" + ticket + "' AND IdCliente = '71210004' AND URL = '" + respuesta["URL"] + "' AND Estado = 1 AND Status = 'CREATED'"));
        }

        [Fact]
        public void CompraConsumoPEDevuelveElCIPYSuPagoLaProcesa()
        {
            // Uses a partner created by SociosTests.Registrado rather than ConCarrito and fills
            // its cart through EnCarrito. It then buys with payment "04" through
            // RealizarCompraConsumoPE.
            var cliente = EnCarrito(SociosTests.Registrado("71210005", "71000300"), ("PP12101", 1), ("PP12102", 1));
            var respuesta = Comprar(cliente, "04", "RealizarCompraConsumoPE");
            Assert.Equal("OK", (string)respuesta["Mensaje"]);
            // The URL is the pagoefectivo service base followed by "cip/" and the CIP, so cutting
            // off that prefix leaves the CIP.
            string cip = ((string)respuesta["URL"]).Substring((Sitio.UrlServicios["pagoefectivo"] + "cip/").Length);
            // The purchase is found through the partner's numeroDoc, because this test does not
            // know the partner's idCliente.
            string ticket = (string)Sitio.Sql("SELECT k.Ticket FROM Compra k JOIN Cliente c ON c.idCliente = k.IdCliente WHERE c.numeroDoc = '71210005'");
            // The stored amount must equal MontoAPagar, and expiry must come after creation.
            // Creation must be within 0.01 day (14.4 minutes) of SQLite's UTC now moved back five
            // hours.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM DatosPagoEfectivo d JOIN Compra k ON k.Ticket = d.Ticket WHERE d.Ticket = '" + ticket + "' AND d.CIP = '" + cip +
                "' AND d.Monto = k.MontoAPagar AND julianday(d.FechaExpiracion) > julianday(d.FechaCreacion) AND ABS(julianday(d.FechaCreacion) - julianday('now', '-5 hours')) < 0.01"));

            // Pays the CIP on the payment service and passes the site's Notificacion endpoint as
            // the URL to be called back.
            Sitio.Metodo(Sitio.Cliente(), Sitio.UrlServicios["pagoefectivo"] + "cip/" + cip + "/pagar", new { url = Sitio.Base + "Autocompletado.asmx/Notificacion" });
            // Polls up to 50 times at 200 ms, about 10 seconds, until FechaPagada is set. If it
            // never is, this loop does not fail by itself, and the asserts below fail instead.
            for (int i = 0; i < 50 && Sitio.Sql("SELECT FechaPagada FROM DatosPagoEfectivo WHERE CIP = '" + cip + "'") is DBNull; i++) System.Threading.Thread.Sleep(200);
            // The service method must answer "2xx". After it, the purchase must be in Estado 2
            // with a non-empty IdopPeruShop.
            Assert.Equal("2xx", (string)Sitio.Metodo(Sitio.Cliente(), "Autocompletado.asmx/ObtenerIDOP_Puntos_Comision", new { prueba = "" }));
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Compra WHERE Ticket = '" + ticket + "' AND Estado = 2 AND IdopPeruShop <> ''"));
            // The partner's own points: the purchase's promotion points.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Compra WHERE Ticket = '" + ticket + "' AND PuntosTotalPromo > 0 AND PuntosTotalPromo = (SELECT MAX(PP) FROM PeriodoCliente WHERE numeroDoc = '71210005')"));
        }

        [Fact]
        public void AfiliacionPERegistraAlSocioYDevuelveElCIP()
        {
            var cliente = ConCarrito("71210006", ("PP12101", 1));
            var respuesta = Afiliar(cliente, "RealizarCompraAfiliacionPE", "NUEVO71219906", "71219906");
            Assert.Equal("OK", (string)respuesta["Mensaje"]);

            // The new partner must exist with the requested user and document and with the
            // signed-in partner 71210006 as patrocinador.
            string idNuevo = (string)Sitio.Sql("SELECT idCliente FROM Cliente WHERE numeroDoc = '71219906' AND usuario = 'NUEVO71219906' AND patrocinador = '71210006'");
            // ORDER BY rowid DESC takes the partner's latest purchase with payment "04".
            string ticket = (string)Sitio.Sql("SELECT Ticket FROM Compra WHERE IdCliente = '" + idNuevo + "' AND TipoPago = '04' ORDER BY rowid DESC");
            // The returned URL must end with "/" followed by the CIP stored for that ticket and
            // client.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM DatosPagoEfectivo WHERE Ticket = '" + ticket + "' AND IdCliente = '" + idNuevo + "' AND '" + respuesta["URL"] + "' LIKE '%/' || CIP"));
        }

        [Fact]
        public void AfiliacionCanjeRegistraAlSocioYRechazaUsuarioRepetidoOMenorDeEdad()
        {
            var cliente = ConCarrito("71210007", ("PP12101", 1));
            // COMPRA71210007 is the signed-in partner's own user from ConCarrito, so it is taken.
            Assert.Equal("El Usuario ingresado ya existe, inserte uno nuevo porfavor", (string)Afiliar(cliente, "RealizarCompraAfiliacionCanje", "COMPRA71210007", "71219907")["Mensaje"]);
            // A birth date ten years ago is refused, and neither refusal may leave a partner with
            // that document.
            Assert.Equal("Tiene que ser mayor de edad", (string)Afiliar(cliente, "RealizarCompraAfiliacionCanje", "NUEVO71219907", "71219907", DateTime.Now.AddYears(-10).ToString("yyyy-MM-dd"))["Mensaje"]);
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM Cliente WHERE numeroDoc = '71219907'"));

            Assert.Equal("OK", (string)Afiliar(cliente, "RealizarCompraAfiliacionCanje", "NUEVO71219907", "71219907")["Mensaje"]);
            // A canje affiliation leaves the new partner's purchase in Estado 2, where the consumo
            // canje purchase above stays at 1.
            Assert.Equal(2L, Sitio.Sql("SELECT c.Estado FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE cl.numeroDoc = '71219907'"));
        }

        [Fact]
        public void CompraRechazaStockInsuficienteMontoMinimoYProductoObligatorio()
        {
            // The first product of the cart sold out, the second in stock.
            var cliente = ConCarrito("71210008", ("PP12103", 1), ("PP12101", 2));
            // PP12103 is sold out only after it is already in the cart.
            Sitio.Sql("UPDATE StockCDR SET Cantidad = 0 WHERE IDProductoXPais = 'PP12103'");
            long stock = Stock("PP12101");
            // The purchase is refused, and the stock of both products is unchanged, so PP12101 is
            // not deducted even though it is in stock.
            Assert.StartsWith("Stock insuficiente en el Establecimiento TIENDA 121", (string)Comprar(cliente, "01")["Mensaje"]);
            Assert.Equal(new[] { 0L, stock }, new[] { Stock("PP12103"), Stock("PP12101") });
            // Restores the shared stock for the other tests.
            Sitio.Sql("UPDATE StockCDR SET Cantidad = 10 WHERE IDProductoXPais = 'PP12103'");

            // Makes PP12102 obligatory for purchase type 30. The finally block removes the rule
            // even when the assert fails, so later type 30 purchases are not refused for it.
            Sitio.Sql("INSERT INTO PromoUnica_Paquete (IdPromoU, IdProductoXPais, Pais, Maximo_uni, Obligatorio, Estado) VALUES (12101, 'PP12102', '01', 1, 1, 1);" +
                "INSERT INTO PromoUnica_by_TCompra (IdPromoU, TipoCompra) VALUES (12101, '30')");
            try
            {
                Assert.StartsWith("El producto Te 121 es obligatorio", (string)Comprar(cliente, "01")["Mensaje"]);
            }
            finally
            {
                Sitio.Sql("DELETE FROM PromoUnica_by_TCompra WHERE IdPromoU = 12101; DELETE FROM PromoUnica_Paquete WHERE IdPromoU = 12101");
            }

            // One unit of PP12103 at S/10 is below the S/.30 minimum.
            var pequeno = ConCarrito("71210009", ("PP12103", 1));
            Assert.StartsWith("La compra debe tener un monto mínimo de S/.30", (string)Comprar(pequeno, "01")["Mensaje"]);
        }

        [Fact]
        public void DetalleMuestraElTotalYElCarritoTomaElDescuentoDeSusPuntos()
        {
            // A total of S/1500 reads "1500.00", not "1.500.00".
            var grande = ConCarrito("71210010", ("PP12104", 1));
            string pagina = grande.GetAsync("DetalleDeCompra.aspx").Result.Content.ReadAsStringAsync().Result;
            Assert.Contains(">S/. 1500.00<", pagina);
            Assert.DoesNotContain("1.500", pagina);

            // 6 units reach the 100 points of "Paquete 20%": the purchase type follows and the page still opens.
            var cliente = ConCarrito("71210011", ("PP12101", 1));
            // 6 units × 20 points = 120 points, and the purchase type returned must change from 30
            // to "41".
            var actualizado = Sitio.Metodo(cliente, Pagina + "ActualizarProducto", new { idProdPais = "PP12101", nuevaCantidad = "6", tipCompra = "30", reenviarActualizar = false });
            Assert.Equal("OK", (string)actualizado["Mensaje"]);
            Assert.Equal("41", (string)actualizado["TypePurchase"]);
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("DetalleDeCompra.aspx").Result.StatusCode);

            // A purchase type without a package ("0", nothing chosen) gives no discount, not a free product.
            var sinTipo = ConCarrito("71210012", ("PP12101", 1));
            // With type "0", 2 units cost 200, twice the S/100 list price, instead of the 85 per
            // unit that type 30 gives.
            Assert.Equal(200d, (double)Sitio.Metodo(sinTipo, Pagina + "ActualizarProducto", new { idProdPais = "PP12101", nuevaCantidad = "2", tipCompra = "0", reenviarActualizar = false })["Monto"]);
        }

        [Fact]
        public void AfiliacionCanjeCuentaMedioBatidoEnLaComisionYRegistraLosPeriodosDelSocio()
        {
            // A document typed with a trailing space, a cart of line 02 and line 07.
            var cliente = ConCarrito("71210013", ("PP12101", 1), ("PP12105", 1));
            // A document with a trailing space must still be accepted.
            Assert.Equal("OK", (string)Afiliar(cliente, "RealizarCompraAfiliacionCanje", "NUEVO71219913", "71219913 ")["Mensaje"]);

            // Searches by the document without the space, so the stored numeroDoc must be trimmed.
            string idNuevo = (string)Sitio.Sql("SELECT idCliente FROM Cliente WHERE numeroDoc = '71219913'");
            // The affiliation must create both kinds of period rows for the new partner.
            Assert.True((long)Sitio.Sql("SELECT COUNT(*) FROM PeriodoCliente WHERE idCliente = '" + idNuevo + "'") > 0);
            Assert.True((long)Sitio.Sql("SELECT COUNT(*) FROM PeriodoComisionCliente WHERE idCliente = '" + idNuevo + "'") > 0);
            // Line 02 counts whole, line 07 half.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Compra c WHERE c.IdCliente = '" + idNuevo + "' AND c.montoComision > 0 AND ABS(c.montoComision - (SELECT SUM(d.PrecioPS * d.CantiPS * " +
                "CASE d.LineaSend WHEN '02' THEN 1 WHEN '07' THEN 0.5 ELSE 0 END) FROM DetalleCompra d WHERE d.Ticket = c.Ticket)) < 0.01"));
        }
    }
}
