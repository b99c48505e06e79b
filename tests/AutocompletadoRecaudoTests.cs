using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>The Autocompletado jobs of bank collections, payment notifications and paid purchases, over HTTP.</summary>
    [Collection("Sitio")]
    public class AutocompletadoRecaudoTests
    {
        /// <summary>Posts to a method of Autocompletado.asmx as JSON; answers the status and the body.</summary>
        private static (HttpStatusCode estado, string cuerpo) Servicio(string metodo, object parametros)
        {
            using (var cliente = Sitio.Cliente())
            {
                var respuesta = cliente.PostAsync("Autocompletado.asmx/" + metodo, new StringContent(JsonConvert.SerializeObject(parametros), Encoding.UTF8, "application/json")).Result;
                return (respuesta.StatusCode, respuesta.Content.ReadAsStringAsync().Result);
            }
        }

        private static JObject Json(string metodo, object parametros)
        {
            var (estado, cuerpo) = Servicio(metodo, parametros);
            // The test stops with the method name and body when the status is not 200 or the body
            // holds a '<', so an HTML error page or an XML answer never reaches JObject.Parse;
            // callers read fields such as "d" from the parsed object.
            Assert.True(estado == HttpStatusCode.OK && !cuerpo.Contains("<"), metodo + ": " + cuerpo);
            return JObject.Parse(cuerpo);
        }

        /// <summary>
        /// Runs once, before the first test of the class, so every test sees these rows; the period
        /// spans three days back to ten days ahead, so it holds today. The box of 6 units and the
        /// CDR price of 10 give the numbers the CDR tests check (2 boxes are 12 units; 12 units
        /// cost 120).
        /// </summary>
        static AutocompletadoRecaudoTests()
        {
            // A second points period holding today, so that purchases credit two periods; a CDR product (6 units a box, CDR price 10).
            Func<int, string> dia = d => DateTime.Now.AddDays(d).ToString("d/M/yyyy");
            Sitio.Sql("INSERT INTO Periodo (nombre, fechaInicio, fechaFin) VALUES ('recaudo actual', '" + dia(-3) + "', '" + dia(10) + "');" +
                "INSERT INTO Producto (IdProducto, UnidadPresentacion, precioCDR, PrecioUnitario, LineaCDR) VALUES ('P1500', 6, 10, 20, '01');" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais, Prod_Promo) VALUES ('PP1500', 'P1500', 'NONI', '1500', '01', 0)");
        }

        /// <summary>A setting of the test site's Web.config (the stand-ins' URLs).</summary>
        private static string Ajuste(string clave)
        {
            // Reads the value of the first key="..." value="..." pair for the key in the site's
            // Web.config; a key that is not there gives an empty value rather than an error.
            return Regex.Match(File.ReadAllText(Path.Combine(Sitio.raiz, "site", "Web.config")), "key=\"" + clave + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        private static string Enviar(string url, object cuerpo)
        {
            using (var cliente = new HttpClient())
            {
                var peticion = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json") };
                peticion.Headers.TryAddWithoutValidation("Authorization", "D24 prueba");
                peticion.Headers.TryAddWithoutValidation("X-Login", "prueba");
                var respuesta = cliente.SendAsync(peticion).Result;
                Assert.True(respuesta.IsSuccessStatusCode, url);
                return respuesta.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>The points of a partner in this month's seeded points period and in this class's own period.</summary>
        private static string Puntos(string doc, string columna)
        {
            // Builds "1/<month>/<year>" from the time two hours ago, the fechaInicio of the
            // month's seeded period; at 01:00 on the first of a month it still names the previous
            // month.
            string mes = "1/" + DateTime.Now.AddHours(-2).Month + "/" + DateTime.Now.AddHours(-2).Year;
            // Runs one scalar query for the column, in the single period picked by the WHERE
            // fragment it is given.
            Func<string, object> en = periodo => Valor("SELECT " + columna + " FROM PeriodoCliente WHERE numeroDoc = '" + doc + "' AND idPeriodo = (SELECT idPeriodo FROM Periodo WHERE " + periodo + ")");
            // Answers "<monthly period>,<this class's period>", e.g. "60,60" when both got 60; the
            // comma only separates the two values.
            return Convert.ToDouble(en("fechaInicio = '" + mes + "' AND nombre NOT LIKE 'socios%' AND nombre <> 'recaudo actual'")) + "," + Convert.ToDouble(en("nombre = 'recaudo actual'"));
        }

        private static double Total(string tabla, string columna, string doc)
        {
            // Sums over every row of the document in the table, across all periods, so a value
            // credited to a single period keeps its own size: VIP 100 still totals 100 although
            // today falls in two periods.
            return Convert.ToDouble(Valor("SELECT SUM(" + columna + ") FROM " + tabla + " WHERE numeroDoc = '" + doc + "'"));
        }

        /// <summary>A CDR with its personal data, its store and its invoicing holder known to the order web service (test setup).</summary>
        private static void Cdr(string dni)
        {
            Sitio.CDR(dni);
            // 'PS' + dni is the store code that reaches the order web service as localdst, which
            // the test of the 1500 price checks; ruc '20' + dni with its IdRuc row gives the
            // invoicing holder an id already.
            Sitio.Sql($"UPDATE Cliente SET IdPeruShop = 'PS{dni}', ruc = '20{dni}', direccion = 'Jr. Lima 1' WHERE numeroDoc = '{dni}';" +
                $"INSERT INTO DatosPersonalesCDR (DniCDR, Nombres, ApellidoPat, ApellidoMat, Documento) VALUES ('{dni}', 'Rosa', 'Diaz', 'Paz', '{dni}');" +
                $"INSERT INTO IdRuc (Documento, IdRuc) VALUES ('20{dni}', '301500')");
        }

        /// <summary>A CDR order of products P1500 (or P&lt;producto&gt;) (test setup); answers its id.</summary>
        private static long Pedido(string dni, string tipoPago, int cantidad, double monto, string producto = "1500")
        {
            // One batch: last_insert_rowid() ties the product line to the order just inserted, and
            // the closing SELECT answers the newest IdSolicitud, taken as the order's id. IDOP
            // starts empty and the processing jobs fill it with the order number of the order web
            // service.
            return (long)Sitio.Sql($"INSERT INTO SolicitudCDR (DNICDR, Fecha, TipoPago, Monto, IDOP) VALUES ('{dni}', date('now'), '{tipoPago}', {monto}, '');" +
                $"INSERT INTO SolicitudProductoCDR (IdSolicitud, DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES (last_insert_rowid(), '{dni}', 'P{producto}', '{producto}', {cantidad}, 'PP{producto}');" +
                "SELECT MAX(IdSolicitud) FROM SolicitudCDR");
        }

        /// <summary>Posts a PagoEfectivo payment notification, its body signed as PagoEfectivo signs it (PE-Signature: HMAC-SHA256
        /// with the secret key, hex) or unsigned; answers Notificacion's "d".</summary>
        private static bool Notificacion(object aviso, bool firmada = true)
        {
            // The body is serialized once and that same string is both signed and sent, because
            // the HMAC covers its exact bytes; the key is read from the site's Web.config so that
            // the test and the site sign with the same secret.
            string cuerpo = JsonConvert.SerializeObject(aviso);
            using (var cliente = Sitio.Cliente())
            using (var hmac = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(Ajuste("PagoEfectivoSecretKey"))))
            {
                var peticion = new HttpRequestMessage(HttpMethod.Post, "Autocompletado.asmx/Notificacion") { Content = new StringContent(cuerpo, Encoding.UTF8, "application/json") };
                // Unsigned means no PE-Signature header at all; the tests then expect "d" to be
                // false and nothing marked paid.
                if (firmada) peticion.Headers.TryAddWithoutValidation("PE-Signature", BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(cuerpo))).Replace("-", "").ToLowerInvariant());
                var respuesta = cliente.SendAsync(peticion).Result;
                string texto = respuesta.Content.ReadAsStringAsync().Result;
                Assert.True(respuesta.IsSuccessStatusCode, texto);
                return (bool)JObject.Parse(texto)["d"];
            }
        }

        private static object Stock(string dni)
        {
            // Sums product PP1500 over all StockCDR rows of the CDR, so seeded rows and rows the
            // jobs add count together (e.g. 10 seeded plus 4 returned gives 14).
            return Valor($"SELECT SUM(Cantidad) FROM StockCDR WHERE DNICDR = '{dni}' AND IDProductoXPais = 'PP1500'");
        }

        private static object Valor(string sql)
        {
            return Sitio.Sql(sql);
        }

        /// <summary>A partner with its rows in every points and commission period (test setup).</summary>
        private static void Socio(string doc, string factor, string patrocinador, string paquete = "01")
        {
            // Adds a row in every Periodo and PeriodoComision existing at the call, this class's
            // 'recaudo actual' period included, so points can be read back in both periods holding
            // today; factor and patrocinador are set apart, which lets the tests build two
            // different chains.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, correo, direccion, tipoCliente, factorComision, patrocinador, IdPackete, paisTienda) VALUES " +
                $"('{doc}', '{doc}', 'U{doc}', 'x', 'Ana', 'Quispe', 'Rojas', 'u{doc}@gmail.com', 'Av. Sol 1', '01', '{factor}', '{patrocinador}', 1, '01');" +
                $"INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, tipoCliente, patrocinador) SELECT idPeriodo, '{doc}', '{doc}', '{factor}', '01', '{patrocinador}' FROM Periodo;" +
                $"INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, factorComision, patrocinador, tipoCliente) SELECT idPeriodoComision, '01', '{doc}', '{doc}', '{factor}', '{patrocinador}', '01' FROM PeriodoComision");
        }

        /// <summary>A purchase of the partner waiting for its payment (test setup): TipoPago '01' bank ticket, '04' PagoEfectivo, '10' Tupay.</summary>
        private static void Compra(string ticket, string doc, string tipoPago, double monto, string paquete = "01", double puntos = 0, double promo = 0)
        {
            // The purchase is waiting (Estado 1), its FechaPago two hours back and its collection
            // expiry 46 hours ahead. Its detail holds 2 units at half the amount each (150.5 gives
            // 75.25 a unit). In the tests, puntos comes back as VIP and promo as the points: 100
            // and 60 give VIP 100 and PP 60.
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente, MontoAPagar, MontoTotal, PuntosTotal, PuntosTotalPromo, Corazones, montoComision, FechaPago, FechaExpiracionRecaudo, Estado, TipoPago, " +
                "idTipoCompra, TipoCompra, Despacho, Comprobante, Ruc, PaqueteSocio, NotaPS, IDP) VALUES " +
                $"('{ticket}', '{doc}', {monto.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {monto.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {puntos}, {promo}, 2, 10, " +
                "datetime('now', '-2 hours'), datetime('now', '+46 hours'), 1, " + $"'{tipoPago}', '06', 'RECOMPRA', 'PS01', 'Boleta', '', '{paquete}', 'NOTA', 1);" +
                $"INSERT INTO DetalleCompra (Ticket, CodigoProductoDC, IdProductoPeruShop, Cantidad, CantiPS, PrecioPS, LineaSend) VALUES ('{ticket}', 'PP1500', '1500', 2, 2, {monto / 2}, '01')");
        }

        private static object Estado(string ticket)
        {
            // The tests read 1 here for a purchase waiting for its payment and 2 for a paid one.
            return Valor($"SELECT Estado FROM Compra WHERE Ticket = '{ticket}'");
        }

        private static object Bbva(string metodo, string parametro, string ticket)
        {
            // numeroOperacion "55" + ticket is what a payment stores as NumOperacion, e.g.
            // "55T1500001"; the other operation fields are the same for every call.
            var operacion = new { codigoOperacion = "1010", numeroOperacion = "55" + ticket, fechaOperacion = "20270101", horaOperacion = "101010" };
            // Wraps the request under the web method's parameter name, e.g. {"ConsultarDeuda":
            // {"recaudosRq": ...}}, with the ticket as numeroReferenciaDeuda.
            return Json(metodo, new JObject { [parametro] = JObject.FromObject(new { recaudosRq = new { cabecera = new { operacion }, detalle = new { transaccion = new { numeroReferenciaDeuda = ticket } } } }) });
        }

        [Fact]
        public void Bbva_ConsultaPagoYExtornoDeUnTicket()
        {
            Socio("71500001", "", "");
            Compra("T1500001", "71500001", "01", 150.5);

            // A query of a waiting ticket answers 0001, the client's full name, the debt as the
            // text "150.5" and the operation code it was sent.
            var deuda = (JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "T1500001");
            var detalle = deuda["ConsultarDeudaResponse"]["recaudosRs"]["detalle"];
            Assert.Equal("0001", (string)detalle["respuesta"]["codigo"]);
            Assert.Equal("Ana Quispe Rojas", (string)detalle["transaccion"]["nombreCliente"]);
            Assert.Equal("150.5", (string)detalle["transaccion"]["listaDocumentos"]["documento"][0]["importeDeuda"]);
            Assert.Equal("1010", (string)deuda["ConsultarDeudaResponse"]["recaudosRs"]["cabecera"]["operacion"]["codigoOperacion"]);

            var pago = (JObject)Bbva("PagoBBBVA", "NotificarPago", "T1500001");
            Assert.Equal("0001", (string)pago["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            // The payment moves Estado from 1 to 2 and keeps the bank's operation number.
            Assert.Equal(2L, Estado("T1500001"));
            Assert.Equal("55T1500001", Valor("SELECT NumOperacion FROM Compra WHERE Ticket = 'T1500001'"));
            // Paying an already paid ticket answers 3002, and querying it answers 3009.
            Assert.Equal("3002", (string)((JObject)Bbva("PagoBBBVA", "NotificarPago", "T1500001"))["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            Assert.Equal("3009", (string)((JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "T1500001"))["ConsultarDeudaResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);

            var extorno = (JObject)Bbva("ExtornoBBBVA", "ExtornarPago", "T1500001");
            Assert.Equal("0001", (string)extorno["ExtornarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            // The reversal puts the purchase back to Estado 1; a second reversal answers 3014,
            // read under NotificarPagoResponse.
            Assert.Equal(1L, Estado("T1500001"));
            Assert.Equal("3014", (string)((JObject)Bbva("ExtornoBBBVA", "ExtornarPago", "T1500001"))["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);

            var desconocido = (JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "NOEXISTE");
            Assert.Equal("0101", (string)desconocido["ConsultarDeudaResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            // Every call is logged in RequestBBVA: two queries, two payments and two reversals of
            // T1500001 and one query of NOEXISTE make 7.
            Assert.Equal(7L, Valor("SELECT COUNT(*) FROM RequestBBVA WHERE numeroReferenciaDeuda IN ('T1500001', 'NOEXISTE')"));
        }

        [Fact]
        public void Asbanc_ConsultaPagoYExtornoDeUnTicket()
        {
            Socio("71500002", "", "");
            Compra("T1500002", "71500002", "01", 80);

            var deuda = Json("ConsultaASBANC", new { ConsultarDeuda = new { IdConsulta = "T1500002", CanalPago = "AG", CodigoBanco = "002", CodigoProducto = "01" } });
            Assert.Equal("00", (string)deuda["CodigoRespuesta"]);
            Assert.Equal("Ana Quispe Rojas", (string)deuda["NombreCliente"]);
            // Here the debt comes back as a number (80), not as text as in the BBVA answer.
            Assert.Equal(80, (double)deuda["Deudas"][0]["Deuda"]);

            var pago = Json("PagoASBANC", new { NotificarPago = new { IdConsulta = "T1500002", CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "9001" } });
            Assert.Equal("00", (string)pago["CodigoRespuesta"]);
            Assert.Equal(2L, Estado("T1500002"));
            Assert.Equal("9001", Valor("SELECT NumOperacion FROM Compra WHERE Ticket = 'T1500002'"));
            // Once paid, a query of the ticket answers 22.
            Assert.Equal("22", (string)Json("ConsultaASBANC", new { ConsultarDeuda = new { IdConsulta = "T1500002", CanalPago = "AG", CodigoBanco = "002", CodigoProducto = "01" } })["CodigoRespuesta"]);

            var extorno = Json("ExtornoASBANC", new { RevertirPago = new { IdConsulta = "T1500002", CodigoBanco = "002", NumOperacionBanco = "9001" } });
            Assert.Equal("00", (string)extorno["CodigoRespuesta"]);
            Assert.Equal(1L, Estado("T1500002"));
            // A second reversal of the same operation answers 99.
            Assert.Equal("99", (string)Json("ExtornoASBANC", new { RevertirPago = new { IdConsulta = "T1500002", CodigoBanco = "002", NumOperacionBanco = "9001" } })["CodigoRespuesta"]);

            var desconocido = Json("PagoASBANC", new { NotificarPago = new { IdConsulta = "NOEXISTE", CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "9002" } });
            Assert.Equal("99", (string)desconocido["CodigoRespuesta"]);
            Assert.Equal("NO SE ENCONTRO EL TICKET", (string)desconocido["MensajeRespuesta"]);
            // Logged calls: two queries, one payment and two reversals of T1500002 plus the
            // payment of NOEXISTE make 6.
            Assert.Equal(6L, Valor("SELECT COUNT(*) FROM RequestASBANC WHERE IdConsulta IN ('T1500002', 'NOEXISTE')"));
        }

        [Fact]
        public void NotificationTupay_YObtenerIDOP_DanAlPagoSuPedidoYAcreditanLosPuntosDelSocioYSuPatrocinador()
        {
            Socio("71500010", "", "");
            Socio("71500011", "71500010", "71500010");
            Compra("T1500011", "71500011", "10", 120, "01", 100, 60);
            var deposito = JObject.Parse(Enviar(Ajuste("UrlTupay") + "/v3/deposits", new { Amount = 120, Currency = "PEN", Payer = new { Document = "71500011" } }));
            int id = (int)deposito["deposit_id"];
            Sitio.Sql($"INSERT INTO DatosTupay (Ticket, IdCliente, DepositID, Monto, Status) VALUES ('T1500011', '71500011', {id}, 120, 'CREATED')");

            Json("NotificationTupay", new { deposit_id = id });
            Assert.Equal("PENDING", Valor($"SELECT Status FROM DatosTupay WHERE DepositID = {id}"));
            // No NotificationUrl was given, so paying posts no notification to the site; the next
            // line notifies it by hand.
            Enviar(Ajuste("UrlTupay") + "/v3/deposits/" + id + "/pagar", new { });
            Json("NotificationTupay", new { deposit_id = id });
            // Once COMPLETED, the row also has Estado 0, the state in which ObtenerIDOP takes it.
            Assert.Equal("COMPLETED", Valor($"SELECT Status FROM DatosTupay WHERE DepositID = {id} AND Estado = 0"));

            // The job answers "2xx" when it has run through its purchases.
            Assert.Equal("2xx", (string)Json("ObtenerIDOP_Puntos_Comision", new { prueba = "" })["d"]);
            // The order web service numbers its orders 500001 upward, so the order number of the
            // paid purchase is six digits starting with 5.
            Assert.Matches("^5[0-9]{5}$", (string)Valor("SELECT IdopPeruShop FROM Compra WHERE Ticket = 'T1500011'"));
            Assert.Equal(2L, Estado("T1500011"));
            // recibidos.txt keeps each form post as one JSON line; fpagodet carries the Tupay
            // deposit id.
            Assert.Contains("\"fpagodet\":\"" + id + "\"", File.ReadAllText(Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt")));
            // The buyer's own points and group volume, its sponsor's network points and group volume, in both periods of today.
            Assert.Equal(new[] { "60,60", "0,0", "60,60" }, new[] { Puntos("71500011", "PP"), Puntos("71500011", "VR"), Puntos("71500011", "VG") });
            Assert.Equal(new[] { "0,0", "60,60", "60,60", "60,60" }, new[] { Puntos("71500010", "PP"), Puntos("71500010", "VR"), Puntos("71500010", "VG"), Puntos("71500010", "VPR") });
            // VIP 100 is credited once in each table, and the 2 of Corazones comes from the
            // purchase.
            Assert.Equal(new[] { 100d, 100d, 2d }, new[] { Total("PeriodoCliente", "VIP", "71500011"), Total("PeriodoComisionCliente", "VIP", "71500011"), Total("PeriodoComisionCliente", "Corazones", "71500011") });
            // One DatosRangoIndividual row for each period in which the buyer got own points: two
            // here.
            Assert.Equal(Valor("SELECT COUNT(*) FROM PeriodoCliente WHERE numeroDoc = '71500011' AND PP > 0"), Valor("SELECT COUNT(*) FROM DatosRangoIndividual WHERE Documento = '71500011'"));
        }

        [Fact]
        public void ObtenerIDOP_PaquetesConsultorYVentaDirecta_AcreditanAlPatrocinadorYAlUpline()
        {
            Socio("71500020", "", "");
            Socio("71500021", "71500020", "");
            Socio("71500022", "71500021", "71500020");
            Socio("71500023", "71500020", "71500020");
            // Packages 05 and 29 with puntos 30 and promo 20; both are paid through PagoEfectivo
            // (type 04).
            Compra("T1500022", "71500022", "04", 50, "05", 30, 20);
            Compra("T1500023", "71500023", "04", 50, "29", 30, 20);
            // Each CIP row ties a ticket to the CIP that the notifications name.
            Sitio.Sql("INSERT INTO DatosPagoEfectivo (Ticket, IdCliente, CIP, Monto) VALUES ('T1500022', '71500022', '1500022', 50), ('T1500023', '71500023', '1500023', 50)");
            // And a bank collection ticket paid through ASBANC: its deposit is registered in the order web service.
            Compra("T1500024", "71500020", "01", 40);
            // The ticket is paid before the job runs, so the job registers its deposit in the
            // order web service (pDepositos).
            Json("PagoASBANC", new { NotificarPago = new { IdConsulta = "T1500024", CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "9024" } });
            // Unsigned, a notification marks nothing paid.
            Assert.False(Notificacion(new { eventType = "cip.paid", operationNumber = "OP1500022", data = new { cip = "1500022", paymentDate = "2027-01-01 10:00:00", transactionCode = "T1500022" } }, false));
            // FechaPagada stays NULL, which the database returns as DBNull.Value.
            Assert.Equal(DBNull.Value, Valor("SELECT FechaPagada FROM DatosPagoEfectivo WHERE CIP = '1500022'"));
            foreach (string cip in new[] { "1500022", "1500023" })
                Assert.True(Notificacion(new { eventType = "cip.paid", operationNumber = "OP" + cip, data = new { cip, paymentDate = "2027-01-01 10:00:00", transactionCode = "T" + cip } }));

            Json("ObtenerIDOP_Puntos_Comision", new { prueba = "" });
            Assert.Equal(2L, Valor("SELECT COUNT(*) FROM Compra WHERE Ticket IN ('T1500022', 'T1500023') AND IdopPeruShop <> '' AND Estado = 2"));
            // The bank ticket gets "123456" as IdopPeruShop, not an order number of the order web
            // service.
            Assert.Equal("123456", Valor("SELECT IdopPeruShop FROM Compra WHERE Ticket = 'T1500024'"));
            // The deposit date is today two hours back, written yyyy/MM/dd, and the amount is the
            // ticket's 40.
            Assert.Contains("\"a\":\"pDepositos\",\"idc\":\"227\",\"validado\":\"1\",\"nrodoc\":\"235662\",\"fechadep\":\"" + DateTime.Now.AddHours(-2).ToString("yyyy/MM/dd") + "\",\"monto\":\"40\"",
                File.ReadAllText(Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt")));
            // Package 05: the first factor gets only group volume, the next one network points too; the sponsor gets the own points.
            Assert.Equal(new[] { "20,20", "20,20" }, new[] { Puntos("71500022", "PP"), Puntos("71500022", "VG") });
            Assert.Equal(new[] { "0,0", "20,20" }, new[] { Puntos("71500021", "VR"), Puntos("71500021", "VG") });
            // The sponsor 71500020: network points and volume of 71500022's package 05, own points of both, VIP of 71500022's purchase.
            Assert.Equal(new[] { "20,20", "20,20", "40,40" }, new[] { Puntos("71500020", "VR"), Puntos("71500020", "VG"), Puntos("71500020", "PP") });
            // 30 is the puntos of one purchase, credited as VIP once.
            Assert.Equal(30d, Total("PeriodoComisionCliente", "VIP", "71500020"));
            // Package 29 (direct sale): only its upline gets points; the buyer gets none but its VIP.
            Assert.Equal(new[] { "0,0", "0,0" }, new[] { Puntos("71500023", "PP"), Puntos("71500023", "VG") });
            Assert.Equal(30d, Total("PeriodoComisionCliente", "VIP", "71500023"));
        }

        [Fact]
        public void Notificacion_YProcesamientoComprasCDR_EnvianElPedidoPagadoYSumanStockInversionOLineaDeCredito()
        {
            Cdr("71500030");
            // Type 1 buys 2 boxes for 120; type 9 takes 12 units for 120 on the credit line.
            long pedido = Pedido("71500030", "1", 2, 120), linea = Pedido("71500030", "9", 12, 120);
            // CIP is "2" + the order id and the expiry is 40 hours ahead, so the expiry job leaves
            // these orders alone.
            Sitio.Sql($"INSERT INTO DatosPagoEfectivoCDR (IdDatos, DniCDR, CIP, Monto, Pagado, FechaExpiracion) VALUES ({pedido}, '71500030', '2{pedido}', 120, 0, datetime('now', '+40 hours')), " +
                $"({linea}, '71500030', '2{linea}', 120, 0, datetime('now', '+40 hours'))");
            Assert.False(Notificacion(new { eventType = "cip.paid", operationNumber = "OP" + pedido, data = new { cip = "2" + pedido, paymentDate = "2027-01-01 10:00:00", transactionCode = pedido.ToString() } }, false));
            Assert.Equal(0L, Valor($"SELECT COUNT(*) FROM DatosPagoEfectivoCDR WHERE IdDatos = {pedido} AND Pagado = 1"));
            foreach (long id in new[] { pedido, linea })
                Assert.True(Notificacion(new { eventType = "cip.paid", operationNumber = "OP" + id, data = new { cip = "2" + id, paymentDate = "2027-01-01 10:00:00", transactionCode = id.ToString() } }));
            // Both signed notifications mark their orders paid, after the unsigned one marked
            // none.
            Assert.Equal(2L, Valor($"SELECT COUNT(*) FROM DatosPagoEfectivoCDR WHERE IdDatos IN ({pedido}, {linea}) AND Pagado = 1"));
            // A Tupay order (type 16) paid in the stand-in.
            long tupay = Pedido("71500030", "16", 1, 60);
            int deposito = (int)JObject.Parse(Enviar(Ajuste("UrlTupay") + "/v3/deposits", new { Amount = 60, Currency = "PEN", Payer = new { Document = "71500030" } }))["deposit_id"];
            Sitio.Sql($"INSERT INTO DatosTupay_CDR (IdSolicitud_CDR, DNI_CDR, DepositID, Monto, Status, Reference) VALUES ('{tupay}', '71500030', {deposito}, 60, 'CREATED', 'REF{deposito}')");
            Enviar(Ajuste("UrlTupay") + "/v3/deposits/" + deposito + "/pagar", new { });
            Json("NotificationTupay", new { deposit_id = deposito });

            Assert.Equal("OK", (string)Json("ProcesamientoComprasCDR", new { prueba = "" })["d"]);
            // All three orders, PagoEfectivo and Tupay, got an order number 5xxxxx from the order
            // web service.
            Assert.Equal(3L, Valor($"SELECT COUNT(*) FROM SolicitudCDR WHERE IdSolicitud IN ({pedido}, {linea}, {tupay}) AND IDOP GLOB '5[0-9]*'"));
            // Type 1: the investment and the boxes in units (2 x 6); type 16: its units; type 9: the credit line (12 x CDR price 10).
            Assert.Equal(13L, Stock("71500030"));
            Assert.Equal(120d, Convert.ToDouble(Valor("SELECT SUM(Monto) FROM InversionCDR WHERE DNICDR = '71500030' AND TipoCompra = 1")));
            Assert.Equal(120d, Convert.ToDouble(Valor("SELECT SUM(LineaCredito) FROM ComisionLineaCDR WHERE DniCDR = '71500030'")));
        }

        [Fact]
        public void ObtenerIDOP_DevuelveASuColaLaCompraPagadaCuyoPedidoFalla()
        {
            // A partner whose document has 7 characters: its order cannot be made (ObtenerIdopCompra takes 8).
            Socio("7150060", "", "");
            // Paid through PagoEfectivo, so ObtenerIDOP picks it up once the notification below
            // marks it paid.
            Compra("T1500060", "7150060", "04", 50);
            Sitio.Sql("INSERT INTO DatosPagoEfectivo (Ticket, IdCliente, CIP, Monto) VALUES ('T1500060', '7150060', '1500060', 50)");
            Assert.True(Notificacion(new { eventType = "cip.paid", operationNumber = "OP1500060", data = new { cip = "1500060", paymentDate = "2027-01-01 10:00:00", transactionCode = "T1500060" } }));
            try
            {
                // The job answers 500 and the purchase stays at Estado 1, so it is taken again on
                // the next run.
                Assert.Equal(HttpStatusCode.InternalServerError, Servicio("ObtenerIDOP_Puntos_Comision", new { prueba = "" }).estado);
                Assert.Equal(1L, Estado("T1500060"));
            }
            finally
            {
                // Removing the CIP row keeps later runs of ObtenerIDOP in this class, which expect
                // a 200 answer, from meeting this purchase again.
                Sitio.Sql("DELETE FROM DatosPagoEfectivo WHERE Ticket = 'T1500060'");
            }
        }

        [Fact]
        public void ProcesamientoComprasCDR_YPedidoReposicion_EnvianUnPrecioDeMilConUnSoloPunto()
        {
            // One unit a box at CDR price 1500, so the order price crosses a thousand.
            Sitio.Sql("INSERT INTO Producto (IdProducto, UnidadPresentacion, precioCDR, LineaCDR) VALUES ('P1502', 1, 1500, '01');" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais, Prod_Promo) VALUES ('PP1502', 'P1502', 'MACA', '1502', '01', 0)");
            Cdr("71500050");
            long pedido = Pedido("71500050", "1", 1, 1500, "1502");
            Sitio.Sql($"INSERT INTO DatosPagoEfectivoCDR (IdDatos, DniCDR, CIP, Monto, Pagado, FechaExpiracion) VALUES ({pedido}, '71500050', '2{pedido}', 1500, 0, datetime('now', '+40 hours'))");
            Assert.True(Notificacion(new { eventType = "cip.paid", operationNumber = "OP" + pedido, data = new { cip = "2" + pedido, paymentDate = "2027-01-01 10:00:00", transactionCode = pedido.ToString() } }));
            Assert.Equal("OK", (string)Json("ProcesamientoComprasCDR", new { prueba = "" })["d"]);
            // A restock of one unit at the same CDR price.
            Cdr("00000017");
            // A stock of -1 and a credit line of 2000 let the restock job order one unit at 1500.
            Sitio.Sql("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES ('00000017', 'P1502', '1502', -1, 'PP1502');" +
                "INSERT INTO LimiteSD (DNICDR, Limite, Estado) VALUES ('00000017', 0, 0);" +
                "INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (1, '00000017', 0, 2000)");
            Assert.Equal("OK", (string)Json("PedidoReposicion", new { prueba = "" })["d"]);
            string[] pedidos = File.ReadAllLines(Path.Combine(Sitio.raiz, "pedidos", "recibidos.txt"));
            foreach (string local in new[] { "PS71500050", "PS00000017" })
                Assert.Contains(pedidos, l => l.Contains("\"localdst\":\"" + local + "\"") && l.Contains("[[\\\"1502\\\",\\\"1\\\",\\\"1500.00\\\","));
        }

        [Fact]
        public void ProcesamientoComprasCDR_NoDaOKCuandoUnProductoNoTieneLineaDePrecio()
        {
            // Product P1503 has no line nor CDR price for its country: the credit line of a type 9 order cannot be counted.
            Sitio.Sql("INSERT INTO Producto (IdProducto, UnidadPresentacion) VALUES ('P1503', 1)");
            Cdr("71500051");
            long pedido = Pedido("71500051", "9", 1, 30, "1503");
            Sitio.Sql($"INSERT INTO DatosPagoEfectivoCDR (IdDatos, DniCDR, CIP, Monto, Pagado, FechaExpiracion) VALUES ({pedido}, '71500051', '2{pedido}', 30, 0, datetime('now', '+40 hours'))");
            Assert.True(Notificacion(new { eventType = "cip.paid", operationNumber = "OP" + pedido, data = new { cip = "2" + pedido, paymentDate = "2027-01-01 10:00:00", transactionCode = pedido.ToString() } }));
            // Without a CDR price the credit line of the type 9 order cannot be counted, and the
            // job answers 500 instead of "OK".
            Assert.Equal(HttpStatusCode.InternalServerError, Servicio("ProcesamientoComprasCDR", new { prueba = "" }).estado);
        }

        [Fact]
        public void EliminarComprasExpiradasCDR_BorraElPedidoVencidoSinPagoYDevuelveSuStock()
        {
            Cdr("71500040");
            Sitio.Sql("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES ('71500040', 'P1500', '1500', 10, 'PP1500')");
            // The stock starts at 10; the expired order holds 4 units and the current one 3.
            long vencido = Pedido("71500040", "1", 4, 60), vigente = Pedido("71500040", "1", 3, 45);
            Sitio.Sql($"INSERT INTO DatosPagoEfectivoCDR (IdDatos, DniCDR, CIP, Monto, Pagado, FechaExpiracion) VALUES ({vencido}, '71500040', 'C{vencido}', 60, 0, datetime('now', '-5 hours')), " +
                $"({vigente}, '71500040', 'C{vigente}', 45, 0, datetime('now', '+40 hours'))");

            Assert.Equal("2xx", (string)Json("EliminarComprasExpiradasCDR", new { prueba = "" })["d"]);
            // 14 = 10 + the 4 units of the expired order; the current order's 3 stay out.
            Assert.Equal(14L, Stock("71500040"));
            Assert.Equal(0L, Valor($"SELECT COUNT(*) FROM SolicitudCDR WHERE IdSolicitud = {vencido}"));
            Assert.Equal(0L, Valor($"SELECT COUNT(*) FROM SolicitudProductoCDR WHERE IdSolicitud = {vencido}"));
            Assert.Equal(1L, Valor($"SELECT COUNT(*) FROM DatosPagoEfectivoCDR WHERE IdDatos = {vigente}"));
        }

        [Fact]
        public void PedidoReposicion_PideLasCajasQueFaltanDentroDeLaLineaDeCredito()
        {
            Cdr("00000015");
            // A stock of -8 and a credit line of 500, which the order of 120 fits in.
            Sitio.Sql("INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES ('00000015', 'P1500', '1500', -8, 'PP1500');" +
                "INSERT INTO LimiteSD (DNICDR, Limite, Estado) VALUES ('00000015', 0, 0);" +
                "INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (1, '00000015', 0, 500)");

            Assert.Equal("OK", (string)Json("PedidoReposicion", new { prueba = "" })["d"]);
            // 8 units missing: two boxes of 6 at the CDR price 10.
            Assert.Equal(4L, Stock("00000015"));
            // The restock order has TipoPago 12 and an amount of 120 = 12 units at 10, with an
            // order number from the order web service.
            Assert.Matches("^5[0-9]{5}$", (string)Valor("SELECT IDOP FROM SolicitudCDR WHERE DNICDR = '00000015' AND TipoPago = '12' AND Monto = 120"));
            // The same 120 is recorded as taken from the credit line under REPOSICION.
            Assert.Equal(120d, Convert.ToDouble(Valor("SELECT SUM(Monto_General) FROM SustraccionComisionesLC WHERE DniCDR = '00000015' AND Concepto = 'REPOSICION'")));
        }

        [Fact]
        public void PedidoReposicion_PideParaElCdrRegistradoConLosAlmacenesBajoCero()
        {
            // A CDR registered through SociosRed1 (its stock limit, an investment of 500) and the warehouses, all below zero in PP1500.
            var admin = Sitio.Administrador("admin1");
            // Registers the CDR through the admin page, with its stock limit, and then sets its
            // initial investment to 500 below.
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", SociosTests.Socio("73001550", "CDR1550", "07", "71000300")));
            int inversion = (int)Sitio.Metodo(admin, "InversionInicialCDR.aspx/ListaInversionInicialCDR", new { }).Single(i => (string)i["DNICDR"] == "73001550")["IdInversion"];
            Assert.True((bool)Sitio.Metodo(admin, "InversionInicialCDR.aspx/ActualizarInversionInicialCDR", new { montoS = 500, idInversionS = inversion }));
            // Each of the three warehouses gets a negative PP1500 stock through the admin stock
            // page.
            foreach (var (dni, cantidad) in new[] { ("73001550", "-8"), ("99966698", "-5"), ("00005874", "-5") })
                Assert.True((bool)Sitio.Metodo(admin, "GestionarStock.aspx/RegistrarStock", new { prueba = new[] { new { codigo = "P1500", PS = "1500", cantidad, idProductoPais = "PP1500", controlStock = true } }, CDR = dni }));

            Assert.Equal("OK", (string)Json("PedidoReposicion", new { prueba = "" })["d"]);
            // Only the registered CDR is restocked: -8 + 12 = 4; the two warehouses get no type 12
            // order.
            Assert.Equal(4L, Stock("73001550"));
            Assert.Matches("^5[0-9]{5}$", (string)Valor("SELECT IDOP FROM SolicitudCDR WHERE DNICDR = '73001550' AND TipoPago = '12' AND Monto = 120"));
            Assert.Equal(0L, Valor("SELECT COUNT(*) FROM SolicitudCDR WHERE DNICDR IN ('99966698', '00005874') AND TipoPago = '12'"));
        }

        [Fact]
        public void ApiRecaudo_AnswersTheErrorObjectToAPostAndTheValuesToAGet()
        {
            using (var cliente = Sitio.Cliente())
            {
                // Any JSON body; the answer is checked only for its status and the texts in
                // respuesta.
                var respuesta = cliente.PostAsync("api/recaudo", new StringContent("{\"ConsultarDeuda\":{\"x\":1}}", Encoding.UTF8, "application/json")).Result;
                Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
                var error = JObject.Parse(respuesta.Content.ReadAsStringAsync().Result);
                Assert.Equal("codigo", (string)error["respuesta"]["codigo"]);
                Assert.Equal("descripcion", (string)error["respuesta"]["descripcion"]);
                // GET answers the JSON strings "d" and, with an id, "value".
                Assert.Equal("\"d\"", cliente.GetStringAsync("api/recaudo").Result);
                Assert.Equal("\"value\"", cliente.GetStringAsync("api/recaudo/5").Result);
            }
        }

        [Fact]
        public void ReduccionHorasLimitePagoEfectivo_QuitaUnaHoraALosLimitesDeSociosYDeCDR()
        {
            // Reads the current counts, so the test holds whatever values the database was seeded
            // with.
            Func<int, long> horas = id => (long)Valor("SELECT numeroDias FROM LimiteDias WHERE IdLimite = " + id);
            long pe = horas(3), tupay = horas(9), peCdr = horas(4), tupayCdr = horas(10);
            Json("ReduccionHorasLimitePagoEfectivo", new { prueba = "" });
            // The partners' job lowers limits 3 and 9 by one and leaves limits 4 and 10 as they
            // were.
            Assert.Equal(new[] { pe - 1, tupay - 1, peCdr, tupayCdr }, new[] { horas(3), horas(9), horas(4), horas(10) });
            Json("ReduccionHorasLimitePagoEfectivo_CDR", new { prueba = "" });
            // The CDR job then lowers 4 and 10 by one, and 3 and 9 keep their single reduction.
            Assert.Equal(new[] { pe - 1, tupay - 1, peCdr - 1, tupayCdr - 1 }, new[] { horas(3), horas(9), horas(4), horas(10) });
        }
    }
}
