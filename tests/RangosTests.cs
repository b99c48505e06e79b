/*
 * Runs the commission and rank batch methods of Autocompletado.asmx against rows written straight
 * into the tables with SQL, then reads the results back from those same tables. Helpers build
 * partners (a Cliente row plus a commission row in the active period), points rows, paid purchases
 * and small sponsor networks. Every helper keys its rows by a document number, and the client id
 * is that number prefixed with 'c'. Each test uses its own document prefix, which keeps its rows
 * apart in the shared database. Comprador instead goes through the site's own registration, cart
 * and bank payment methods from the sibling test classes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>The rank, points, network and bonus batches of Autocompletado.asmx, on partners and points this class inserts.</summary>
    [Collection("Sitio")]
    public class RangosTests
    {
        /// <summary>
        /// Runs once, before the class's first test, and seeds a product with 100 units of stock;
        /// Comprador's cart purchases of PP16170 draw on that stock.
        /// </summary>
        static RangosTests()
        {
            // A product of store PS121 (DetalleDeCompraTests): line 02, S/100, 50 points.
            Sitio.Sql("INSERT INTO Producto (IdProducto, Linea, PrecioUnitario, Puntos, PuntosPromocion, Corazones, Paquete, Peso) VALUES ('P16170', '02', 100, 50, 50, 0, '00', 1);" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Pais) VALUES ('PP16170', 'P16170', 'Colageno 1617', '16170', '01');" +
                "INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais, ControlStock, Pais) VALUES ('71212001', 'P16170', '16170', 100, 'PP16170', 1, '01')");
        }

        /// <summary>The seeded monthly period that holds today (the seeds begin twelve months back); points and commission ids match.</summary>
        private static int Activo => (int)(long)Sitio.Sql("SELECT idPeriodo FROM Periodo ORDER BY idPeriodo LIMIT 1 OFFSET 12");

        private static JToken Llamar(string metodo, object parametros = null)
        {
            // Each call gets a fresh client and posts to the asmx path plus the method name. With
            // no parameters, an object with one empty prueba field is passed as the body; callers
            // that pass new { } send an empty object instead.
            return Sitio.Metodo(Sitio.Cliente(), "Autocompletado.asmx/" + metodo, parametros ?? new { prueba = "" });
        }

        /// <summary>
        /// Returns the query's value as it comes back. Integer results are compared as long (2L,
        /// 0L) and text as string, so callers cast or convert to match.
        /// </summary>
        private static object Valor(string sql) => Sitio.Sql(sql);

        /// <summary>A partner's row in a points period.</summary>
        private static void Puntos(int idp, string doc, string patrocinador, double pp, double vp = 0, double vpr = 0, double vg = 0, int idRango = 0)
        {
            // Invariant formatting writes doubles such as 45 or 0.5 with a dot on any machine
            // culture, which the SQL text needs. The 'c' plus document client id follows the same
            // rule as Socio and Compra, so the three helpers' rows join. For example, Puntos(130,
            // "1603S", "", 100, 100, 0, 400) writes idCliente 'c1603S'.
            Sitio.Sql(FormattableString.Invariant($"INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, patrocinador, PP, VP, VPR, VG, IdRango) VALUES ({idp}, 'c{doc}', '{doc}', '{patrocinador}', {pp}, {vp}, {vpr}, {vg}, {idRango})"));
        }

        /// <summary>A partner, and its row ('01') in the active commission period.</summary>
        private static void Socio(string doc, string patrocinador, string fechaRegistro, string paquete = "01", int preRegistro = 0)
        {
            // The sponsor's document goes into patrocinador, upline and factorComision alike, so
            // the sponsor tree and the upline tree coincide for these partners. fechaRegistro is
            // stored as the text given, which callers build as d/M/yyyy. The commission row lands
            // in whatever period Activo reads at call time, with an empty factorComision.
            Sitio.Sql($"INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, tipoCliente, patrocinador, upline, factorComision, FechaRegistro, Packete, PreRegistro) VALUES " +
                $"('c{doc}', '{doc}', 'U{doc}', 'x', '01', '{patrocinador}', '{patrocinador}', '{patrocinador}', '{fechaRegistro}', '{paquete}', {preRegistro});" +
                $"INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, factorComision, patrocinador, tipoCliente) VALUES ({Activo}, '01', 'c{doc}', '{doc}', '', '{patrocinador}', '01')");
        }

        private static void Compra(string doc, double montoComision = 0, int estado = 2)
        {
            // Writes a purchase with ticket 'T' plus the document, paid now, in the active period,
            // worth 60 points and 60 promotion points. The default state 2 is the one Comprador's
            // purchases reach after PagoASBANC. montoComision is the base the affiliation test
            // splits; for example, 100 there gives 30 and 5.
            Sitio.Sql(FormattableString.Invariant($"INSERT INTO Compra (Ticket, IdCliente, Estado, FechaPago, montoComision, IDP, PuntosTotal, PuntosTotalPromo, PaqueteSocio) VALUES ('T{doc}', 'c{doc}', {estado}, '{DateTime.Now:yyyy-MM-dd HH:mm:ss}', {montoComision}, {Activo}, 60, 60, '01')"));
        }

        /// <summary>A partner of package 01 registered through SociosRed1 under its sponsor (and upline), who buys one PP16170 in the shop
        /// with a bank ticket paid through PagoASBANC; answers its signed-in client.</summary>
        private static HttpClient Comprador(string doc, string patrocinador)
        {
            // Registration returns a client already signed in as the new partner, and that client
            // is used for the cart and the purchase.
            var cliente = SociosTests.Registrado(doc, patrocinador);
            // One PP16170 goes into the cart and the purchase is placed with '01'. A Mensaje other
            // than OK fails here, before any payment is made.
            Assert.Equal("OK", (string)DetalleDeCompraTests.Comprar(DetalleDeCompraTests.EnCarrito(cliente, ("PP16170", 1)), "01")["Mensaje"]);
            // The site creates the ticket, so it is looked up through the buyer's document. A
            // buyer made here has only this purchase, so one value comes back.
            string ticket = (string)Valor($"SELECT k.Ticket FROM Compra k JOIN Cliente c ON c.idCliente = k.IdCliente WHERE c.numeroDoc = '{doc}'");
            // The bank notification names the ticket as IdConsulta. The operation number is made
            // distinct per buyer by prefixing the buyer's document with N.
            Sitio.Metodo(Sitio.Cliente(), "Autocompletado.asmx/PagoASBANC", new { NotificarPago = new { IdConsulta = ticket, CanalPago = "AG", FormaPago = "EF", CodigoBanco = "002", NumOperacionBanco = "N" + doc } });
            // State 2 after the notification shows the payment was applied before the batches
            // under test read the purchase.
            Assert.Equal(2L, Valor($"SELECT Estado FROM Compra WHERE Ticket = '{ticket}'"));
            return cliente;
        }

        /// <summary>
        /// Joins the rank name and id into one string, such as 'BRONCE 2'. With no row, or a
        /// non-text result, as string yields null, so the assertion reports a mismatch instead of
        /// throwing.
        /// </summary>
        private static string Rango(int idp, string doc) => Valor($"SELECT Rango || ' ' || IdRango FROM PeriodoCliente WHERE idPeriodo = {idp} AND numeroDoc = '{doc}'") as string;

        /// <summary>
        /// The column name is spliced into the SQL text, so campo must name a real column of
        /// PeriodoComisionCliente. The row read is the partner's in the active commission period
        /// for country 01, as Socio inserts it.
        /// </summary>
        private static double Comision(string campo, string doc) => Convert.ToDouble(Valor($"SELECT {campo} FROM PeriodoComisionCliente WHERE idPeriodoComision = {Activo} AND Pais = '01' AND numeroDoc = '{doc}'"));

        /// <summary>A network in period idp: a sponsor with two qualified directs (BRONCE), one with one (EMPRENDEDOR), one under
        /// 40 PP (NO ACTIVO), one whose two lines hold PLATA (ORO) and one whose two lines hold only BRONCE (PLATA).</summary>
        private static void Red(int idp, string p)
        {
            // Suffixes build the tree: each row's sponsor is the prefix plus its parent's suffix,
            // so p+"D1" hangs under p+"S" and p+"O1a" under p+"O1".
            Puntos(idp, p + "S", "", 100, 100, 400, 400);
            Puntos(idp, p + "D1", p + "S", 50, 50, 0, 150);
            Puntos(idp, p + "D2", p + "S", 50, 50, 0, 150);
            Puntos(idp, p + "N", p + "S", 10, 10, 0, 10);
            Puntos(idp, p + "E", "", 60, 60, 60, 60);
            Puntos(idp, p + "E1", p + "E", 45, 45, 0, 45);
            foreach (string s in new[] { "O", "P" })
            {
                // The O and P heads are identical (100 PP, VPR 2000, VG 2300), so any difference
                // in their ranks comes only from what their lines reach.
                Puntos(idp, p + s, "", 100, 500, 2000, 2300);
                foreach (string l in new[] { "1", "2" })
                {
                    // Line heads under O get VPR 700 and are expected at PLATA 3; those under P
                    // get 400 and are expected at BRONCE 2. Each line head has two 50 PP directs,
                    // a and b.
                    double vpr = s == "O" ? 700 : 400;
                    Puntos(idp, p + s + l, p + s, 100, 300, vpr, 900);
                    Puntos(idp, p + s + l + "a", p + s + l, 50, 300, 0, 300);
                    Puntos(idp, p + s + l + "b", p + s + l, 50, 300, 0, 300);
                }
            }
        }

        /// <summary>
        /// Runs the same network in the active period and in period 120. The idp 0 case is replaced
        /// at run time because attribute arguments must be constants. Prefixes 1601 and 1602 keep
        /// the two runs' rows apart.
        /// </summary>
        [Theory]
        [InlineData(0, "1601")]
        [InlineData(120, "1602")]
        public void GeneraRangoADO_da_a_cada_socio_el_rango_de_las_reglas_en_ambos_procesos(int idp, string p)
        {
            if (idp == 0) idp = Activo;
            Red(idp, p);
            // The period goes in as IDP, and the batch answers true.
            Assert.True(Llamar("GeneraRangoADO", new { IDP = idp }).Value<bool>());
            Assert.Equal("BRONCE 2", Rango(idp, p + "S"));
            // No period filter is needed because this document exists in one period only. 410
            // equals S's own 100 PP plus its directs' VG: 150 + 150 + 10.
            Assert.Equal(410d, Convert.ToDouble(Valor($"SELECT VQ FROM PeriodoCliente WHERE numeroDoc = '{p}S'")));
            Assert.Equal("EMPRENDEDOR 1", Rango(idp, p + "E"));
            Assert.Equal("NO ACTIVO 0", Rango(idp, p + "N"));
            Assert.Equal("PLATA 3", Rango(idp, p + "O1"));
            Assert.Equal("ORO 4", Rango(idp, p + "O"));
            Assert.Equal("BRONCE 2", Rango(idp, p + "P1"));
            Assert.Equal("PLATA 3", Rango(idp, p + "P"));
            // The log row and task state are checked only for periods below 112, so the run in
            // period 120 skips them.
            if (idp < 112)
            {
                // The newest RecalculoMultinivel row must be the end-of-ranks entry for this
                // period, with result OK.
                Assert.Equal("FIN RANGOS " + idp + " OK", Valor("SELECT Accion || ' ' || Detalle FROM RecalculoMultinivel ORDER BY IdRecalculo DESC LIMIT 1"));
                // Task 4 must read state 0 once the batch has finished.
                Assert.Equal(0L, Valor("SELECT Estado FROM EstadoTarea WHERE Tarea = '4'"));
            }
        }

        [Fact]
        public void GeneraRangoDapper_lee_el_volumen_general_y_deja_el_rango_en_el_arbol()
        {
            // Unlike in Red, the head's VPR is 0 here, yet BRONCE is still expected from its VG
            // and its two 50 PP directs.
            Puntos(130, "1603S", "", 100, 100, 0, 400);
            Puntos(130, "1603D1", "1603S", 50, 50, 0, 150);
            Puntos(130, "1603D2", "1603S", 50, 50, 0, 150);
            Assert.True(Llamar("GeneraRangoDapper", new { IDP = 130 }).Value<bool>());
            Assert.Equal("BRONCE 2", Rango(130, "1603S"));
            // The expected 2 matches the two 50 PP directs, D1 and D2. The document exists only in
            // period 130, so no period filter is used.
            Assert.Equal(2L, Valor("SELECT LineaCalificada FROM PeriodoCliente WHERE numeroDoc = '1603S'"));
        }

        [Fact]
        public void GeneraRangoCompleto_y_CalculoIndividualRango_dan_el_rango_del_periodo_activo()
        {
            // GeneraRangoCompleto takes no period; it works on the active one, where the 1604
            // network was inserted, and answers the text 2xx.
            Red(Activo, "1604");
            Assert.Equal("2xx", Llamar("GeneraRangoCompleto").Value<string>());
            Assert.Equal("ORO 4", Rango(Activo, "1604O"));
            Assert.Equal("NO ACTIVO 0", Rango(Activo, "1604N"));

            Red(Activo, "1605");
            // Only 1605S and 1605P are queued; 1605O gets no queue row.
            Sitio.Sql($"INSERT INTO DatosRangoIndividual (Documento, IdPeriodo) VALUES ('1605S', {Activo}), ('1605P', {Activo})");
            Assert.Equal("2xx", Llamar("CalculoIndividualRango").Value<string>());
            Assert.Equal("BRONCE 2", Rango(Activo, "1605S"));
            Assert.Equal("PLATA 3", Rango(Activo, "1605P"));
            // 1605O was not queued and is expected at NO ACTIVO 0, even though the same shape
            // under 1604 reached ORO 4.
            Assert.Equal("NO ACTIVO 0", Rango(Activo, "1605O"));
            // The processed queue rows are expected to be gone afterwards.
            Assert.Equal(0L, Valor("SELECT COUNT(*) FROM DatosRangoIndividual WHERE Documento LIKE '1605%'"));
        }

        [Fact]
        public void RecalculoPuntajes_vuelve_a_acreditar_las_compras_del_periodo_y_calcula_los_rangos()
        {
            // Registration dates are d/M/yyyy text, the form Socio stores.
            string hoy = DateTime.Now.ToString("d/M/yyyy");
            Socio("1615S", "", hoy);
            Socio("1615B", "1615S", hoy);
            // B starts the active period with a stale 999 PP, and S, its sponsor, starts at 0.
            Sitio.Sql($"INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, patrocinador, PP) VALUES " +
                $"({Activo}, 'c1615S', '1615S', '', '', 0), ({Activo}, 'c1615B', '1615B', '1615S', '1615S', 999)");
            Compra("1615B");
            // Called with an empty object rather than the default prueba body. Its answer is not
            // checked; only the tables are.
            Llamar("RecalculoPuntajes", new { });
            // 60 is the PuntosTotal of Compra's purchase. So B's PP is rebuilt from the period's
            // purchases, and the 999 is dropped rather than added to.
            Assert.Equal("60 60 EMPRENDEDOR", Valor($"SELECT CAST(PP AS INTEGER) || ' ' || CAST(VIP AS INTEGER) || ' ' || rango FROM PeriodoCliente WHERE numeroDoc = '1615B' AND idPeriodo = {Activo}"));
            // B's 60 reaches S as VR, VG and VPR, while S, with no purchase of its own, is
            // expected at NO ACTIVO.
            Assert.Equal("60 60 60 NO ACTIVO", Valor($"SELECT CAST(VR AS INTEGER) || ' ' || CAST(VG AS INTEGER) || ' ' || CAST(VPR AS INTEGER) || ' ' || rango FROM PeriodoCliente WHERE numeroDoc = '1615S' AND idPeriodo = {Activo}"));
            // The latest PUNTAJE log entry must be the end entry for the active period, with
            // result OK, and task 3 must read state 0.
            Assert.Equal("FIN PUNTAJE " + Activo + " OK", Valor("SELECT Accion || ' ' || Detalle FROM RecalculoMultinivel WHERE Accion LIKE '%PUNTAJE%' ORDER BY IdRecalculo DESC LIMIT 1"));
            Assert.Equal(0L, Valor("SELECT Estado FROM EstadoTarea WHERE Tarea = '3'"));
        }

        [Fact]
        public void CalculoIndividualRango_libera_su_tarea_aunque_falle()
        {
            // A partner to recalculate in a period where it has no points row: its rank cannot be read.
            Sitio.Sql($"INSERT INTO DatosRangoIndividual (Documento, IdPeriodo) VALUES ('1620X', {Activo})");
            // The finally block removes the queue row and resets task 5 even if an assertion
            // fails. Otherwise, later CalculoIndividualRango calls in the collection would meet
            // the row that makes this call fail.
            try
            {
                // Posted straight through HttpClient so the failing status code can be read. The
                // body is the same single prueba field Llamar sends by default.
                using (var cliente = Sitio.Cliente())
                    Assert.False(cliente.PostAsync("Autocompletado.asmx/CalculoIndividualRango", new StringContent("{\"prueba\":\"\"}", System.Text.Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
                // Task 5 must read state 0 after the failed call.
                Assert.Equal(0L, Valor("SELECT Estado FROM EstadoTarea WHERE Tarea = '5'"));
            }
            finally
            {
                Sitio.Sql("DELETE FROM DatosRangoIndividual WHERE Documento = '1620X'; UPDATE EstadoTarea SET Estado = 0 WHERE Tarea = '5'");
            }
        }

        [Fact]
        public void ActualizarMaximoRango_guarda_el_mayor_rango_alcanzado()
        {
            // The best rank, 3, was two periods back, and the current period has rank 1. The
            // current row's MaximoRango is expected to keep the 3, shown with its name PLATA.
            Puntos(Activo - 2, "1606", "", 50, idRango: 3);
            Puntos(Activo, "1606", "", 50, idRango: 1);
            Assert.Equal("2xx", Llamar("ActualizarMaximoRango").Value<string>());
            Assert.Equal("PLATA 3", Valor($"SELECT MaximoRango || ' ' || IdMaximoRango FROM PeriodoCliente WHERE numeroDoc = '1606' AND idPeriodo = {Activo}"));
        }

        [Fact]
        public void Puntos_de_promocion_por_factor_divisor_y_calculo()
        {
            // A is on promotion with 10 points. B is not, with 7 points and no promotion points.
            Sitio.Sql("INSERT INTO Producto (IdProducto, Puntos, Promocion, PuntosPromocion) VALUES ('P1607A', 10, 1, 10), ('P1607B', 7, 0, 0)");
            Assert.Equal("OK", Llamar("Factor_X_Puntos", new { factor = 3 }).Value<string>());
            // 30 = A's 10 points × factor 3.
            Assert.Equal(30d, Convert.ToDouble(Valor("SELECT PuntosPromocion FROM Producto WHERE IdProducto = 'P1607A'")));
            Assert.Equal("OK", Llamar("Divisor_Puntos", new { divisor = 2 }).Value<string>());
            // 5 = A's 10 points / 2, not the 30 just stored, so the divisor starts from Puntos
            // rather than from the previous PuntosPromocion.
            Assert.Equal(5d, Convert.ToDouble(Valor("SELECT PuntosPromocion FROM Producto WHERE IdProducto = 'P1607A'")));
            Assert.Equal("2xx", Llamar("CalcularPuntajePromocion").Value<string>());
            // B, not on promotion, gets its own 7 points as its promotion points.
            Assert.Equal(7d, Convert.ToDouble(Valor("SELECT PuntosPromocion FROM Producto WHERE IdProducto = 'P1607B'")));
        }

        [Fact]
        public void CompresionSocios_sube_los_directos_del_socio_inactivo_a_su_upline()
        {
            string hoy = DateTime.Now.ToString("d/M/yyyy");
            // U is registered today. X was registered in 2020 and has no points of its own. Y, X's
            // direct, has 50 PP in the previous period.
            Socio("1608U", "", hoy);
            Socio("1608X", "1608U", "1/1/2020");
            Socio("1608Y", "1608X", hoy);
            Puntos(Activo - 1, "1608Y", "1608X", 50);
            Assert.Equal("2xx", Llamar("CompresionSocios").Value<string>());
            // Y now hangs from U in both trees, skipping X.
            Assert.Equal("1608U 1608U", Valor("SELECT patrocinador || ' ' || upline FROM Cliente WHERE numeroDoc = '1608Y'"));
            // A client with X's document plus -C is expected to exist, and no such suffixed copy
            // of U or Y.
            Assert.Equal(1L, Valor("SELECT COUNT(*) FROM Cliente WHERE numeroDoc = '1608X-C'"));
            Assert.Equal(0L, Valor("SELECT COUNT(*) FROM Cliente WHERE numeroDoc LIKE '1608U-%' OR numeroDoc LIKE '1608Y-%'"));
        }

        [Fact]
        public void ActualizarIdPatrocinio_guarda_el_id_del_patrocinador_en_el_periodo()
        {
            // 1609H has no Cliente row, only a points row naming 1609P as its sponsor. The id to
            // store comes from 1609P's Cliente row, c1609P.
            Socio("1609P", "", DateTime.Now.ToString("d/M/yyyy"));
            Puntos(Activo, "1609H", "1609P", 0);
            Assert.Equal("2xx", Llamar("ActualizarIdPatrocinio").Value<string>());
            Assert.Equal("c1609P", Valor($"SELECT idPatrocinador FROM PeriodoCliente WHERE numeroDoc = '1609H' AND idPeriodo = {Activo}"));
        }

        [Fact]
        public void EliminarSocioSinCompra_borra_al_preregistrado_sin_compras_ni_directos()
        {
            // Z and W are both pre-registered in 2020 with no purchases; only W has a direct, V,
            // registered today.
            Socio("1610Z", "", "1/1/2020", preRegistro: 1);
            Socio("1610W", "", "1/1/2020", preRegistro: 1);
            Socio("1610V", "1610W", DateTime.Now.ToString("d/M/yyyy"));
            Assert.Equal("2xx", Llamar("EliminarSocioSinCompra").Value<string>());
            Assert.Equal(0L, Valor("SELECT COUNT(*) FROM Cliente WHERE numeroDoc = '1610Z'"));
            // Z's commission row, inserted by Socio, is expected to go with it.
            Assert.Equal(0L, Valor("SELECT COUNT(*) FROM PeriodoComisionCliente WHERE numeroDoc = '1610Z'"));
            // W, which has V as a direct, is kept.
            Assert.Equal(1L, Valor("SELECT COUNT(*) FROM Cliente WHERE numeroDoc = '1610W'"));
        }

        [Fact]
        public void ActualizarBonoAfiliacion_reparte_la_comision_del_nuevo_socio_por_niveles()
        {
            string hoy = DateTime.Now.ToString("d/M/yyyy");
            // The chain is C (package 03) > B (02) > A (01) > N, and N's purchase is the one that
            // pays the bonus.
            Socio("1611C", "", hoy, "03");
            Socio("1611B", "1611C", hoy, "02");
            Socio("1611A", "1611B", hoy, "01");
            Socio("1611N", "1611A", hoy);
            Puntos(Activo, "1611A", "1611B", 50);
            Puntos(Activo, "1611B", "1611C", 50);
            Puntos(Activo, "1611C", "", 10);
            Compra("1611N", 100);
            Assert.Equal("2xx", Llamar("ActualizarBonoAfiliacion").Value<string>());
            // A gets 30 = 30% of N's 100 as AFI1, and B gets 5 = 5% of 100 as AFI2. C, third up
            // with 10 PP, and N itself get no COMAFI.
            Assert.Equal(30d, Comision("AFI1", "1611A"), 6);
            Assert.Equal(5d, Comision("AFI2", "1611B"), 6);
            Assert.Equal(0d, Comision("COMAFI", "1611C"));
            Assert.Equal(0d, Comision("COMAFI", "1611N"));
        }

        [Fact]
        public void Bonos_de_mercadeo_escolaridad_y_bronce()
        {
            Socio("1612M", "", "1/1/2020");
            Compra("1612M");
            // i = 1..4 writes periods Activo-4 to Activo-1 with VG 500, 600, 700 and 800 and rank
            // ids 1, 2, 1, 2. So the period just before the active one has VG 800 and rank 2.
            for (int i = 1; i <= 4; i++) Puntos(Activo - 5 + i, "1612M", "", 50, vg: 400 + 100 * i, idRango: i % 2 == 0 ? 2 : 1);
            // Two 50 PP directs in the current period; M itself has no points row there.
            Puntos(Activo, "1612D1", "1612M", 50);
            Puntos(Activo, "1612D2", "1612M", 50);
            // One who had the schooling bonus in an earlier period gets the lower amount.
            Socio("1612R", "", "1/1/2020");
            Compra("1612R");
            Sitio.Sql($"INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, COMESCOLARIDAD) VALUES ({Activo - 1}, '01', 'c1612R', '1612R', 800)");
            Puntos(Activo, "1612R1", "1612R", 50);
            Puntos(Activo, "1612R2", "1612R", 50);
            // The three bonus batches run in turn on the same partners, each checked right after
            // it runs.
            Assert.Equal("2xx", Llamar("ActualizarBonoMercadeo").Value<string>());
            Assert.Equal(700d, Comision("COMMERCADEO", "1612M"));
            Assert.Equal("2xx", Llamar("ActualizarBonoEscolaridad").Value<string>());
            Assert.Equal(800d, Comision("COMESCOLARIDAD", "1612M"));
            Assert.Equal(500d, Comision("COMESCOLARIDAD", "1612R"));
            Assert.Equal("2xx", Llamar("ActualizarBonoBronce").Value<string>());
            Assert.Equal(150d, Comision("COMBRONCE", "1612M"));
        }

        [Fact]
        public void ActualizarEstadoTiburon_evalua_por_la_fecha_de_registro()
        {
            DateTime mes = DateTime.Now.AddMonths(-2);
            // Registered on the 3rd of the month two months back.
            Socio("1613T", "", new DateTime(mes.Year, mes.Month, 3).ToString("d/M/yyyy"));
            // A row in every commission period: the job evaluates in the latest one begun that holds today.
            Sitio.Sql($"INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc) SELECT idPeriodoComision, '01', 'c1613T', '1613T' FROM PeriodoComision WHERE idPeriodoComision <> {Activo}");
            // Takes the MAX over all of the partner's commission rows, since the job, not the
            // test, picks the period that holds the evaluation.
            Func<object> evaluacion = () => Valor("SELECT MAX(EvalTiburon) FROM PeriodoComisionCliente WHERE numeroDoc = '1613T'");
            Assert.Equal("2xx", Llamar("ActualizarEstadoTiburon").Value<string>());
            Assert.Equal(1L, evaluacion());
            Assert.Equal("2xx", Llamar("ActualizarEstadoTiburon").Value<string>());
            // A second run moves the evaluation from 1 to 2, so each run advances it by one.
            Assert.Equal(2L, evaluacion());
        }

        [Fact]
        public void Compra_en_la_tienda_deja_el_paquete_y_el_patrocinador_cobra_la_afiliacion()
        {
            Comprador("71617001", "71000300");
            // The second buyer is registered under the first, so the first is the sponsor paid for
            // the second's purchase.
            Comprador("71617002", "71617001");
            // The package and the affiliation bonus are read only after this batch has run over
            // the two paid purchases.
            Assert.Equal("2xx", Llamar("ObtenerIDOP_Puntos_Comision").Value<string>());
            Assert.Equal("01", Valor("SELECT Packete FROM Cliente WHERE numeroDoc = '71617001'"));
            // 100 less 15% is 85, and 30% of 85 is 25.5.
            Assert.Equal("2xx", Llamar("ActualizarBonoAfiliacion").Value<string>());
            // 30% of the new partner's commission amount: its line 02 product at the 15% "Consumo" discount.
            Assert.Equal(25.5, Comision("AFI1", "71617001"), 6);
        }

        [Fact]
        public void Volumen_personal_de_las_compras_pagadas_paga_el_unilevel_y_lista_las_ventas()
        {
            var patrocinador = Comprador("71618001", "71000300");
            // The second buyer is the first one's direct, so the first one's unilevel reads the
            // second's points.
            Comprador("71618002", "71618001");
            Assert.Equal("2xx", Llamar("ObtenerIDOP_Puntos_Comision").Value<string>());
            Assert.Equal("2xx", Llamar("CalculoEspejoFastStart").Value<string>());
            // 10% of the direct's 50 points.
            Assert.Equal(5d, Comision("NIVEL1", "71618001"), 6);
            // The sponsor's own signed-in client reads its network's sales. Single requires
            // exactly one row: its direct, at the product's 50 points.
            var venta = Sitio.Metodo(patrocinador, "ResumenVentas.aspx/Lista_TopVentasActual", new { }).Single();
            Assert.Equal("71618002 50", venta["numeroDoc"] + " " + venta["Puntos"]);
        }

        [Fact]
        public void CalculoEspejoFastStart_paga_el_unilevel_por_nivel()
        {
            string hoy = DateTime.Now.ToString("d/M/yyyy");
            // Chain A > B > C, with VP 50, 100 and 200.
            Socio("1614A", "", hoy);
            Socio("1614B", "1614A", hoy);
            Socio("1614C", "1614B", hoy);
            Puntos(Activo, "1614A", "", 50, 50);
            Puntos(Activo, "1614B", "1614A", 50, 100);
            Puntos(Activo, "1614C", "1614B", 50, 200);
            Assert.Equal("2xx", Llamar("CalculoEspejoFastStart").Value<string>());
            // 10 matches 10% of B's 100 VP at level one, and the 10 at level two matches 5% of C's
            // 200 VP. COMUNI 20 is their sum.
            Assert.Equal(10d, Comision("NIVEL1", "1614A"), 6);
            Assert.Equal(10d, Comision("NIVEL2", "1614A"), 6);
            Assert.Equal(20d, Comision("COMUNI", "1614A"), 6);
        }
    }
}
