/*
 * Drives the CDR stock pages end to end against one shared site. Helpers seed products and a
 * signed-in CDR, build the order rows the pages post, stock the warehouse that orders draw from,
 * and read a CDR's stock. The tests cover stock management, placing orders with their balance,
 * duplicate and stock checks, approval and rejection on the main and Bolivia pages, payment links,
 * vouchers, reports and pages refused before the terms are accepted. Stock is checked as counts:
 * an order takes units from the warehouse at once, approval adds them to the CDR, and rejection
 * returns them. Each test uses its own product and CDR ids.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shares the "Sitio" collection, so these tests run one after another with the other classes
    /// that use the same database.
    /// </summary>
    [Collection("Sitio")]
    public class PedidosCDRTests
    {
        /// <summary>
        /// Page prefixes with trailing slashes, to which method names are appended.
        /// </summary>
        private const string Stock = "GestionarStock.aspx/", Solicitar = "SolicitarStockCDR.aspx/", Aprobar = "AprobarPedidosCDR.aspx/";

        /// <summary>A product sold in a country (UnidadPresentacion 1, CDR price 12.5); answers its IdProductoxPais.</summary>
        private static string Producto(string id, string pais = "01")
        {
            // The ProductoPais id is "PP"+id and the shop code is "PS"+id, which Fila rebuilds
            // from the id; the CDR price of 12.5 drives every amount below, e.g. 2 units are 25.
            Sitio.Sql("INSERT INTO Producto (IdProducto, UnidadPresentacion, precioCDR, PrecioUnitario, Pais) VALUES ('" + id + "', 1, 12.5, 20, '" + pais + "'); " +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Foto, Pais, Prod_Promo) VALUES ('PP" + id + "', '" + id + "', 'PRODUCTO " + id + "', 'PS" + id + "', '" + id + ".png', '" + pais + "', 0)");
            return "PP" + id;
        }

        /// <summary>A CDR who accepted the terms, with its personal data, a store, a line of credit of 1000; signed in.</summary>
        private static HttpClient CDR(string dni, string pais = "01")
        {
            Sitio.CDR(dni, pais);
            // The store id "TIENDA"+dni is what RellenarStockPS is queried with after an approval.
            // The credit line of 1000 is what the order page shows. The 2000 row goes into
            // MontosValidacion only while that table is empty, so it sets the threshold the
            // Validar_SD_2000 checks use.
            Sitio.Sql("UPDATE Cliente SET correo = 'yw" + dni + "@mail.example', IdPeruShop = 'TIENDA" + dni + "', direccion = 'AV. LIMA 1', nombre = 'ANA' WHERE numeroDoc = '" + dni + "'; " +
                "INSERT INTO AprobacionTerminosCDR (IdCliente) VALUES ('" + dni + "'); INSERT INTO LimiteSD VALUES ('" + dni + "', 10, 0); " +
                "INSERT INTO DatosPersonalesCDR (DniCDR, Nombres, ApellidoPat, ApellidoMat, Documento) VALUES ('" + dni + "', 'ANA', 'PEREZ', 'LOPEZ', '" + dni + "'); " +
                "INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (0, '" + dni + "', 0, 1000); " +
                "INSERT INTO MontosValidacion (Monto, Descripcion) SELECT 2000, 'YW' WHERE NOT EXISTS (SELECT 1 FROM MontosValidacion)");
            var cliente = Sitio.Cliente();
            // Signs in as "CDR"+dni with password "x"; a 302 answer means the sign-in worked.
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(cliente, "CDR" + dni, "x").StatusCode);
            return cliente;
        }

        /// <summary>
        /// Builds one row in the shape the stock pages post, with quantity and subtotal as strings,
        /// e.g. Fila("PPT9011", 2, 25) gives codigo "T9011", PS "PST9011", cantidad "2" and
        /// subTotal "25.00"; the invariant culture keeps the decimal point whatever the machine's
        /// culture.
        /// </summary>
        private static object Fila(string idpp, int cantidad, double subTotal = 0)
        {
            string id = idpp.Substring(2);
            return new { codigo = id, PS = "PS" + id, imgP = id + ".png", cantidad = cantidad.ToString(), idProductoPais = idpp, controlStock = true, prodPromo = false, subTotal = subTotal.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) };
        }

        private static int Cantidad(HttpClient admin, string dni, string idpp)
        {
            // Single throws if the product is missing from that stock listing or appears twice.
            return (int)Sitio.Metodo(admin, Stock + "ListarProductosxStock", new { dniCDR = dni }).Single(p => (string)p["IDProductoXPais"] == idpp)["Cantidad"];
        }

        private static JToken Pedir(HttpClient cdr, string tipo, params object[] filas)
        {
            // Sends all payment amounts as zero; the answer's single element carries codigo and
            // mensaje, and the order amounts checked later come from the product prices.
            return Sitio.Metodo(cdr, Solicitar + "RegistrarStock", new { prueba = filas, TipoPagoS = tipo, montoPagoS = 0, montoLCS = 0, montoComisionS = 0, tipoPagotx = "TIPO " + tipo }).Single();
        }

        /// <summary>The warehouse 99966698 (whence orders take their stock) holds 100 of each product.</summary>
        private static HttpClient Almacen(params string[] productos)
        {
            var admin = Sitio.Administrador("admin1");
            // Runs as admin1 and returns that client, which the tests use to read stock counts.
            Assert.True((bool)Sitio.Metodo(admin, Stock + "RegistrarStock", new { prueba = productos.Select(p => Fila(p, 100)), CDR = "99966698" }));
            return admin;
        }

        [Fact]
        public void GestionarStock_RegistraYActualizaElStockDeUnCDR()
        {
            string a = Producto("T9001"), b = Producto("T9002");
            // Creates the CDR without signing it in; only the administrator uses it.
            Sitio.CDR("70009001");
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("GestionarStock.aspx").Result.StatusCode);
            Assert.Contains(Sitio.Metodo(admin, Stock + "ListadoCDRCombo", new { }), c => (string)c["DNICDR"] == "70009001");
            Assert.Contains(Sitio.Metodo(admin, Stock + "ListarCDRStock", new { }), c => (string)c["DNICDR"] == "99966698");
            Assert.Contains(Sitio.Metodo(admin, Stock + "ListarProductosRegistro", new { CDR = "70009001" }), p => (string)p["IDProductoXPais"] == a && (string)p["IDPS"] == "PST9001");

            Assert.True((bool)Sitio.Metodo(admin, Stock + "RegistrarStock", new { prueba = new[] { Fila(a, 7), Fila(b, 3) }, CDR = "70009001" }));
            Assert.Equal(new[] { 7, 3 }, new[] { a, b }.Select(p => Cantidad(admin, "70009001", p)));
            // The second row has a null quantity, and the count that follows shows that row keeps
            // its 3 while the first goes from 7 to 12.
            Assert.True((bool)Sitio.Metodo(admin, Stock + "ActualizarStock", new { prueba = new[] { Fila(a, 12), new { codigo = "T9002", cantidad = (string)null, idProductoPais = b } }, CDR = "70009001" }));
            Assert.Equal(new[] { 12, 3 }, new[] { a, b }.Select(p => Cantidad(admin, "70009001", p)));

            // Neither an anonymous client nor the second administrator may write, and every
            // listing answers JSON null for them.
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin2") })
            {
                Assert.False((bool)Sitio.Metodo(ajeno, Stock + "RegistrarStock", new { prueba = new[] { Fila(b, 40) }, CDR = "70009001" }));
                Assert.False((bool)Sitio.Metodo(ajeno, Stock + "ActualizarStock", new { prueba = new[] { Fila(a, 90) }, CDR = "70009001" }));
                foreach (var (metodo, parametros) in new (string, object)[] { ("ListarCDRStock", new { }), ("ListadoCDRCombo", new { }), ("ListarProductosxStock", new { dniCDR = "70009001" }), ("RellenarStockPS", new { cdrPS = "TIENDA70009001" }) })
                    Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Stock + metodo, parametros).Type);
            }
            Assert.Equal(new[] { 12, 3 }, new[] { a, b }.Select(p => Cantidad(admin, "70009001", p)));
            // Only the accepted update logs a row; the refused calls add none.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Accion = 'Actualizar Stock' AND Detalle = 'CDR: 70009001'"));
        }

        [Fact]
        public void SolicitarStockCDR_PideConLineaDeCreditoYRechazaDuplicadosSaldoYStock()
        {
            string a = Producto("T9011"), b = Producto("T9012");
            var admin = Almacen(a, b);
            var cdr = CDR("70009011");
            string pagina = cdr.GetAsync("SolicitarStockCDR.aspx").Result.Content.ReadAsStringAsync().Result;
            // The page shows the 1000 credit line, the CDR's name and the credit-line payment
            // option.
            Assert.Contains("<span id=\"txtLineaCredito\">1000</span>", pagina);
            Assert.Contains("CDR 70009011", pagina);
            Assert.Contains("<option value=\"3\">LINEA DE CREDITO</option>", pagina);
            Assert.Contains(Sitio.Metodo(cdr, Solicitar + "ListaProductosCombo", new { tipoCompra = "3" }), p => (string)p["IdProducto"] == "T9011");
            Assert.Equal("PST9012", (string)Sitio.Metodo(cdr, Solicitar + "ListarDatosProductosCDR", new { IDPRODUCTO = "T9012" }).Single()["IdProductoPeruShop"]);

            // Credit line order: 2 × 12.5 = 25 plus 4 × 12.5 = 50, for the 75 checked as Monto.
            var respuesta = Pedir(cdr, "3", Fila(a, 2, 25), Fila(b, 4, 50));
            Assert.Equal(1, (int)respuesta["codigo"]);
            var pedido = Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Single();
            Assert.Equal(75.0, (double)pedido["Monto"]);
            Assert.Equal("PENDIENTE", (string)pedido["Estado"]);
            Assert.Equal("YW-" + pedido["IdSolicitud"] + ".pdf", (string)pedido["PDF"]);
            var productos = Sitio.Metodo(cdr, Solicitar + "ListarProductosxSolicitud", new { idSolicitud = (string)pedido["IdSolicitud"] });
            Assert.Equal(new[] { "T9011:2", "T9012:4" }, productos.Select(p => p["IDProducto"] + ":" + p["Cantidad"]).OrderBy(p => p));
            // Another CDR, or nobody, sees no products of this order.
            foreach (var otro in new[] { CDR("70009012"), Sitio.Cliente() })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(otro, Solicitar + "ListarProductosxSolicitud", new { idSolicitud = (string)pedido["IdSolicitud"] }).Type);
            }
            // The warehouse loses the units as soon as the order is placed, before any approval:
            // 100 − 2 = 98 and 100 − 4 = 96.
            Assert.Equal(new[] { 98, 96 }, new[] { a, b }.Select(p => Cantidad(admin, "99966698", p)));
            Assert.True((bool)Sitio.Metodo(cdr, Solicitar + "CantidadPendientesCDR_TipoPago", new { TipoPago = 3 })["pendientes"]);
            // 75 fits within 1000 and 1500 does not.
            Assert.True((bool)Sitio.Metodo(cdr, Solicitar + "ValidarLimiteSD", new { montoPagoS = 75, montoSD = 1000 }));
            Assert.False((bool)Sitio.Metodo(cdr, Solicitar + "ValidarLimiteSD", new { montoPagoS = 1500, montoSD = 1000 }));
            // Against the 2000 threshold, 75 answers false and 2500 answers true.
            Assert.False((bool)Sitio.Metodo(cdr, Solicitar + "Validar_SD_2000", new { montoPagoS = 75 }));
            Assert.True((bool)Sitio.Metodo(cdr, Solicitar + "Validar_SD_2000", new { montoPagoS = 2500 }));

            Assert.StartsWith("Existe un producto duplicado", (string)Pedir(cdr, "3", Fila(a, 1, 10), Fila(a, 1, 10))["mensaje"]);
            // The amount is the products' own price (81 x 12.5), whatever subtotal the page sends.
            Assert.Equal("El pedido supera el monto de su Saldo Disponible", (string)Pedir(cdr, "3", Fila(a, 81))["mensaje"]);
            // 81 × 12.5 = 1012.5 is over the 1000 line above. Here 97 units are asked while the
            // warehouse holds 96, so the answer has codigo 2 and names the shop code.
            var sinStock = Pedir(cdr, "10", Fila(b, 97, 1212.5));
            Assert.Equal(2, (int)sinStock["codigo"]);
            Assert.Contains("PST9012", (string)sinStock["mensaje"]);
            // None of the refused orders was saved.
            Assert.Single(Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }));
        }

        [Fact]
        public void AprobarPedidosCDR_ApruebaUnPedidoYRechazaOtro()
        {
            string a = Producto("T9021"), b = Producto("T9022");
            var admin = Almacen(a, b);
            var cdr = CDR("70009021");
            Assert.Equal(1, (int)Pedir(cdr, "3", Fila(a, 5, 62.5))["codigo"]);
            Assert.Equal(1, (int)Pedir(cdr, "3", Fila(b, 2, 25))["codigo"]);

            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("AprobarPedidosCDR.aspx").Result.StatusCode);
            // Relies on the CDR's listing putting the earlier order last.
            int primero = (int)Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Last()["IdSolicitud"];
            // Nobody, and an administrator whom the page does not admit, neither list, approve nor reject the orders.
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin2") })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Aprobar + "ListarSolicitudesTotales", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, Aprobar + "AprobarSolicitudCDR", new { idSolicitud = primero.ToString(), dni = "70009021", fecha = DateTime.Now.ToString("dd/MM/yyyy"), monto = 62.5, tipoCompra = "3", txTipoCompra = "LINEA DE CREDITO" }));
                // The answer is not read; the states and counts checked next show that nothing
                // changed. primero + 1 is taken as the id of the second order.
                Sitio.Metodo(ajeno, Aprobar + "EliminarSolicitudCDR", new { idPedido = primero + 1, documento = "70009021", TipoPagoS = "3" });
            }
            Assert.Equal(new[] { "PENDIENTE", "PENDIENTE" }, Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Select(p => (string)p["Estado"]));
            // 100 − 5 = 95 and 100 − 2 = 98, unchanged by the refused calls.
            Assert.Equal(new[] { 95, 98 }, new[] { a, b }.Select(p => Cantidad(admin, "99966698", p)));
            // A window from two days back to tomorrow, sent as dd/MM/yyyy text, holds both of
            // today's orders.
            var listado = Sitio.Metodo(admin, Aprobar + "ListarSolicitudesTotalesFiltro", new { fecha1 = DateTime.Now.AddDays(-2).ToString("dd/MM/yyyy"), fecha2 = DateTime.Now.AddDays(1).ToString("dd/MM/yyyy") })
                .Where(p => (string)p["DNICDR"] == "70009021").ToList();
            Assert.Equal(2, listado.Count);
            // The unfiltered listing gives the same ids in the same order.
            Assert.Equal(listado.Select(p => (int)p["IdSolicitud"]), Sitio.Metodo(admin, Aprobar + "ListarSolicitudesTotales", new { }).Where(p => (string)p["DNICDR"] == "70009021").Select(p => (int)p["IdSolicitud"]));
            // Relies on listado[0] being the 5-unit order of the first product, whose amount of
            // 62.5 is sent with the approval.
            var lineaCredito = listado[0];
            Assert.True((bool)Sitio.Metodo(admin, Aprobar + "AprobarSolicitudCDR", new { idSolicitud = (string)lineaCredito["IdSolicitud"], dni = "70009021", fecha = (string)lineaCredito["FechaSolicitud"], monto = 62.5, tipoCompra = "3", txTipoCompra = "LINEA DE CREDITO" }));

            var aprobado = Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Single(p => (int)p["IdSolicitud"] == (int)lineaCredito["IdSolicitud"]);
            Assert.Equal("APROBADO", (string)aprobado["Estado"]);
            // After approval, the store's shop listing holds exactly one row: the approved
            // product, quantity "5".
            var recibido = Sitio.Metodo(admin, Stock + "RellenarStockPS", new { cdrPS = "TIENDA70009021" }).Single();
            Assert.Equal(new[] { "PST9021", "5" }, new[] { (string)recibido["IDPPS"], (string)recibido["cantidad"] });
            Assert.Matches("^[0-9]+$", (string)aprobado["IDOP"]);
            Assert.Equal(5, Cantidad(admin, "70009021", a));
            // The approved amount is recorded against the credit line.
            Assert.Equal(62.5, Sitio.Sql("SELECT Monto_General FROM SustraccionComisionesLC WHERE DniCDR = '70009021' AND Concepto = 'LINEA CREDITO'"));

            var otro = listado[1];
            Sitio.Metodo(admin, Aprobar + "EliminarSolicitudCDR", new { idPedido = (int)otro["IdSolicitud"], documento = "70009021", TipoPagoS = "3" });
            // Rejecting the 2-unit order brings the warehouse back from 98 to 100.
            Assert.Equal(100, Cantidad(admin, "99966698", b));
            Assert.DoesNotContain(Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }), p => (int)p["IdSolicitud"] == (int)otro["IdSolicitud"]);
            Assert.Empty(Sitio.Metodo(admin, Aprobar + "ListarProductosxSolicitud", new { idSolicitud = (string)otro["IdSolicitud"] }));
        }

        [Fact]
        public void AprobarPedidosCDR_Bolivia_ApruebaUnaCompraAdicionalConSuInversion()
        {
            string a = Producto("T9031", "02");
            var admin = Sitio.Administrador("admin1");
            // Bolivian products are stocked in warehouse 00005874 rather than 99966698.
            Assert.True((bool)Sitio.Metodo(admin, Stock + "RegistrarStock", new { prueba = new[] { Fila(a, 50) }, CDR = "00005874" }));
            var cdr = CDR("70009031", "02");
            Assert.Equal(1, (int)Pedir(cdr, "10", Fila(a, 3, 37.5))["codigo"]);
            // 50 − 3 = 47, so the Bolivian order drew from that warehouse.
            Assert.Equal(47, Cantidad(admin, "00005874", a));

            // An anonymous client and admin1 are both refused on the Bolivia page, and the order
            // stays pending after each.
            foreach (var otro in new[] { Sitio.Cliente(), admin })
            {
                int id = (int)Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Single()["IdSolicitud"];
                Assert.False((bool)Sitio.Metodo(otro, "AprobarPedidosCDR_Bolivia.aspx/AprobarSolicitudCDR", new { idSolicitud = id.ToString(), dni = "70009031", fecha = DateTime.Now.ToString("dd/MM/yyyy"), monto = 37.5, tipoCompra = "10", txTipoCompra = "ADICIONAL DEPOSITO" }));
                Sitio.Metodo(otro, "AprobarPedidosCDR_Bolivia.aspx/EliminarSolicitudCDR", new { idPedido = id, documento = "70009031", TipoPagoS = "10" });
                Assert.Equal("PENDIENTE", (string)Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Single()["Estado"]);
            }
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM InversionCDR WHERE DNICDR = '70009031'"));

            // admin4 is let into the Bolivia page, and only that page lists the order.
            var boliviano = Sitio.Administrador("admin4");
            Assert.Equal(HttpStatusCode.OK, boliviano.GetAsync("AprobarPedidosCDR_Bolivia.aspx").Result.StatusCode);
            var pedido = Sitio.Metodo(boliviano, "AprobarPedidosCDR_Bolivia.aspx/ListarSolicitudesTotales", new { }).Single(p => (string)p["DNICDR"] == "70009031");
            Assert.DoesNotContain(Sitio.Metodo(admin, Aprobar + "ListarSolicitudesTotales", new { }), p => (string)p["DNICDR"] == "70009031");
            Assert.True((bool)Sitio.Metodo(boliviano, "AprobarPedidosCDR_Bolivia.aspx/AprobarSolicitudCDR", new { idSolicitud = (string)pedido["IdSolicitud"], dni = "70009031", fecha = (string)pedido["FechaSolicitud"], monto = 37.5, tipoCompra = "10", txTipoCompra = "ADICIONAL DEPOSITO" }));
            Assert.Equal(3, Cantidad(admin, "70009031", a));
            // The investment row carries the order amount, 3 × 12.5 = 37.5, with type 10.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM InversionCDR WHERE DNICDR = '70009031' AND IdInicial = '0' AND TipoCompra = 10 AND Monto = 37.5"));
            Assert.Equal("PST9031", (string)Sitio.Metodo(admin, Stock + "RellenarStockPS", new { cdrPS = "TIENDA70009031" }).Single()["IDPPS"]);
        }

        [Fact]
        public void SolicitarStockCDR_PagoEfectivoYTupayDevuelvenSuUrlYQuedanSinPagar()
        {
            string a = Producto("T9041");
            Almacen(a);
            var cdr = CDR("70009041");
            string cip = (string)Pedir(cdr, "1", Fila(a, 2, 25))["mensaje"];
            // For payment type 1 the answer's mensaje is a URL whose last path segment is the CIP
            // code stored with the purchase.
            Assert.Matches("^http://127.0.0.1:[0-9]+/cip/[0-9]+$", cip);
            var pe = Sitio.Metodo(cdr, "ListadoComprasPECDR.aspx/ListaPedidosPE", new { }).Single();
            Assert.Equal(cip.Substring(cip.LastIndexOf('/') + 1), (string)pe["CIP"]);
            Assert.Equal(25.0, (double)pe["Monto"]);
            Assert.False((bool)pe["Pagado"]);
            // Fetching that URL answers JSON whose pagado is false.
            Assert.False((bool)JObject.Parse(new HttpClient().GetStringAsync(cip).Result)["pagado"]);

            string tupay = (string)Pedir(cdr, "16", Fila(a, 1, 12.5))["mensaje"];
            Assert.Matches("^http://127.0.0.1:[0-9]+/v3/checkout/[0-9]+$", tupay);
            // Payment type 16 is listed with its checkout URL, status CREATED and the amount of
            // one unit, 12.5.
            var deposito = Sitio.Metodo(cdr, "ListadoComprasTupay_YW.aspx/ListaPedidosTupayYW", new { }).Single();
            Assert.Equal(tupay, (string)deposito["URL"]);
            Assert.Equal("CREATED", (string)deposito["Status"]);
            Assert.True((bool)deposito["Estado"]);
            Assert.Equal(12.5m, (decimal)deposito["Monto"]);
        }

        [Fact]
        public void AgregarComprobante_RegistraElVoucherYElCanjeDeLosPedidosPendientes()
        {
            string a = Producto("T9051");
            Almacen(a);
            var cdr = CDR("70009051");
            Pedir(cdr, "11", Fila(a, 1, 12.5));
            Pedir(cdr, "14", Fila(a, 1, 12.5));
            Assert.Equal(HttpStatusCode.OK, cdr.GetAsync("AgregarComprobante.aspx").Result.StatusCode);
            // Each page lists only its own payment type: 11 for the voucher page and 14 for the
            // exchange page.
            var deposito = Sitio.Metodo(cdr, "AgregarComprobante.aspx/ListarSolicitudesGeneradas", new { }).Single();
            var canje = Sitio.Metodo(cdr, "AgregarComprobanteCanje_CDR.aspx/ListarSolicitudesGeneradas", new { }).Single();
            Assert.Equal(new[] { "11", "14" }, new[] { (string)deposito["TipoPago"], (string)canje["TipoPago"] });

            // Nobody, and another CDR, registers a file against this CDR's orders.
            foreach (var otro in new[] { Sitio.Cliente(), CDR("70009052") })
            {
                Assert.False((bool)Sitio.Metodo(otro, "AgregarComprobante.aspx/RegistroVoucher", new { idPedido = (int)deposito["IdSolicitud"], archivoS = "otro.jpg" }));
                Assert.False((bool)Sitio.Metodo(otro, "AgregarComprobanteCanje_CDR.aspx/RegistroCanje", new { idPedido = (int)canje["IdSolicitud"], archivoS = "otro.jpg" }));
            }
            // The refused calls stored no file on this CDR's orders.
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM SolicitudCDR WHERE Voucher IS NOT NULL AND DNICDR = '70009051'"));

            Assert.True((bool)Sitio.Metodo(cdr, "AgregarComprobante.aspx/RegistroVoucher", new { idPedido = (int)deposito["IdSolicitud"], archivoS = "voucher1.jpg" }));
            Assert.True((bool)Sitio.Metodo(cdr, "AgregarComprobanteCanje_CDR.aspx/RegistroCanje", new { idPedido = (int)canje["IdSolicitud"], archivoS = "canje1.jpg" }));
            // An order with a voucher leaves the voucher page's list.
            Assert.Empty(Sitio.Metodo(cdr, "AgregarComprobante.aspx/ListarSolicitudesGeneradas", new { }));
            // The exchange file is stored in the same Voucher column of SolicitudCDR.
            Assert.Equal("canje1.jpg", Sitio.Sql("SELECT Voucher FROM SolicitudCDR WHERE IdSolicitud = " + canje["IdSolicitud"]));
        }

        [Fact]
        public void Reportes_ProductosMasPedidosYTop50DeClientesDelPeriodo()
        {
            string a = Producto("T9061"), b = Producto("T9062");
            var admin = Almacen(a, b);
            var cdr = CDR("70009061");
            Pedir(cdr, "3", Fila(a, 1, 12.5), Fila(b, 6, 75));
            var pedido = Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }).Single();
            // 87.5 is 12.5 for one unit plus 75 for six.
            Assert.True((bool)Sitio.Metodo(admin, Aprobar + "AprobarSolicitudCDR", new { idSolicitud = (string)pedido["IdSolicitud"], dni = "70009061", fecha = (string)pedido["FechaSolicitud"], monto = 87.5, tipoCompra = "3", txTipoCompra = "LINEA DE CREDITO" }));
            var hoy = DateTime.Now.AddHours(-2);
            // The period spans the whole current month, from day 1 to DaysInMonth, with the same
            // two-hour shift as the other period lookups; last_insert_rowid returns its id as a
            // long.
            long periodo = (long)Sitio.Sql("INSERT INTO PERIODOCDR (Descripcion, FechaInicio, FechaFin) VALUES ('P', '1/" + hoy.Month + "/" + hoy.Year + "', '" + DateTime.DaysInMonth(hoy.Year, hoy.Month) + "/" + hoy.Month + "/" + hoy.Year + "'); SELECT last_insert_rowid()");
            Sitio.CDR("70009062");
            // Two purchases (40 + 60) were dispatched from this CDR's store and one from another
            // store, so only 100 across 2 orders should count.
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente, Despacho, MontoAPagar, FechaPago) VALUES ('T1', '70009062', 'TIENDA70009061', 40, datetime('now')), ('T2', '70009062', 'TIENDA70009061', 60, datetime('now')), ('T3', '70009062', 'OTRA', 99, datetime('now'))");

            Assert.Equal(HttpStatusCode.OK, cdr.GetAsync("ReporteProdMasVend_YW.aspx").Result.StatusCode);
            var vendidos = Sitio.Metodo(cdr, "ReporteProdMasVend_YW.aspx/ListaProdMasVendidos_YW", new { IDP = periodo });
            // Most ordered first: 6 units before 1.
            Assert.Equal(new[] { "T9062:6", "T9061:1" }, vendidos.Select(p => p["IDProducto"] + ":" + p["Cantidad"]));
            var top = Sitio.Metodo(cdr, "ReporteTOP50_Clientes_YW.aspx/ListaTOP50_YW", new { IDP = periodo }).Single();
            Assert.Equal(new object[] { "70009062", 2, 100.0 }, new object[] { (string)top["Documento"], (int)top["Pedidos"], (double)top["Monto"] });
        }

        [Fact]
        public void AprobarPedidos_EnviaAlServicioLosPreciosDeMilOMasConSusDecimales()
        {
            var admin = Sitio.Administrador("admin1");
            foreach (var pais in new[] { new { dni = "70009081", pais = "01", almacen = "99966698", pagina = Aprobar, aprobador = admin },
                new { dni = "70009082", pais = "02", almacen = "00005874", pagina = "AprobarPedidosCDR_Bolivia.aspx/", aprobador = Sitio.Administrador("admin4") } })
            {
                // E.g. dni "70009081" gives product "T09081", a new product for each country.
                string caro = Producto("T" + pais.dni.Substring(3), pais.pais);
                Sitio.Sql("UPDATE Producto SET precioCDR = 1000 WHERE IdProducto = '" + caro.Substring(2) + "'");
                Assert.True((bool)Sitio.Metodo(admin, Stock + "RegistrarStock", new { prueba = new[] { Fila(caro, 10) }, CDR = pais.almacen }));
                var cdr = CDR(pais.dni, pais.pais);
                Assert.Equal(1, (int)Pedir(cdr, "3", Fila(caro, 1, 1000))["codigo"]);
                Assert.Equal(1, (int)Pedir(cdr, "10", Fila(caro, 2, 2000))["codigo"]);
                foreach (var pedido in Sitio.Metodo(cdr, Solicitar + "ListarSolicitudesGeneradas", new { }))
                {
                    // Each order is approved with its own listed amount and payment type.
                    Assert.True((bool)Sitio.Metodo(pais.aprobador, pais.pagina + "AprobarSolicitudCDR", new { idSolicitud = (string)pedido["IdSolicitud"], dni = pais.dni, fecha = (string)pedido["FechaSolicitud"], monto = (double)pedido["Monto"], tipoCompra = (string)pedido["TipoPago"], txTipoCompra = "TIPO " + pedido["TipoPago"] }));
                }
                // Each line of the file is a JSON object; prod is itself JSON text, and element 2
                // of its first row is the price sent.
                var precios = System.IO.File.ReadAllLines(System.IO.Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt")).Select(JObject.Parse)
                    .Where(l => (string)l["a"] == "pCatalogo" && (string)l["log"] == "CDR" && ((string)l["prod"]).Contains("PS" + caro.Substring(2)))
                    .Select(l => (string)JArray.Parse((string)l["prod"])[0][2]);
                // One line per approved order, both with the price as "1000.00": two decimals and
                // no thousands separator.
                Assert.Equal(new[] { "1000.00", "1000.00" }, precios);
            }
        }

        [Fact]
        public void PaginasCDR_SinTerminosAprobadosVanAPrincipal()
        {
            // Created and signed in without the terms row that the CDR helper adds.
            Sitio.CDR("70009071");
            var cdr = Sitio.Cliente();
            Sitio.IniciarSesion(cdr, "CDR70009071", "x");
            foreach (string pagina in new[] { "SolicitarStockCDR.aspx", "ListadoComprasPECDR.aspx", "ReporteTOP50_Clientes_YW.aspx" })
            {
                // Each page sends the CDR to Principal.aspx.
                Assert.EndsWith("Principal.aspx", cdr.GetAsync(pagina).Result.Headers.Location.ToString());
            }
        }
    }
}
