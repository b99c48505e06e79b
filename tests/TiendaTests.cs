/*
 * Integration tests drive the TiendaSN, DetalleProducto, DetalleDeCompra and DatosPedidoSN pages
 * through the shared Sitio helper, checking cart totals, points, stock checks, promotion caps,
 * delivery data and purchase types. The static constructor seeds one store, its products, packages
 * and stock once for the class. Each test then signs in its own new partner through Socio or
 * EnTienda, adds products with Agregar or Detalle, and plants past purchases with Compra to reach
 * the cap and reservation rules. Every test uses a distinct document number so that partners,
 * carts and purchases in the shared database do not collide.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The xUnit collection keeps these tests from running in parallel with other classes in the
    /// same collection, which share the seeded database through Sitio.
    /// </summary>
    [Collection("Sitio")]
    public class TiendaTests
    {
        /// <summary>
        /// Prefix for the page methods of the shop page; the method name is appended to it, as in
        /// "TiendaSN.aspx/AgregarProducto".
        /// </summary>
        private const string Tienda = "TiendaSN.aspx/";

        /// <summary>
        /// Runs once, before the first test of the class, so every test relies on the same seeded
        /// rows and must not depend on another test's cart.
        /// </summary>
        static TiendaTests()
        {
            // A store of these tests, the CDR that serves it, and products: PP09101 (line 02, stock 5 controlled),
            // PP09102 (line 03, stock not controlled), PP09103 (line 02, capped by a package promotion), PP00704 (the insurance);
            // the packages PP09106 (2 PP09102 + 1 PP09101) and PP09107 (2 PP09101 + 1 PP09102); the promotions PP01307 (stepped),
            // PP01221 (aromatherapy kit) and PP09111 (line 11).
            Sitio.CDR("71119001");
            // Only PP09101, PP09102 and PP09103 get StockCDR rows for the store's CDR; PP09102's
            // row has ControlStock 0, which is why 40 of its units are accepted later with 0 in
            // stock. Paquete codes '02' and '91' link P9106 and P9107 to their
            // PaqueteNaturaDetalle parts, and PromoUnica_Paquete caps PP09103 at 2 units.
            Sitio.Sql("UPDATE Cliente SET IdPeruShop = 'PS91' WHERE numeroDoc = '71119001';" +
                "INSERT INTO Establecimiento (IdPeruShop, apodo, numeroDoc, ruc, Premio, Delivery) VALUES ('PS91', 'TIENDA PRUEBA', '71119001', '20100000091', 0, 1);" +
                "INSERT INTO Producto (IdProducto, Linea, PrecioUnitario, Puntos, PuntosPromocion, Corazones, Paquete, Peso) VALUES " +
                "('P9101', '02', 100, 20, 2, 1, '00', 1.5), ('P9102', '03', 50, 10, 1, 0, '00', 2), ('P9103', '02', 40, 5, 0, 0, '00', 1), ('P9704', '02', 30, 0, 0, 0, '00', 0), " +
                "('P9105', '03', 10, 0, 0, 0, '00', 0), ('P9313', '03', 5, 0, 0, 0, '00', 0), ('P9106', '03', 0, 0, 0, 0, '02', 0), ('P9107', '03', 0, 0, 0, 0, '91', 0), " +
                "('P9307', '03', 5, 0, 0, 0, '00', 0), ('P9221', '03', 5, 0, 0, 0, '00', 0), ('P9111', '11', 20, 0, 0, 0, '00', 0);" +
                "INSERT INTO PaqueteNaturaDetalle (idPaquete, idProductoGeneral, cantidadGeneral) VALUES ('02', 'P9102', 2), ('02', 'P9101', 1), ('91', 'P9101', 2), ('91', 'P9102', 1);" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais) VALUES ('PP09101', 'P9101', 'Colageno Tienda', '91001', '01'), " +
                "('PP09102', 'P9102', 'Te Verde Tienda', '91002', '01'), ('PP09103', 'P9103', 'Crema Promo Tienda', '91003', '01'), ('PP00704', 'P9704', 'Seguro Tienda', '91704', '01'), " +
                "('PP09105', 'P9105', 'Regalo Unico', '91005', '01'), ('PP01313', 'P9313', 'Promo Puntos', '91313', '01'), ('PP09106', 'P9106', 'Paquete Tienda', '91006', '01'), " +
                "('PP09107', 'P9107', 'Paquete Dos', '91007', '01'), ('PP01307', 'P9307', 'Promo Escalonada', '91307', '01'), ('PP01221', 'P9221', 'Kit Aroma', '91221', '01'), " +
                "('PP09111', 'P9111', 'Conjunto Once', '91111', '01');" +
                "INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais, ControlStock, Pais) VALUES ('71119001', 'P9101', '91001', 5, 'PP09101', 1, '01'), " +
                "('71119001', 'P9102', '91002', 0, 'PP09102', 0, '01'), ('71119001', 'P9103', '91003', 9, 'PP09103', 1, '01');" +
                "INSERT INTO PromoUnica_Paquete (IdProductoXPais, Pais, Maximo_uni, Obligatorio, Estado) VALUES ('PP09103', '01', 2, 0, 1)");
        }

        /// <summary>A partner of type 01 with its password and security question set, signed in.</summary>
        private static HttpClient Socio(string doc)
        {
            // FechaClave is set to now and a security question is stored, so that sign-in reaches
            // the success redirect. The document number doubles as idCliente and as the suffix of
            // the user name.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, tipoCliente, patrocinador, PreRegistro, FechaClave) VALUES " +
                "('" + doc + "', '" + doc + "', 'TIENDA" + doc + "', 'Clave2027', 'SOCIO', 'TIENDA', '01', '', 0, datetime('now'));" +
                "INSERT INTO PreguntaSeguridad (idCliente, Pregunta, Respuesta) VALUES ('" + doc + "', 'color', 'azul')");
            var cliente = Sitio.Cliente();
            // A successful sign-in answers 302 Found; any other status fails the calling test at
            // this point.
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(cliente, "TIENDA" + doc, "Clave2027").StatusCode);
            return cliente;
        }

        /// <summary>A partner who chose the test store and the "Consumo" purchase type, as DatosPedidoSN's script does.</summary>
        private static HttpClient EnTienda(string doc)
        {
            // The two GuardarIDCombos calls must come before the shop page is opened: without a
            // store and purchase type the page redirects to DatosPedidoSN.aspx, as the first test
            // shows.
            var cliente = Socio(doc);
            Sitio.Metodo(cliente, Tienda + "GuardarIDCombos", new { comboS = "TiendaS", idComboS = "PS91", nameComboS = "TIENDA PRUEBA" });
            Sitio.Metodo(cliente, Tienda + "GuardarIDCombos", new { comboS = "TCompra", idComboS = "30", nameComboS = "" });
            // Opening the page after the choices confirms that it answers 200 instead of
            // redirecting.
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("TiendaSN.aspx").Result.StatusCode);
            return cliente;
        }

        /// <summary>
        /// Adds a product to the cart through the shop's AgregarProducto method and returns its
        /// JSON answer. The quantity is sent as a string because the page method takes it that way.
        /// </summary>
        private static JToken Agregar(HttpClient cliente, string codigo, int cantidad)
        {
            return Sitio.Metodo(cliente, Tienda + "AgregarProducto", new { codProductoCarrito = codigo, cantidadProductos = cantidad.ToString() });
        }

        /// <summary>A purchase of the partner: estado 1 waits for payment, 2 is paid; fecha is SQLite's date expression.</summary>
        private static void Compra(string ticket, string doc, int estado, string codigo, string idPS, int cantidad, double puntos, double monto, string fecha = "datetime('now')")
        {
            // Inserts one Compra row and one DetalleCompra row with a single product. The same
            // date expression fills both FechaPago and FechaStock, so moving a purchase in time
            // also moves its stock date. puntos and monto are written into the SQL as numbers.
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente, FechaPago, FechaStock, Estado, TipoCompra, PuntosTotal, MontoAPagar) VALUES ('" + ticket + "', '" + doc + "', " + fecha + ", " + fecha +
                ", " + estado + ", 'Consumo', " + puntos + ", " + monto + ");INSERT INTO DetalleCompra (Ticket, CodigoProductoDC, IdProductoPeruShop, Cantidad) VALUES ('" + ticket + "', '" + codigo + "', '" + idPS + "', " + cantidad + ")");
        }

        [Fact]
        public void SocioEligeTiendaVeProductosYLlenaElCarrito()
        {
            var cliente = Socio("71110001");
            // Without a store and purchase type chosen, the shop page redirects to the order data
            // page.
            Assert.EndsWith("DatosPedidoSN.aspx", cliente.GetAsync("TiendaSN.aspx").Result.Headers.Location.OriginalString);
            string datos = cliente.GetStringAsync("DatosPedidoSN.aspx").Result;
            Assert.Contains("<option value=\"41\">Paquete 20%</option>", datos);

            var combo = Sitio.Metodo(cliente, Tienda + "GuardarIDCombos", new { comboS = "TiendaS", idComboS = "PS91", nameComboS = "TIENDA PRUEBA" });
            // Right after the store is chosen the cart is empty, so the amount to pay is 0.
            Assert.Equal(0d, (double)combo["MontoPago"]);
            Sitio.Metodo(cliente, Tienda + "GuardarIDCombos", new { comboS = "TCompra", idComboS = "30", nameComboS = "" });
            string tienda = cliente.GetStringAsync("TiendaSN.aspx").Result;
            Assert.Contains("data-codigo=\"PP09101\">Colageno Tienda", tienda);
            Assert.Contains(">TIENDA PRUEBA<", tienda);

            Assert.Equal("Debes agregar productos al carrito", (string)Sitio.Metodo(cliente, Tienda + "CantidadProdCarrito", new { }));
            Assert.Equal("La cantidad debe ser mayor a cero", (string)Agregar(cliente, "PP09101", 0)["Mensaje"]);
            // The 5 in the message is the StockCDR quantity seeded for PP09101; 6 units exceed it.
            Assert.Equal("Stock insuficiente en el Establecimiento TIENDA PRUEBA. Actualmente contamos con 5", (string)Agregar(cliente, "PP09101", 6)["Mensaje"]);

            // Line 02 takes the "Consumo" discount (15%), line 03 is paid in full.
            var primero = Agregar(cliente, "PP09101", 2);
            Assert.Equal("OK", (string)primero["Mensaje"]);
            Assert.Equal(170d, (double)primero["Monto"]);
            Assert.Equal(40d, (double)primero["Puntos"]);
            var segundo = Agregar(cliente, "PP09102", 1);
            Assert.Equal(new object[] { "250", 220d, 50d, 5d }, new object[] { (string)segundo["Total"], (double)segundo["Monto"], (double)segundo["Puntos"], (double)segundo["PuntosPromo"] });
            // An empty answer means the cart now holds products, in contrast to the message
            // answered for an empty cart above.
            Assert.Equal("", (string)Sitio.Metodo(cliente, Tienda + "CantidadProdCarrito", new { }));

            // More than what is left in stock answers its message and leaves the cart as it was.
            Assert.StartsWith("Stock insuficiente", (string)Agregar(cliente, "PP09101", 4)["Mensaje"]);
            string carrito = cliente.GetStringAsync("TiendaSN.aspx").Result;
            // The rendered totals still show 250 and 220, proving that the refused addition of 4
            // units (2 + 4 > 5) left the cart unchanged.
            Assert.Contains("<span id=\"LbPrecioTotal\">S/.250</span>", carrito);
            Assert.Contains("<span id=\"LbPrecioPagar\">S/.220</span>", carrito);
        }

        [Fact]
        public void PasarDeCienPuntosCambiaElTipoDeCompraYRecalculaElCarrito()
        {
            var cliente = EnTienda("71110002");
            // Two units of PP09101 give 170 after the 15% discount, and PP09102 adds 50 at full
            // price.
            Assert.Equal(170d, (double)Agregar(cliente, "PP09101", 2)["Monto"]);
            Assert.Equal(50d, (double)Agregar(cliente, "PP09102", 1)["Monto"] - 170);
            // Three more PP09101 make 5 units: 5 × 20 + 10 = 110 points, over 100, so the purchase
            // type switches to "41". The amount becomes 500 × 0.8 + 50 = 450 under the 20%
            // discount.
            var cambio = Agregar(cliente, "PP09101", 3);
            Assert.True((bool)cambio["EditTypePurchase"]);
            Assert.Equal("41", (string)cambio["TypePurchase"]);
            Assert.Equal(450d, (double)cambio["Monto"]);
            Assert.Equal(110d, (double)cambio["Puntos"]);
        }

        [Fact]
        public void PaqueteAgregaSusProductosConSuPrecioYSuStock()
        {
            var cliente = EnTienda("71110010");
            // Each PP09106 holds one PP09101, so 6 packages need 6 units against a stock of 5.
            Assert.StartsWith("Stock insuficiente", (string)Agregar(cliente, "PP09106", 6)["Mensaje"]);
            // The first part lacks stock, the last has no stock control: the message answers the first part's stock.
            Assert.Equal("Stock insuficiente en el Establecimiento TIENDA PRUEBA. Actualmente contamos con 5", (string)Agregar(cliente, "PP09107", 3)["Mensaje"]);
            // Four units of PP09102 (line 03, in full) and two of PP09101 (line 02): the points reached at the second part take the
            // line 02 discount to 20%.
            var paquete = Agregar(cliente, "PP09106", 2);
            // Four PP09102 cost 200 with 40 points; two PP09101 cost 200 less 20% = 160 with 40
            // points; together 360 and 80 points.
            Assert.Equal(new object[] { "OK", 360d, 80d }, new object[] { (string)paquete["Mensaje"], (double)paquete["Monto"], (double)paquete["Puntos"] });
            // One more package adds 2 × 10 + 20 = 40 points, giving 120.
            Assert.Equal(120d, (double)Agregar(cliente, "PP09106", 1)["Puntos"]);

            // PP09101 on its own line and inside the package: stock counts both (2 + 3 units, 5 in stock).
            var otro = EnTienda("71110011");
            Agregar(otro, "PP09101", 2);
            Assert.Equal("OK", (string)Agregar(otro, "PP09106", 1)["Mensaje"]);
            // With 2 loose units and 1 inside the package, 3 more units would make 6 against a
            // stock of 5.
            Assert.StartsWith("Stock insuficiente", (string)Agregar(otro, "PP09101", 3)["Mensaje"]);
            // Removing the single PP09101 keeps the package's own PP09101 line.
            Assert.Equal("2", (string)Sitio.Metodo(otro, "DetalleDeCompra.aspx/EliminarProducto", new { idProdPais = "PP09101" })["Mensaje"]);
        }

        [Fact]
        public void StockReservadoPorUnaCompraPendienteYProductoSinControlDeStock()
        {
            var cliente = EnTienda("71110003");
            // PP09102 has stock 0 but ControlStock 0, so 40 units are accepted.
            Assert.Equal("OK", (string)Agregar(cliente, "PP09102", 40)["Mensaje"]);
            // A purchase by another partner that still waits for payment (estado 1) holds 3 units
            // of PP09101, and the store's answer reports those 3 units as set aside.
            Compra("T911003", "71110099", 1, "PP09101", "91001", 3, 60, 300);
            Assert.StartsWith("Stock total separado (3 unds). En caso de no finalizarse la compra", (string)Agregar(cliente, "PP09101", 6)["Mensaje"]);
            // The purchase is marked paid afterwards so that it no longer stands as a pending
            // purchase in the data the other tests share.
            Sitio.Sql("UPDATE Compra SET Estado = 2 WHERE Ticket = 'T911003'");
        }

        [Fact]
        public void TopesPorPeriodoYSeguro()
        {
            var cliente = EnTienda("71110004");
            // One unit of PP09103 already bought in the current period counts toward its cap of 2.
            Compra("T911004", "71110004", 2, "PP09103", "91003", 1, 5, 40);
            // 1 bought + 2 requested = 3 exceeds the period cap of 2; 1 more unit is accepted
            // because 1 + 1 = 2.
            Assert.Equal("La cantidad máxima seleccionable por periodo es de 2", (string)Agregar(cliente, "PP09103", 2)["Mensaje"]);
            Assert.Equal("OK", (string)Agregar(cliente, "PP09103", 1)["Mensaje"]);
            // Moving the purchase 40 days back takes it out of the period, yet adding 2 units
            // fails with the plain cap message because the cart already holds 1 unit (1 + 2 > 2).
            Sitio.Sql("UPDATE Compra SET FechaPago = datetime('now', '-40 days') WHERE Ticket = 'T911004'");
            Assert.Equal("La cantidad máxima seleccionable es de 2", (string)Agregar(cliente, "PP09103", 2)["Mensaje"]);

            // The insurance is refused while the partner has no qualifying earlier purchase.
            Assert.StartsWith("No has logrado superar el primer requisito", (string)Agregar(cliente, "PP00704", 1)["Mensaje"]);
            // The date expression places the paid purchase one day after the start of the previous
            // month, after first stepping back 2 hours; it carries 40 points and 200 in amount.
            Compra("T911005", "71110004", 2, "PP09101", "91001", 2, 40, 200, "datetime('now', '-2 hours', 'start of month', '-1 month', '+1 day')");
            // More than one unit of insurance is refused in a single addition, and once 1 unit is
            // in the cart a second addition is refused as well.
            Assert.Equal("Solo puede solicitar comprar 1 Seguro MLM de Salud y Vida SN", (string)Agregar(cliente, "PP00704", 3)["Mensaje"]);
            Assert.Equal("OK", (string)Agregar(cliente, "PP00704", 1)["Mensaje"]);
            Assert.Equal("Solo puede solicitar comprar 1 Seguro MLM de Salud y Vida SN", (string)Agregar(cliente, "PP00704", 1)["Mensaje"]);
        }

        [Fact]
        public void PromocionPorPuntosYPromocionUnica()
        {
            var cliente = EnTienda("71110009");
            const string NoCumple = "No cumple con los requisitos para adquirir la promoción";
            // The points promotion is refused with an empty cart and accepted once 2 units of
            // PP09101 bring 40 points; a second unit is refused again.
            Assert.Equal(NoCumple, (string)Agregar(cliente, "PP01313", 1)["Mensaje"]);
            Agregar(cliente, "PP09101", 2);
            Assert.Equal("OK", (string)Agregar(cliente, "PP01313", 1)["Mensaje"]);
            Assert.Equal(NoCumple, (string)Agregar(cliente, "PP01313", 1)["Mensaje"]);

            // Two units of the single-use promotion's product at most, counting those the partner already bought.
            Sitio.Sql("INSERT INTO PromocionUnica (ProductoPais, FechaInicio, FechaFin, Estado, Cantidad) VALUES ('PP09105', '01/01/2020', '31/12/2099', 1, 2)");
            // One unit already bought counts toward the PromocionUnica cap of 2, so 2 more are
            // refused and 1 is accepted.
            Compra("T911009", "71110009", 2, "PP09105", "91005", 1, 0, 10);
            // The try/finally ensures the promotion row is switched off even when an assertion
            // fails, so that the remaining tests do not inherit an active cap on PP09105.
            try
            {
                Assert.Equal("Ha superado la cantidad máxima de esta promoción", (string)Agregar(cliente, "PP09105", 2)["Mensaje"]);
                Assert.Equal("OK", (string)Agregar(cliente, "PP09105", 1)["Mensaje"]);

                // Purchase type 01 does not count the units bought before, in the shop and on the product page.
                var tienda = EnTienda("71110012");
                Compra("T911012", "71110012", 2, "PP09105", "91005", 1, 0, 10);
                // Switching to purchase type "01" after entering the shop lets 2 units through
                // even though 1 was already bought, unlike the Consumo case above.
                Sitio.Metodo(tienda, Tienda + "GuardarIDCombos", new { comboS = "TCompra", idComboS = "01", nameComboS = "" });
                Assert.Equal("OK", (string)Agregar(tienda, "PP09105", 2)["Mensaje"]);
                var detalle = EnTienda("71110013");
                Compra("T911013", "71110013", 2, "PP09105", "91005", 1, 0, 10);
                // The product page has its own GuardarIDCombos, which takes no nameComboS, and the
                // same type "01" rule applies there.
                Sitio.Metodo(detalle, "DetalleProducto.aspx/GuardarIDCombos", new { comboS = "TCompra", idComboS = "01" });
                Assert.Equal("OK", (string)Sitio.Metodo(detalle, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09105", cantidadProductos = "2" })["Mensaje"]);
            }
            finally
            {
                Sitio.Sql("UPDATE PromocionUnica SET Estado = 0 WHERE ProductoPais = 'PP09105'");
            }
        }

        [Fact]
        public void ListasDeProductosYBusqueda()
        {
            var cliente = EnTienda("71110005");
            var linea = Sitio.Metodo(cliente, Tienda + "Lineas_Productos", new { Linea = "03" }).Select(p => (string)p["Codigo"]).ToList();
            Assert.Contains("PP09102", linea);
            Assert.DoesNotContain("PP09101", linea);
            var buscados = Sitio.Metodo(cliente, Tienda + "ListaProductos", new { Pais = "Peru", Buscar = "Tienda" }).Select(p => (string)p["Codigo"]).ToList();
            // The search matches the seeded names holding "Tienda"; the expected order of the
            // codes is asserted exactly, so any change in sorting breaks this line.
            Assert.Equal(new[] { "PP09101", "PP09103", "PP09106", "PP00704", "PP09102" }, buscados);

            // The search button posts the page back; the listed products are those whose name holds the text.
            string pagina = cliente.GetStringAsync("TiendaSN.aspx").Result;
            // Collects the page's hidden inputs so that the postback carries the view state. The
            // pattern only matches inputs written with name, id and value in that order; values
            // are HTML-decoded because the page encodes them, and ToDictionary throws if two
            // hidden inputs share a name.
            var campos = Regex.Matches(pagina, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // Setting __EVENTTARGET to the button's name makes the postback act as a click on the
            // name search.
            campos["__EVENTTARGET"] = "btnBuscarByNombre";
            campos["txtNomProducto"] = "Verde";
            string resultado = cliente.PostAsync("TiendaSN.aspx", new FormUrlEncodedContent(campos)).Result.Content.ReadAsStringAsync().Result;
            Assert.Contains("data-codigo=\"PP09102\"", resultado);
            Assert.DoesNotContain("data-codigo=\"PP09101\"", resultado);
        }

        [Fact]
        public void DatosDeEntregaYTipoDeCliente()
        {
            var cliente = EnTienda("71110006");
            // Delivery is offered because the seeded store has Delivery = 1; the data is not valid
            // until it has been saved in the session.
            Assert.True((bool)Sitio.Metodo(cliente, Tienda + "ShowDelivery", new { }));
            Assert.False((bool)Sitio.Metodo(cliente, Tienda + "IsValidateDataDelivery", new { }));
            Agregar(cliente, "PP09101", 2);
            var direccion = new Dictionary<string, string> { ["PaisId"] = "01", ["DepartamentoId"] = "0115", ["ProvinciaId"] = "011501", ["DistritoId"] = "01150122",
                ["Direccion"] = "av. sol 1", ["Refererencia"] = "parque", ["Nombres_ApellidosDestinatario"] = "ANA RIOS", ["DocumentoDestinatario"] = "71110006", ["CelularDestinatario"] = "999888777" };
            // Saving the address answers 16 with 2 units of PP09101 in the cart; after one more
            // unit is added the delivery price answered becomes 19.
            Assert.Equal(16d, (double)Sitio.Metodo(cliente, Tienda + "SaveDataDeliverySession", new { data = direccion }));
            Assert.Equal("av. sol 1", (string)Sitio.Metodo(cliente, Tienda + "GetDataDeliverySession", new { })["Direccion"]);
            Assert.True((bool)Sitio.Metodo(cliente, Tienda + "IsValidateDataDelivery", new { }));
            Assert.Equal(19d, (double)Agregar(cliente, "PP09101", 1)["PrecioDelivery"]);

            var tipo = Sitio.Metodo(cliente, Tienda + "ObtenerTipoCliente", new { });
            // Before any pre-registered partner is chosen, val1 is empty and the purchase type is
            // the Consumo "30" set by EnTienda.
            Assert.Equal(new[] { "", "71110006", "01", "30" }, new[] { (string)tipo["val1"], (string)tipo["idCliente"], (string)tipo["tipoCliente"], (string)tipo["tipoCompra"] });

            // Buying for a partner it pre-registered takes that partner's package as the purchase type.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, tipoCliente, patrocinador, PreRegistro, Packete) VALUES " +
                "('71110016', '71110016', 'PRE71110016', 'x', 'PRE', 'SOCIO', '05', '71110006', 1, '41')");
            Assert.Contains(">71110016 - PRE SOCIO</option>", cliente.GetStringAsync("TiendaSN.aspx").Result);
            Assert.Equal("41", (string)Sitio.Metodo(cliente, Tienda + "GuardarIDCombos", new { comboS = "Pregis", idComboS = "71110016", nameComboS = "" })["IdPaquete"]);
            tipo = Sitio.Metodo(cliente, Tienda + "ObtenerTipoCliente", new { });
            // After the choice, the client type reported is the pre-registered partner's '05' and
            // the purchase type becomes its package '41'.
            Assert.Equal(new[] { "05", "41" }, new[] { (string)tipo["val1"], (string)tipo["tipoCompra"] });
        }

        [Fact]
        public void DetalleProductoAgregaAlCarrito()
        {
            var cliente = EnTienda("71110007");
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("DetalleProducto.aspx").Result.StatusCode);
            Assert.Equal("Colageno Tienda", (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/DatosProducto", new { idProductoS = "PP09101" }).Single()["NombreProducto"]);
            Sitio.Metodo(cliente, "DetalleProducto.aspx/GuardarIDCombos", new { comboS = "MPago", idComboS = "10" });
            // The pattern accepts the selected attribute on either side of the value, because the
            // HTML can render the two in either order.
            Assert.Matches("<option (selected=\"selected\" value=\"10\"|value=\"10\" selected=\"selected\")>TUPAY", cliente.GetStringAsync("DetalleProducto.aspx").Result);
            var agregado = Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09102", cantidadProductos = "2" });
            Assert.Equal(new[] { "OK", "100" }, new[] { (string)agregado["Mensaje"], ((double)agregado["Monto"]).ToString() });
            Assert.Equal("Stock insuficiente en el Establecimiento TIENDA PRUEBA. Actualmente contamos con 5",
                (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09101", cantidadProductos = "9" })["Mensaje"]);
            // A package whose first part lacks stock and whose last part has no stock control answers the first part's stock.
            Assert.Equal("Stock insuficiente en el Establecimiento TIENDA PRUEBA. Actualmente contamos con 5",
                (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09107", cantidadProductos = "3" })["Mensaje"]);
            // Stock counts PP09101 on its own line and inside the package (2 + 2 units, 5 in stock).
            Assert.Equal("OK", (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09101", cantidadProductos = "2" })["Mensaje"]);
            Assert.Equal("OK", (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09107", cantidadProductos = "1" })["Mensaje"]);
            Assert.StartsWith("Stock insuficiente",
                (string)Sitio.Metodo(cliente, "DetalleProducto.aspx/AgregarProducto", new { codProductoCarrito = "PP09101", cantidadProductos = "2" })["Mensaje"]);
        }

        [Fact]
        public void DatosPedidoSinTipoDeCompraYPostbackConservaElPaquete()
        {
            // An anonymous client still gets 200 from the order data page.
            Assert.Equal(HttpStatusCode.OK, Sitio.Cliente().GetAsync("DatosPedidoSN.aspx").Result.StatusCode);

            var cliente = Socio("71110014");
            string pagina = cliente.GetStringAsync("DatosPedidoSN.aspx").Result;
            var campos = Regex.Matches(pagina, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // Choosing type "43" and posting the hidden fields back must render the page with
            // option 43 still selected.
            campos["selectTipoCliente"] = "43";
            string resultado = cliente.PostAsync("DatosPedidoSN.aspx", new FormUrlEncodedContent(campos)).Result.Content.ReadAsStringAsync().Result;
            Assert.Matches("<option (selected=\"selected\" value=\"43\"|value=\"43\" selected=\"selected\")>", resultado);
        }

        /// <summary>
        /// Calls a page method of DetalleDeCompra.aspx, the cart detail page, with the given
        /// parameters and returns its JSON answer.
        /// </summary>
        private static JToken Detalle(HttpClient cliente, string metodo, object parametros)
        {
            return Sitio.Metodo(cliente, "DetalleDeCompra.aspx/" + metodo, parametros);
        }

        [Fact]
        public void CarritoEliminarAplicaLosTopesAlProductoDeCadaPromocion()
        {
            // PP09102 is the first row; 80 points let one unit of the stepped promotion in.
            var cliente = EnTienda("71110015");
            // 4 × 10 + 2 × 20 = 80 points in the cart before the promotions are added; each
            // addition must answer OK or the setup fails.
            foreach (var (codigo, cantidad) in new[] { ("PP09102", 4), ("PP09101", 2), ("PP01307", 1), ("PP09111", 1), ("PP01221", 1) })
            {
                Assert.Equal("OK", (string)Agregar(cliente, codigo, cantidad)["Mensaje"]);
            }
            Compra("T911015", "71110015", 2, "PP01307", "91307", 3, 0, 15);
            Compra("T911016", "71110015", 2, "PP09111", "91111", 3, 0, 60);
            Compra("T911017", "71110015", 2, "PP01221", "91221", 1, 0, 5);

            // Removing PP09101 drops the cart to 40 points; the answer asks to update the kit to
            // at most 1 unit.
            var kit = Detalle(cliente, "EliminarProducto", new { idProdPais = "PP09101" });
            Assert.Equal(new[] { "Actualizar", "PP01221", "1" }, new[] { (string)kit["AccionPromocion"], (string)kit["ProductoAccion"], (string)kit["CantidadMaximaAccion"] });
            var conjunto = Detalle(cliente, "EliminarProducto", new { idProdPais = "PP01221" });
            Assert.Equal(new[] { "Actualizar", "PP09111", "3" }, new[] { (string)conjunto["AccionPromocion"], (string)conjunto["ProductoAccion"], (string)conjunto["CantidadMaximaAccion"] });
            // More units recorded than the 40 points allow: the stepped promotion leaves the cart.
            var escalonada = Detalle(cliente, "EliminarProducto", new { idProdPais = "PP09111" });
            Assert.Equal(new[] { "Eliminar", "PP01307" }, new[] { (string)escalonada["AccionPromocion"], (string)escalonada["ProductoAccion"] });
        }

        [Fact]
        public void CarritoActualizarAplicaLosTopesAlProductoQueCambia()
        {
            var cliente = EnTienda("71110017");
            // Here the cart starts with 1 × 10 + 2 × 20 = 50 points.
            foreach (var (codigo, cantidad) in new[] { ("PP09102", 1), ("PP09101", 2), ("PP01307", 1), ("PP09111", 1), ("PP01221", 1) })
            {
                Assert.Equal("OK", (string)Agregar(cliente, codigo, cantidad)["Mensaje"]);
            }
            Compra("T911018", "71110017", 2, "PP01307", "91307", 3, 0, 15);
            Compra("T911019", "71110017", 2, "PP01221", "91221", 1, 0, 5);

            // A line 11 product in the cart does not cap another product at three; the stepped promotion, over its allowance, is removed.
            var te = Detalle(cliente, "ActualizarProducto", new { idProdPais = "PP09102", nuevaCantidad = "4", tipCompra = "30", reenviarActualizar = false });
            Assert.Equal(new[] { "OK", "Eliminar", "PP01307" }, new[] { (string)te["Mensaje"], (string)te["AccionPromocion"], (string)te["ProductoAccion"] });
            // The aromatherapy kit is limited by its own units bought.
            Assert.Equal("No cumple con los requisitos para aumentar la promoción", (string)Detalle(cliente, "ActualizarProducto",
                new { idProdPais = "PP01221", nuevaCantidad = "1", tipCompra = "30", reenviarActualizar = false })["Mensaje"]);
        }

        [Fact]
        public void InicioMandaAIndexYMisComprasAbre()
        {
            var cliente = Socio("71110008");
            // A paid purchase of 7 units of PP09102 gives the partner a history for the purchases
            // page.
            Compra("T911008", "71110008", 2, "PP09102", "91002", 7, 70, 350);
            // The home page answers a redirect whose target ends in Index.aspx.
            Assert.EndsWith("Index.aspx", cliente.GetAsync("Default.aspx").Result.Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("MisComprasV2.aspx").Result.StatusCode);
        }
    }
}
