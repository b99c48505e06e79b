using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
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
            Assert.True(estado == HttpStatusCode.OK, metodo + ": " + cuerpo);
            return JObject.Parse(cuerpo);
        }

        private static object Valor(string sql)
        {
            return Sitio.Sql(sql);
        }

        /// <summary>A partner with its rows in every points and commission period (test setup).</summary>
        private static void Socio(string doc, string factor, string patrocinador, string paquete = "01")
        {
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, correo, direccion, tipoCliente, factorComision, patrocinador, IdPackete, paisTienda) VALUES " +
                $"('{doc}', '{doc}', 'U{doc}', 'x', 'Ana', 'Quispe', 'Rojas', 'u{doc}@gmail.com', 'Av. Sol 1', '01', '{factor}', '{patrocinador}', 1, '01');" +
                $"INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, tipoCliente, patrocinador) SELECT idPeriodo, '{doc}', '{doc}', '{factor}', '01', '{patrocinador}' FROM Periodo;" +
                $"INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, factorComision, patrocinador, tipoCliente) SELECT idPeriodoComision, '01', '{doc}', '{doc}', '{factor}', '{patrocinador}', '01' FROM PeriodoComision");
        }

        /// <summary>A purchase of the partner waiting for its payment (test setup): TipoPago '01' bank ticket, '04' PagoEfectivo, '10' Tupay.</summary>
        private static void Compra(string ticket, string doc, string tipoPago, double monto, string paquete = "01", double puntos = 0, double promo = 0)
        {
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente, MontoAPagar, MontoTotal, PuntosTotal, PuntosTotalPromo, Corazones, montoComision, FechaPago, FechaExpiracionRecaudo, Estado, TipoPago, " +
                "idTipoCompra, TipoCompra, Despacho, Comprobante, Ruc, PaqueteSocio, NotaPS, IDP) VALUES " +
                $"('{ticket}', '{doc}', {monto.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {monto.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {puntos}, {promo}, 2, 10, " +
                "datetime('now', '-2 hours'), datetime('now', '+46 hours'), 1, " + $"'{tipoPago}', '06', 'RECOMPRA', 'PS01', 'Boleta', '', '{paquete}', 'NOTA', 1);" +
                $"INSERT INTO DetalleCompra (Ticket, CodigoProductoDC, IdProductoPeruShop, Cantidad, CantiPS, PrecioPS, LineaSend) VALUES ('{ticket}', 'PP1', '1001', 2, 2, {monto / 2}, '01')");
        }

        private static object Estado(string ticket)
        {
            return Valor($"SELECT Estado FROM Compra WHERE Ticket = '{ticket}'");
        }

        private static object Bbva(string metodo, string parametro, string ticket)
        {
            var operacion = new { codigoOperacion = "1010", numeroOperacion = "55" + ticket, fechaOperacion = "20270101", horaOperacion = "101010" };
            return Json(metodo, new JObject { [parametro] = JObject.FromObject(new { recaudosRq = new { cabecera = new { operacion }, detalle = new { transaccion = new { numeroReferenciaDeuda = ticket } } } }) });
        }

        [Fact]
        public void Bbva_ConsultaPagoYExtornoDeUnTicket()
        {
            Socio("71500001", "", "");
            Compra("T1500001", "71500001", "01", 150.5);

            var deuda = (JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "T1500001");
            var detalle = deuda["ConsultarDeudaResponse"]["recaudosRs"]["detalle"];
            Assert.Equal("0001", (string)detalle["respuesta"]["codigo"]);
            Assert.Equal("Ana Quispe Rojas", (string)detalle["transaccion"]["nombreCliente"]);
            Assert.Equal("150.5", (string)detalle["transaccion"]["listaDocumentos"]["documento"][0]["importeDeuda"]);
            Assert.Equal("1010", (string)deuda["ConsultarDeudaResponse"]["recaudosRs"]["cabecera"]["operacion"]["codigoOperacion"]);

            var pago = (JObject)Bbva("PagoBBBVA", "NotificarPago", "T1500001");
            Assert.Equal("0001", (string)pago["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            Assert.Equal(2L, Estado("T1500001"));
            Assert.Equal("55T1500001", Valor("SELECT NumOperacion FROM Compra WHERE Ticket = 'T1500001'"));
            Assert.Equal("3002", (string)((JObject)Bbva("PagoBBBVA", "NotificarPago", "T1500001"))["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            Assert.Equal("3009", (string)((JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "T1500001"))["ConsultarDeudaResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);

            var extorno = (JObject)Bbva("ExtornoBBBVA", "ExtornarPago", "T1500001");
            Assert.Equal("0001", (string)extorno["ExtornarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
            Assert.Equal(1L, Estado("T1500001"));
            Assert.Equal("3014", (string)((JObject)Bbva("ExtornoBBBVA", "ExtornarPago", "T1500001"))["NotificarPagoResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);

            var desconocido = (JObject)Bbva("ConsultaBBBVA", "ConsultarDeuda", "NOEXISTE");
            Assert.Equal("0101", (string)desconocido["ConsultarDeudaResponse"]["recaudosRs"]["detalle"]["respuesta"]["codigo"]);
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
            Assert.Equal(80, (double)deuda["Deudas"][0]["Deuda"]);

            var pago = Json("PagoASBANC", new { NotificarPago = new { IdConsulta = "T1500002", CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "9001" } });
            Assert.Equal("00", (string)pago["CodigoRespuesta"]);
            Assert.Equal(2L, Estado("T1500002"));
            Assert.Equal("9001", Valor("SELECT NumOperacion FROM Compra WHERE Ticket = 'T1500002'"));
            Assert.Equal("22", (string)Json("ConsultaASBANC", new { ConsultarDeuda = new { IdConsulta = "T1500002", CanalPago = "AG", CodigoBanco = "002", CodigoProducto = "01" } })["CodigoRespuesta"]);

            var extorno = Json("ExtornoASBANC", new { RevertirPago = new { IdConsulta = "T1500002", CodigoBanco = "002", NumOperacionBanco = "9001" } });
            Assert.Equal("00", (string)extorno["CodigoRespuesta"]);
            Assert.Equal(1L, Estado("T1500002"));
            Assert.Equal("99", (string)Json("ExtornoASBANC", new { RevertirPago = new { IdConsulta = "T1500002", CodigoBanco = "002", NumOperacionBanco = "9001" } })["CodigoRespuesta"]);

            var desconocido = Json("PagoASBANC", new { NotificarPago = new { IdConsulta = "NOEXISTE", CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "9002" } });
            Assert.Equal("99", (string)desconocido["CodigoRespuesta"]);
            Assert.Equal("NO SE ENCONTRO EL TICKET", (string)desconocido["MensajeRespuesta"]);
            Assert.Equal(6L, Valor("SELECT COUNT(*) FROM RequestASBANC WHERE IdConsulta IN ('T1500002', 'NOEXISTE')"));
        }

        [Fact]
        public void ApiRecaudo_AnswersTheErrorObjectToAPostAndTheValuesToAGet()
        {
            using (var cliente = Sitio.Cliente())
            {
                var respuesta = cliente.PostAsync("api/recaudo", new StringContent("{\"ConsultarDeuda\":{\"x\":1}}", Encoding.UTF8, "application/json")).Result;
                Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
                var error = JObject.Parse(respuesta.Content.ReadAsStringAsync().Result);
                Assert.Equal("codigo", (string)error["respuesta"]["codigo"]);
                Assert.Equal("descripcion", (string)error["respuesta"]["descripcion"]);
                Assert.Equal("\"d\"", cliente.GetStringAsync("api/recaudo").Result);
                Assert.Equal("\"value\"", cliente.GetStringAsync("api/recaudo/5").Result);
            }
        }

        [Fact]
        public void ReduccionHorasLimitePagoEfectivo_QuitaUnaHoraALosLimitesDeSociosYDeCDR()
        {
            Func<int, long> horas = id => (long)Valor("SELECT numeroDias FROM LimiteDias WHERE IdLimite = " + id);
            long pe = horas(3), tupay = horas(9), peCdr = horas(4), tupayCdr = horas(10);
            Json("ReduccionHorasLimitePagoEfectivo", new { prueba = "" });
            Assert.Equal(new[] { pe - 1, tupay - 1, peCdr, tupayCdr }, new[] { horas(3), horas(9), horas(4), horas(10) });
            Json("ReduccionHorasLimitePagoEfectivo_CDR", new { prueba = "" });
            Assert.Equal(new[] { pe - 1, tupay - 1, peCdr - 1, tupayCdr - 1 }, new[] { horas(3), horas(9), horas(4), horas(10) });
        }
    }
}
