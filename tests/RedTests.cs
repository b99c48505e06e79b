/*
 * Checks the partner and administrator pages that show ranks, commissions and the sponsor tree by
 * calling their page methods as JSON. The answers are compared with rows the static constructor
 * inserts around 71700000 and the periods P and C. Socio signs a partner in and hands back that
 * client. Ajenos supplies callers the pages are expected to turn away, so most tests read as the
 * sponsor and then check that those callers get null. The class is in the Sitio collection, so
 * xUnit does not run its tests in parallel with the other classes of that collection.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Ranks, commissions and network pages. A sponsor (71700000) with two directs, a socio (71700001) and a consultant
    /// (71700002), each with a direct (71700003 with no points, 71700004), their points and ranks in the open points
    /// period, and the sponsor's commissions in the open commission period, inserted as the purchase and rank jobs write them.
    /// </summary>
    [Collection("Sitio")]
    public class RedTests
    {
        /// <summary>
        /// Ids of the points period and the commission period that start on day 1 of the current
        /// month, taking the lowest id if several match. The static constructor fills them once,
        /// and every test uses them.
        /// </summary>
        private static readonly long P, C;

        static RedTests()
        {
            // The date is taken two hours back, so during the first two hours of a month the
            // previous month's periods are chosen. fechaInicio is matched as the text 1/M/yyyy,
            // with the month unpadded.
            string mes = DateTime.Now.AddHours(-2).ToString("M/yyyy");
            P = (long)Sitio.Sql("SELECT idPeriodo FROM Periodo WHERE fechaInicio = '1/" + mes + "' ORDER BY idPeriodo LIMIT 1");
            C = (long)Sitio.Sql("SELECT idPeriodoComision FROM PeriodoComision WHERE fechaInicio = '1/" + mes + "' ORDER BY idPeriodoComision LIMIT 1");
            // Partner types are 01 for 71700001 and 71700004, 05 for 71700002 and 03 for 71700003.
            // 99999999 stands apart with no sponsor, and the sponsor's commission row names it as
            // factorComision. In P, 71700002 has VQ 999 against 50 PP, which lets MapaRed show
            // GenerarVQ rewriting it. The sponsor also has PLATA in P−1 and a closed-period row
            // with 70 PP in P−2. Bonus rows total 22.5, and retention is 12.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, tipoCliente, patrocinador, factorComision, FechaClave) VALUES " +
                "('1700', '71700000', 'RED1700', 'Clave1700', 'ANA', 'RED', '01', '', '', datetime('now')), ('1701', '71700001', 'RED1701', 'x', 'BETO', 'RED', '01', '71700000', '71700000', NULL), " +
                "('1702', '71700002', 'RED1702', 'x', 'CARLA', 'RED', '05', '71700000', '71700000', NULL), ('1703', '71700003', 'RED1703', 'x', 'DANI', 'RED', '03', '71700001', '71700001', NULL), " +
                "('1704', '71700004', 'RED1704', 'x', 'EVA', 'RED', '01', '71700002', '71700002', NULL), ('1799', '99999999', 'RED1799', 'Clave1799', 'CENTRO', 'RED', '01', '', '', datetime('now'));" +
                "INSERT INTO PreguntaSeguridad (idCliente, Pregunta, Respuesta) VALUES ('1700', 'Color', 'Azul');" +
                "INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, tipoCliente, patrocinador, PP, VP, VR, VG, VPR, VQ, rango, idRango) VALUES " +
                $"({P}, '1700', '71700000', '', '01', '', 100, 100, 495, 595, 1000, 375, 'BRONCE', 2), ({P}, '1701', '71700001', '71700000', '01', '71700000', 60, 60, 0, 400, 400, 60, 'EMPRENDEDOR', 1), " +
                $"({P}, '1702', '71700002', '71700000', '05', '71700000', 50, 50, 45, 95, 95, 999, 'EMPRENDEDOR', 1), ({P}, '1703', '71700003', '71700001', '03', '71700001', 0, 0, 0, 0, 0, 0, 'NO ACTIVO', 0), " +
                $"({P}, '1704', '71700004', '71700002', '01', '71700002', 45, 45, 0, 45, 45, 45, 'EMPRENDEDOR', 1), ({P - 1}, '1700', '71700000', '', '01', '', 80, 80, 0, 80, 80, 1200, 'PLATA', 3);" +
                $"INSERT INTO PeriodoClienteHistorico (idPeriodo, idCliente, numeroDoc, patrocinador, PP, VQ, rango, idRango) VALUES ({P - 2}, '1700', '71700000', '', 70, 0, 'EMPRENDEDOR', 1);" +
                "INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, factorComision, patrocinador, tipoCliente, COMUNI, NIVEL1, NIVEL2, COMAFI, AFI1) VALUES " +
                $"({C}, '01', '1700', '71700000', '99999999', '99999999', '01', 120.5, 100, 20.5, 30, 30), ({C}, '01', '1701', '71700001', '71700000', '71700000', '01', 10, 10, 0, 0, 0), " +
                $"({C}, '01', '1702', '71700002', '71700000', '71700000', '05', 5, 5, 0, 0, 0), ({C}, '01', '1703', '71700003', '71700001', '71700001', '03', 0, 0, 0, 0, 0), " +
                $"({C}, '01', '1704', '71700004', '71700002', '71700002', '01', 0, 0, 0, 0, 0);" +
                $"INSERT INTO PeriodoComisionClienteHistorico (idPeriodoComision, Pais, idCliente, numeroDoc, COMUNI) VALUES (1, '02', '1700', '71700000', 7.25);" +
                $"INSERT INTO ComisionBono (idPeriodoComision, idCliente, Bono, Nivel, Porcentaje, Monto) VALUES ({C}, '1700', 'AFILIACION', 1, 10, 15), ({C}, '1700', 'LIDERAZGO', 2, 5, 7.5);" +
                $"INSERT INTO RetencionSocio (idPeriodoComision, idCliente, numeroDoc, Retencion) VALUES ({C}, '1700', '71700000', 12)");
        }

        /// <summary>
        /// Asserts 302 Found, the redirect a successful login answers with. The stored users are
        /// upper case (RED1700), so these lower-case names require the login to match regardless of
        /// case.
        /// </summary>
        private static HttpClient Socio(string usuario = "red1700", string clave = "Clave1700")
        {
            var cliente = Sitio.Cliente();
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(cliente, usuario, clave).StatusCode);
            return cliente;
        }

        /// <summary>An anonymous caller and a consultant (type 05, whom the partner pages send away).</summary>
        private static HttpClient[] Ajenos()
        {
            // Each call builds new clients, so no session carries over between tests.
            return new[] { Sitio.Cliente(), Socio("red1702", "x") };
        }

        private static string[] Documentos(JToken lista, string campo = "Documento")
        {
            // Reads one field from each row of a JSON array; a row without that field gives null
            // at its place.
            return lista.Select(f => (string)f[campo]).ToArray();
        }

        [Fact]
        public void BonificacionesListaLasComisionesDelPeriodoYElNuevoPlan()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("Bonificaciones.aspx").Result.StatusCode);
            Assert.Contains("71700001", Documentos(Sitio.Metodo(socio, "Bonificaciones.aspx/ComboSocios", new { })));
            Assert.Equal(C, (long)Sitio.Metodo(socio, "Bonificaciones.aspx/ComboPeriodoComision", new { })[0]["idPeriodoComision"]);
            var comision = Sitio.Metodo(socio, "Bonificaciones.aspx/ListaComisionesXPeriodo", new { IDP = C, Pais = "01" }).Single();
            // COMUNI 120.5 is NIVEL1 100 plus NIVEL2 20.5, as inserted.
            Assert.Equal(new[] { 120.5, 100, 20.5, 30 }, new[] { "COMUNI", "NIVEL1", "NIVEL2", "COMAFI" }.Select(k => (double)comision[k]));
            // Bolivia's period 1 is closed: read from the closed periods.
            Assert.Equal(7.25, (double)Sitio.Metodo(socio, "Bonificaciones.aspx/ListaComisionesXPeriodo", new { IDP = 1, Pais = "02" }).Single()["COMUNI"]);
            // The commission lines list holds one entry, for period C.
            Assert.Equal(C, (long)Sitio.Metodo(socio, "Bonificaciones.aspx/ListaComisionesLinea", new { }).Single()["idPeriodoComision"]);

            var plan = Sitio.Metodo(socio, "Bonificaciones.aspx/GetComisionNuevoPlan", new { IDP = C });
            // Total 22.5 is the AFILIACION 15 plus the LIDERAZGO 7.5 of ComisionBono, and the
            // leadership detail is the single level-2 row.
            Assert.Equal(new[] { 15, 7.5, 22.5 }, new[] { "BonoAfilia", "BonoLiderazgo", "Total" }.Select(k => (double)plan[k]));
            Assert.Equal(2, (int)plan["DetalleBonoLiderazgo"].Single()["Nivel"]);
            // Period C + 1 has no bonus rows, and the answer is null.
            Assert.Equal(JTokenType.Null, Sitio.Metodo(socio, "Bonificaciones.aspx/GetComisionNuevoPlan", new { IDP = C + 1 }).Type);

            var extra = Sitio.Metodo(socio, "Bonificaciones.aspx/ListaComisionesExtra", new { });
            // SubTotal 173 = COMUNI 120.5 + affiliation 30 + bonuses 22.5, and Total 161 = 173 −
            // retention 12.
            Assert.Equal(new[] { 22.5, 173, 12, 161 }, new[] { "Bonos", "SubTotal", "Retencion", "Total" }.Select(k => (double)extra[k]));
            // documentoSend gets an unrelated value, and the counts are still the signed-in
            // sponsor's.
            var directos = Sitio.Metodo(socio, "Bonificaciones.aspx/ListarCantidadDirectos", new { documentoSend = "otro" });
            var socios = directos.Single(f => (string)f["TipoCliente"] == "01");
            // For type 01, the sponsor has one direct (71700001), which is active. Across the
            // network there are two type 01 partners, 71700001 and 71700004, both active.
            Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { "Total", "Activos", "TotalRed", "ActivosRed" }.Select(k => (int)socios[k]));
            // One row per partner type present in the network, in the order 01, 03, 05.
            Assert.Equal(new[] { "01", "03", "05" }, Documentos(directos, "TipoCliente"));
            Assert.Equal(12, (double)Sitio.Metodo(socio, "Bonificaciones.aspx/ListarCantidadDirectosXPeriodo", new { IDP = C }).Single()["Retencion"]);
            Assert.Equal(12, (double)Sitio.Metodo(socio, "Bonificaciones.aspx/ListarCantidadDirectosGenerado", new { }).Single()["Retencion"]);
            // Neither of those the page sends away reads its partners or commissions.
            foreach (var ajeno in Ajenos().Append(Socio("red1799", "Clave1799")))
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "Bonificaciones.aspx/ComboSocios", new { }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "Bonificaciones.aspx/ListaComisionesXPeriodo", new { IDP = C, Pais = "01" }).Type);
            }
        }

        [Fact]
        public void ComisionesMLM2ListaLasComisionesDelPeriodo()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("ComisionesMLM2.aspx").Result.StatusCode);
            // Country 03 is passed, yet period C's 01 row, with AFI1 30, comes back.
            Assert.Equal(30, (double)Sitio.Metodo(socio, "ComisionesMLM2.aspx/ListaComisionesXPeriodo", new { IDP = C, Pais = "03" }).Single()["AFI1"]);
            Assert.Equal(161, (double)Sitio.Metodo(socio, "ComisionesMLM2.aspx/ListaComisionesExtra", new { })["Total"]);
            // Three rows, one per partner type, as in Bonificaciones.
            Assert.Equal(3, Sitio.Metodo(socio, "ComisionesMLM2.aspx/ListarCantidadDirectos", new { documentoSend = "" }).Count());
            foreach (var ajeno in Ajenos().Append(Socio("red1799", "Clave1799")))
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "ComisionesMLM2.aspx/ComboSocios", new { }).Type);
        }

        [Fact]
        public void CabinaCalificacionMuestraRangoPuntosYAvance()
        {
            string pagina = Socio().GetStringAsync("CabinaCalificacion.aspx").Result;
            // Reads a span's text by its id. A missing span gives an empty string, so the
            // assertion reports a mismatch instead of throwing.
            Func<string, string> campo = id => Regex.Match(pagina, "<span id=\"" + id + "\">([^<]*)</span>").Groups[1].Value;
            // RANGO and PUNTOS come from the sponsor's P row (BRONCE, 100 PP), VOLUMEN is its VQ
            // 375, and ACTIVOS_DIRECTOS 2 counts 71700001 and 71700002.
            Assert.Equal(new[] { "BRONCE", "PLATA", "100", "2", "2 de 0", "375", "62", "600", "90.5" },
                new[] { "RANGO", "RANGOPROXIMO", "PUNTOS", "ACTIVOS_DIRECTOS", "LINEAS_CALIFICADAS", "VOLUMEN", "VOLUMEN_P", "VOLUMEN_R", "PORCENTAJE" }.Select(campo));
            // A partner without rank and without active directs meets the zero directs EMPRENDEDOR asks for.
            pagina = Socio("red1703", "x").GetStringAsync("CabinaCalificacion.aspx").Result;
            Assert.Equal(new[] { "EMPRENDEDOR", "0", "100", "50" }, new[] { "RANGOPROXIMO", "PUNTOS_P", "ACTIVOS_DIRECTOS_P", "PORCENTAJE" }.Select(campo));
        }

        [Fact]
        public void MapaRedMuestraLaRedYGeneraElVQ()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("MapaRed.aspx").Result.StatusCode);
            // CapturarDNI answers the signed-in partner's document.
            Assert.Equal("71700000", (string)Sitio.Metodo(socio, "MapaRed.aspx/CapturarDNI", new { }));
            Assert.Equal(P, (long)Sitio.Metodo(socio, "MapaRed.aspx/ListaPeriodos", new { })[0]["idPeriodo"]);
            // Those the page sends away neither read the network nor recalculate its VQ.
            foreach (var ajeno in Ajenos())
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "MapaRed.aspx/ListarEstructura", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, "MapaRed.aspx/GenerarVQ", new { }));
            }
            // Before the sponsor's own call, 71700002 still holds the seeded 999, so the refused
            // calls changed nothing.
            Assert.Equal(999.0, Convert.ToDouble(Sitio.Sql($"SELECT VQ FROM PeriodoCliente WHERE numeroDoc = '71700002' AND idPeriodo = {P}")));
            Assert.True((bool)Sitio.Metodo(socio, "MapaRed.aspx/GenerarVQ", new { }));

            // Rows come in level order, with the sponsor at level 0.
            var red = Sitio.Metodo(socio, "MapaRed.aspx/ListarEstructura", new { });
            Assert.Equal(new[] { "71700000", "71700001", "71700002", "71700003", "71700004" }, Documentos(red));
            Assert.Equal(new[] { 0, 1, 1, 2, 2 }, red.Select(f => (int)f["Nivel"]));
            // After GenerarVQ, 71700002's VQ is 50, its PP, while the sponsor keeps 375.
            Assert.Equal(new[] { 375, 60, 50, 0, 45.0 }, red.Select(f => (double)f["VQ"]));
            Assert.Equal(new[] { 100, 60, 50, 0, 45.0 }, red.Select(f => (double)f["PP"]));
            Assert.Equal("71700002", (string)red[4]["Padre"]);
            // Period P − 1 holds only the sponsor's PLATA row.
            Assert.Equal("PLATA", (string)Sitio.Metodo(socio, "MapaRed.aspx/ListarEstructurabyPeriodo", new { IDP = P - 1 }).Single()["Rango"]);
        }

        [Fact]
        public void MapaPatrocinioMuestraLosDirectosConSusPuntos()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("MapaPatrocinio.aspx").Result.StatusCode);
            // idPeriodoS 0 reads the current period: the sponsor and its two directs, without the
            // second level.
            var propio = Sitio.Metodo(socio, "MapaPatrocinio.aspx/ListarEstructuraPropio", new { idPeriodoS = 0 });
            Assert.Equal(new[] { "71700000", "71700001", "71700002" }, Documentos(propio));
            Assert.Equal(new[] { 100, 60, 50.0 }, propio.Select(f => (double)f["PP"]));
            // Going down from 71700001 gives its single direct.
            Assert.Equal("71700003", (string)Sitio.Metodo(socio, "MapaPatrocinio.aspx/ListarEstructuraRed", new { idClienteS = "1701", idPeriodoS = P }).Single()["Documento"]);
            // A partner outside one's own network is not shown.
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Socio("red1701", "x"), "MapaPatrocinio.aspx/ListarEstructuraRed", new { idClienteS = "1702", idPeriodoS = P }).Type);
            // Up to the last closed period the tree comes from the closed periods.
            Assert.Equal(70, (double)Sitio.Metodo(socio, "MapaPatrocinio.aspx/ListarEstructuraPropio", new { idPeriodoS = P - 2 }).Single()["PP"]);
        }

        [Fact]
        public void Top10OrdenaLaRedPorVQYSoloElCentroVeLasComisiones()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("Top10.aspx").Result.StatusCode);
            var top = Sitio.Metodo(socio, "Top10.aspx/ListaTop10VQActual", new { });
            // Four rows, checked to be in descending VQ order.
            Assert.Equal(4, top.Count());
            Assert.True(top.Select(f => (double)f["VQ"]).SequenceEqual(top.Select(f => (double)f["VQ"]).OrderByDescending(v => v)));
            // P − 1 holds only the sponsor's row, and the list comes back empty.
            Assert.Empty(Sitio.Metodo(socio, "Top10.aspx/ListaTop10VQFiltro", new { IDPPuntos = P - 1 }));
            // The sponsor gets an empty commission list, while 99999999, signed in below, sees the
            // commissions.
            Assert.Empty(Sitio.Metodo(socio, "Top10.aspx/ListaTop10ComisionesActual", new { }));

            var centro = Socio("red1799", "Clave1799");
            var comisiones = Sitio.Metodo(centro, "Top10.aspx/ListaTop10ComisionesActual", new { });
            Assert.Equal(new[] { "71700000", "71700001", "71700002" }, Documentos(comisiones).Take(3));
            // 150.5 is the sponsor's COMUNI 120.5 plus its 30 of affiliation.
            Assert.Equal(150.5, (double)comisiones[0]["Comision"]);
            // The filter takes the commission period C, under the parameter name IDPPuntos, and
            // returns all five rows.
            Assert.Equal(5, Sitio.Metodo(centro, "Top10.aspx/ListaTop10ComisionesFiltro", new { IDPPuntos = C }).Count());
            foreach (var ajeno in Ajenos())
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "Top10.aspx/ListaTop10VQActual", new { }).Type);
        }

        [Fact]
        public void ResumenVentasListaLasVentasDeLaRed()
        {
            var socio = Socio();
            // 71700003, with 0 PP, is not among the sales.
            Assert.Equal(new[] { "71700001", "71700002", "71700004" }, Documentos(Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_TopVentasActual", new { }), "numeroDoc"));
            Assert.Equal(1, (int)Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_TopPatrocinioActual", new { }).Single(f => (string)f["Documento"] == "71700002")["Patrocinados"]);
            Assert.Equal(3, Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_TopEmperadorActual", new { }).Count());
            Assert.Equal("71700003", (string)Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_TopInactivosActual", new { }).Single()["Documento"]);
            // One inactivity period value, 0, which the next call passes as idp.
            Assert.Equal(0, (int)Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_Filtro_Periodos_Inactividad", new { }).Single());
            Assert.Single(Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_TopInactivos_By_Periodo", new { idp = 0 }));
            var extra = Sitio.Metodo(socio, "ResumenVentas.aspx/Lista_Datos_Extras", new { });
            // VolumenRed 155 = 60 + 50 + 0 + 45, the PP of the four partners below the sponsor.
            Assert.Equal(new[] { 4, 3, 1, 4, 155.0 }, new[] { "TotalRed", "Activos", "Inactivos", "Nuevos", "VolumenRed" }.Select(k => (double)extra[k]));
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Sitio.Cliente(), "ResumenVentas.aspx/Lista_TopVentasActual", new { }).Type);
        }

        [Fact]
        public void HistoricoDeTopYVentasPorNivelLeeElPeriodoElegido()
        {
            var socio = Socio();
            // P has three sales rows, and P − 1 has none.
            Assert.Equal(3, Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopVentasHistorico", new { idp = P }).Count());
            Assert.Empty(Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopVentasHistorico", new { idp = P - 1 }));
            Assert.Single(Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopPatrocinioHistorico", new { idp = P }));
            Assert.Equal(3, Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopEmperadorHistorico", new { idp = P }).Count());
            Assert.Single(Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopInactivosHistorico", new { idp = P }));
            // P − 1 has no network rows below the sponsor, so TotalRed is 0.
            Assert.Equal(0, (int)Sitio.Metodo(socio, "HistoricoDeTopYVentasPorNivel.aspx/Lista_Datos_ExtrasHistorico", new { idp = P - 1 })["TotalRed"]);
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Sitio.Cliente(), "HistoricoDeTopYVentasPorNivel.aspx/Lista_TopVentasHistorico", new { idp = P }).Type);
        }

        [Fact]
        public void PremioSociosListaGanadoresYSociosAComprimir()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("PremioSocios.aspx").Result.StatusCode);
            // The current period shows BRONCE and P − 1 shows PLATA, the sponsor's rank in each;
            // 71700003, with no points, is the one listed for compression.
            Assert.Equal("BRONCE", (string)Sitio.Metodo(socio, "PremioSocios.aspx/ListaGanadoresPremio", new { }).Single()["Rango"]);
            Assert.Equal("PLATA", (string)Sitio.Metodo(socio, "PremioSocios.aspx/ListaGanadoresPremioFiltro", new { IDPPuntos = P - 1 }).Single()["Rango"]);
            Assert.Equal("71700003", (string)Sitio.Metodo(socio, "PremioSocios.aspx/ListaSociosCompresion", new { }).Single()["Documento"]);
            foreach (var ajeno in Ajenos())
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "PremioSocios.aspx/ListaGanadoresPremio", new { }).Type);
        }

        [Fact]
        public void ListadoActividadMuestraLosPuntosDeCadaLinea()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("ListadoActividad.aspx").Result.StatusCode);
            var cabecera = Sitio.Metodo(socio, "ListadoActividad.aspx/getHeadersActivity", new { });
            // Seven column headers, the first being Linea.
            Assert.Equal(7, cabecera.Count());
            Assert.Equal("Linea", (string)cabecera[0]);
            var lineas = Sitio.Metodo(socio, "ListadoActividad.aspx/getDataActivityByIdSocio", new { });
            // One row per line, by full name: the sponsor's own, then each direct's.
            Assert.Equal(new[] { "ANA RED", "BETO RED", "CARLA RED" }, lineas.Select(l => (string)l[0]));
            // Columns from the sixth on hold the sponsor's PP per period: 80 in P − 1 and 100 in
            // P.
            Assert.Equal(new[] { 80, 100.0 }, lineas[0].Skip(5).Select(v => (double)v));
            // Going down from 71700002 gives its one direct.
            Assert.Equal("EVA RED", (string)Sitio.Metodo(socio, "ListadoActividad.aspx/getDataActivityByIdSocioRed", new { idClienteS = "1702" }).Single()[0]);
            // Another partner's line is shown only to partners above it.
            Assert.Equal("DANI RED", (string)Sitio.Metodo(socio, "ListadoActividad.aspx/getDataActivityByIdSocioRed", new { idClienteS = "1701" }).Single()[0]);
            // An anonymous caller and 71700001, which is a sibling of 71700002 rather than above
            // it, get null.
            foreach (var ajeno in new[] { Sitio.Cliente(), Socio("red1701", "x") })
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "ListadoActividad.aspx/getDataActivityByIdSocioRed", new { idClienteS = "1702" }).Type);
            var admin = Sitio.Administrador("admin1");
            // An administrator is redirected to InicioAdmin.aspx, and that page then opens.
            Assert.EndsWith("InicioAdmin.aspx", admin.GetAsync("ListadoActividad.aspx").Result.Headers.Location.ToString());
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("InicioAdmin.aspx").Result.StatusCode);
        }

        [Fact]
        public void LineaMultinivelControlAbonoSubePorPatrocinioYUpline()
        {
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("LineaMultinivelControlAbono.aspx").Result.StatusCode);
            // The chain goes up from 71700003 through its sponsor to the top, nearest first.
            var linea = Sitio.Metodo(admin, "LineaMultinivelControlAbono.aspx/ListaLineaMultinivelPatrocinio", new { periodoS = C, idClienteS = "1703", variableS = "patrocinio" });
            Assert.Equal(new[] { "71700001", "71700000" }, Documentos(linea));
            // The top's Comision, 150.5, is COMUNI 120.5 plus 30.
            Assert.Equal(150.5, (double)linea[1]["Comision"]);
            // Going up by upline from 71700004 gives 71700002, then the top.
            Assert.Equal(new[] { "71700002", "71700000" }, Documentos(Sitio.Metodo(admin, "LineaMultinivelControlAbono.aspx/ListaLineaMultinivelPatrocinio",
                new { periodoS = C, idClienteS = "1704", variableS = "upline" })));
            // Only the administrators the page admits see it.
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin2"), Socio() })
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "LineaMultinivelControlAbono.aspx/ListaLineaMultinivelPatrocinio", new { periodoS = C, idClienteS = "1703", variableS = "patrocinio" }).Type);
        }

        [Fact]
        public void TablaDeCalificacionYEstadisticas()
        {
            var socio = Socio();
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("TablaDeCalificacion.aspx").Result.StatusCode);
            // The sponsor's ranks by period: BRONCE in P, then PLATA in P − 1.
            Assert.Equal(new[] { "BRONCE", "PLATA" }, Documentos(Sitio.Metodo(socio, "TablaDeCalificacion.aspx/ListaCalificacion", new { }), "Rango"));
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("Estad_sticas.aspx").Result.StatusCode);
            // Network members are split by type: 01 are 71700001 and 71700004, 05 is 71700002, and
            // 03 is 71700003.
            Assert.Equal(new[] { "71700001", "71700004" }, Documentos(Sitio.Metodo(socio, "Estad_sticas.aspx/ListaEstadisticaSocio", new { })));
            Assert.Equal("71700002", (string)Sitio.Metodo(socio, "Estad_sticas.aspx/ListaEstadisticaConsultor", new { }).Single()["Documento"]);
            Assert.Equal("71700003", (string)Sitio.Metodo(socio, "Estad_sticas.aspx/ListaEstadisticaCCI", new { }).Single()["Documento"]);
            foreach (var ajeno in Ajenos())
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "Estad_sticas.aspx/ListaEstadisticaSocio", new { }).Type);
        }
    }
}
