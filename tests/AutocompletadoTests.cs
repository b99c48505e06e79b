/*
 * Calls each web-service method by posting JSON through one shared client, then checks the reply
 * or what the call leaves behind: database rows, spreadsheets, CSV, PDF and saved SMS files under
 * the site root. A static constructor seeds three customers once, and several tests look them up
 * by id, user or document. Helpers build paths under the site folder and read a workbook's first
 * sheet as rows of strings. Tests that rely on outside services first post their data to the URLs
 * in Sitio.UrlServicios, then call the method that reads it back.
 */
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>The Autocompletado web service's registration, look-ups, reports, tasks and SMS, posted as JSON as a caller would.</summary>
    [Collection("Sitio")]
    public class AutocompletadoTests
    {
        /// <summary>
        /// Prefixed to the method name in Llamar, so "ValidarDatos" becomes the relative URL
        /// "Autocompletado.asmx/ValidarDatos".
        /// </summary>
        private const string Servicio = "Autocompletado.asmx/";
        /// <summary>
        /// Static, so every test in the class shares one client.
        /// </summary>
        private static readonly HttpClient cliente = Sitio.Cliente();

        /// <summary>
        /// Runs once before the first test of the class. It inserts customers 1400–1402 with
        /// documents 71400000–71400002. The sponsor links between them exist only in PeriodoCliente
        /// rows that the period report test adds.
        /// </summary>
        static AutocompletadoTests()
        {
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, apellidoMat, tipoCliente, paisTienda, celular, pais) VALUES " +
                "('1400', '71400000', 'PATRO1400', 'x', 'ANA', 'PATRON', 'RED', '01', '01', '911400000', '01')," +
                "('1401', '71400001', 'HIJO1401', 'x', 'BETO', 'HIJO', 'RED', '01', '01', '911400001', '01')," +
                "('1402', '71400002', 'NIETO1402', 'x', 'CARLA', 'NIETA', 'RED', '01', '01', '911400002', '01')");
        }

        /// <summary>
        /// Returns whatever JToken Sitio.Metodo gives for the call; tests cast it to a string,
        /// index it or enumerate it.
        /// </summary>
        private static JToken Llamar(string metodo, object parametros)
        {
            return Sitio.Metodo(cliente, Servicio + metodo, parametros);
        }

        /// <summary>
        /// For example, Archivo("recaudo", "Descarga", "a.xlsx") gives
        /// raiz/site/recaudo/Descarga/a.xlsx.
        /// </summary>
        private static string Archivo(params string[] partes)
        {
            return Path.Combine(new[] { Sitio.raiz, "site" }.Concat(partes).ToArray());
        }

        private static List<string[]> Filas(string ruta)
        {
            using (var archivo = File.OpenRead(ruta))
            {
                var hoja = new XSSFWorkbook(archivo).GetSheetAt(0);
                // Walks rows 0 through LastRowNum inclusive, so the header row is element 0. Each
                // cell is turned into text, so a number such as 40 is compared as "40".
                return Enumerable.Range(0, hoja.LastRowNum + 1).Select(i => hoja.GetRow(i).Cells.Select(c => c.ToString()).ToArray()).ToList();
            }
        }

        [Fact]
        public void ValidarDatosRevisaCorreoUsuarioYDocumento()
        {
            // "0" is the reply when all three values pass.
            Assert.Equal("0", (string)Llamar("ValidarDatos", new { correoS = "nuevo.socio@gmail.com", documento = "71409999", usuario = "NUEVO1499" }));
            // A well-formed address on a non-gmail domain is still reported as a format error.
            Assert.Equal("Formato de correo incorrecto", (string)Llamar("ValidarDatos", new { correoS = "nuevo@empresa.pe", documento = "71409999", usuario = "NUEVO1499" }));
            // Lower-case "patro1400" is matched against the seeded PATRO1400, so the user check
            // does not depend on case.
            Assert.StartsWith("El Usuario ingresado ya existe", (string)Llamar("ValidarDatos", new { correoS = "a@gmail.com", documento = "71409999", usuario = "patro1400" }));
            Assert.StartsWith("El Documento ingresado ya existe", (string)Llamar("ValidarDatos", new { correoS = "a@gmail.com", documento = "71400001", usuario = "NUEVO1499" }));
        }

        [Fact]
        public void PreRegistroGuardaAlNuevoBajoSuPatrocinadorYRechazaSinPatrocinador()
        {
            var datos = new Dictionary<string, string>();
            // Every parameter starts as an empty string so the posted object always carries the
            // full set; only the fields below get real values.
            foreach (string campo in ("numeroDocUd usuarioUd claveUd paisTienda nombresUd apellidoPatUd apellidoMatUd fechaNacUd sexoUd tipoDocUd correoUd telefonoUd celularUd " +
                "paisUd departamentoUd provinciaUd distritoUd direccionUd referenciaUd detraccionUd rucUd bancoUd depositoUd interbancariaUd patrocinadorUd uplineUd " +
                "paqueteUd cdrPremioUd establecimientoUd imagenUd fecharegistro CodigoPostalUd").Split(' '))
                datos[campo] = "";
            datos["numeroDocUd"] = "71400010"; datos["usuarioUd"] = "pre1410"; datos["claveUd"] = "Clave1410"; datos["nombresUd"] = "dora";
            datos["apellidoPatUd"] = "nueva"; datos["fechaNacUd"] = "03/15/1990"; datos["paisUd"] = "01"; datos["patrocinadorUd"] = "71400000";
            datos["uplineUd"] = "0"; datos["paqueteUd"] = "06"; datos["cdrPremioUd"] = "0"; datos["establecimientoUd"] = "0"; datos["fecharegistro"] = "01/02/2027";

            // A sponsor of "0" must be rejected, and the count below confirms no customer row was
            // written.
            datos["patrocinadorUd"] = "0";
            Assert.StartsWith("El registro ha sido incorrecto", (string)Llamar("PreRegistro", datos));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM Cliente WHERE numeroDoc = '71400010'"));

            datos["patrocinadorUd"] = "71400000";
            Assert.Equal("", (string)Llamar("PreRegistro", datos));
            // Expected row: tipoCliente "03", factorComision holding the sponsor's document, the
            // name "dora" stored upper-cased, and the PreRegistro flag 1. The query uses ||
            // concatenation.
            Assert.Equal("03|71400000|DORA|1", Sitio.Sql("SELECT tipoCliente || '|' || factorComision || '|' || nombre || '|' || PreRegistro FROM Cliente WHERE numeroDoc = '71400010'"));
            Assert.True((long)Sitio.Sql("SELECT COUNT(*) FROM PeriodoCliente WHERE numeroDoc = '71400010'") > 0);
        }

        [Fact]
        public void UbicacionesSeFiltranPorSuPadre()
        {
            // Only the children of country "02" come back; sorting makes the comparison
            // independent of reply order.
            Assert.Equal(new[] { "0202", "0207" }, Llamar("GetDepartamentosByPais", new { pais = "02" }).Select(d => (string)d["Codigo"]).OrderBy(c => c));
            Assert.Equal("011501", (string)Llamar("GetProvinciaByDepartamento", new { departamento = "0115" }).Single()["Codigo"]);
            Assert.Equal(new[] { "01150101", "01150122" }, Llamar("GetDistritoByProvincia", new { provincia = "011501" }).Select(d => (string)d["Codigo"]).OrderBy(c => c));
        }

        [Fact]
        public void LocalizadorDeCdrListaSoloLugaresConCdr()
        {
            // The column name ditrito is used as the table spells it. Type '07' plus a full
            // location is what makes the department, district and id look-ups below find this row.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, apodo, tipoCliente, pais, departamento, provincia, ditrito) VALUES " +
                "('1420', '71400020', 'YW1420', 'x', 'YW AREQUIPA', '07', '01', '0104', '010401', '01040101')");
            Assert.Contains(Llamar("ListaDepartamento_YW", new { pais = "01" }), d => (string)d["Codigo"] == "0104");
            // The same department must not appear under another country.
            Assert.DoesNotContain(Llamar("ListaDepartamento_YW", new { pais = "02" }), d => (string)d["Codigo"] == "0104");
            Assert.Equal("01040101", (string)Llamar("ListarDistrito_by_Departamento_YW", new { departamento = "0104" }).Single()["Codigo"]);
            Assert.Equal("1420", (string)Llamar("ListaYW_by_Distrito", new { distrito = "01040101" }).Single()["idCliente"]);
            Assert.Equal("YW AREQUIPA", (string)Llamar("Lista_Datos_YW_by_id", new { id = "1420" }).Single()["apodo"]);
            // Relies on an establishment PS01 already present in the database.
            Assert.Contains(Llamar("LlenarEstablecimiento", new { }), e => (string)e["IdPeruShop"] == "PS01");
        }

        [Fact]
        public void FiltrarNombreProductosYListaProductos()
        {
            // Sitio.CDR receives the document that the stock rows below use as DNICDR.
            Sitio.CDR("71400030");
            Sitio.Sql("UPDATE Cliente SET apodo = 'TIENDA 1430' WHERE numeroDoc = '71400030';" +
                "INSERT INTO Producto (IdProducto, Descripcion, UnidadPresentacion) VALUES ('P1430', 'Cafe verde', 1);" +
                "INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, Pais) VALUES ('PP1430', 'P1430', 'Cafe Verde Organico', '01');" +
                "INSERT INTO StockCDR (DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES ('71400030', 'P1430', '1430', 5, 'PP1430')");
            // "verde org" matches "Cafe Verde Organico" across case and words, and the store is
            // picked by the apodo set above. The next call with another store name returns
            // nothing.
            Assert.Equal("Cafe Verde Organico", (string)Llamar("FiltrarNombreProductos", new { palabra = "verde org", tipoCliente = "01", tipoCompra = "01", tienda = "TIENDA 1430", idCliente = "1400" }).Single());
            Assert.Empty(Llamar("FiltrarNombreProductos", new { palabra = "verde", tipoCliente = "01", tipoCompra = "01", tienda = "TIENDA LIMA", idCliente = "1400" }));
            Assert.Contains(Llamar("ListaProductos", new { }), p => (string)p["IdProducto"] == "P1430");
        }

        [Fact]
        public void AutcompletePatroBuscaPorNombreODocumento()
        {
            // Replies are "document - name surname surname". This call matches by name, and the
            // next one by a document prefix.
            Assert.Contains("71400001 - BETO HIJO RED", Llamar("AutcompletePatro", new { palabra = "beto hijo" }).Select(s => (string)s));
            Assert.Contains("71400002 - CARLA NIETA RED", Llamar("AutcompletePatro", new { palabra = "7140000" }).Select(s => (string)s));
        }

        [Fact]
        public void ValidarRucConsultaLaEmpresaQueTieneElServicio()
        {
            // Registers the company with the RUC service first so ValidarRUC can find it. An
            // unknown RUC comes back with data set to JSON null.
            string ruc = Sitio.UrlServicios["ruc"] + "v1/ruc/empresas";
            using (var http = new HttpClient())
                Assert.True(http.PostAsync(ruc, new StringContent("{\"ruc\":\"20601430001\",\"name\":\"EMPRESA PRUEBA SAC\",\"address\":\"AV. SOL 1\"}", Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
            Assert.Equal("EMPRESA PRUEBA SAC", (string)Llamar("ValidarRUC", new { ruc = "20601430001" })["data"]["name"]);
            Assert.Equal(JTokenType.Null, Llamar("ValidarRUC", new { ruc = "20609999999" })["data"].Type);
        }

        [Fact]
        public void TareasRegistranSuEjecucion()
        {
            // Tarea1 through Tarea7 must each leave at least one EjecucionTarea row named after
            // itself.
            for (int i = 1; i <= 7; i++)
            {
                Llamar("Tarea" + i, new { });
                Assert.True((long)Sitio.Sql("SELECT COUNT(*) FROM EjecucionTarea WHERE Tarea = 'Tarea" + i + "'") > 0);
            }
            Assert.Equal(JTokenType.Null, Llamar("RespuestaMensaje", new { }).Type);
        }

        [Fact]
        public void MasivoEntregaCadaMensajeAlServicioDeSms()
        {
            // The third message embeds double quotes, a backslash and, through SQL char(10), a
            // newline.
            Sitio.Sql("INSERT INTO MensajeMasivo (Numero, Mensaje) VALUES ('51911401440', 'Hola Ana 1440'), ('51911401441', 'Hola Beto 1441'), " +
                "('51911401442', 'Dice \"pasa\" C:\\1442' || char(10) || 'hasta luego')");
            Llamar("Masivo", new { });
            // Each file in raiz/sms holds one request body, parsed as JSON below.
            string[] guardados = Directory.GetFiles(Path.Combine(Sitio.raiz, "sms")).Select(File.ReadAllText).ToArray();
            Assert.Contains(guardados, s => s.Contains("51911401440") && s.Contains("Hola Ana 1440"));
            Assert.Contains(guardados, s => s.Contains("51911401441") && s.Contains("Hola Beto 1441"));
            // A message with quotes, a backslash and a line break reaches the service as it was written, from the account of the settings.
            var sms = guardados.Select(JObject.Parse).Single(s => (string)s["destination"][0] == "51911401442");
            Assert.Equal("Dice \"pasa\" C:\\1442\nhasta luego", (string)sms["msg"]);
            Assert.Equal("sms.usuario@empresa.example", (string)sms["login"]);
        }

        [Fact]
        public void CrearArchivoNPOIEInteropEscribenLasCobranzasPendientes()
        {
            // Only T1450 has both Estado 1 and TipoPago '01'. T1451 differs in state and T1452 in
            // payment type, so both must be left out.
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente, TipoPago, Estado) VALUES ('T1450', '1401', '01', 1), ('T1451', '1402', '01', 2), ('T1452', '1402', '04', 1)");
            // The first element of the reply is the file name inside recaudo/Descarga.
            var npoi = Llamar("CrearArchivoNPOI", new { pais = "01" });
            var filas = Filas(Archivo("recaudo", "Descarga", (string)npoi[0]));
            Assert.Equal(new[] { "Codigo", "Nombre", "Informacion" }, filas[0]);
            Assert.Contains(filas, f => f.SequenceEqual(new[] { "T1450", "BETO HIJO RED", "T1450" }));
            Assert.DoesNotContain(filas, f => f[0] == "T1451" || f[0] == "T1452");

            Assert.Equal("ok", (string)Llamar("CrearArchivoInterop", new { prueba = "" }));
            // Both name the file by the second they run in, so the interop one may take the NPOI one's place.
            string interop = Directory.GetFiles(Archivo("recaudo", "Descarga")).OrderBy(File.GetLastWriteTime).Last();
            // The interop workbook must hold exactly the same rows as the NPOI one, compared row
            // by row as pipe-joined text.
            Assert.Equal(filas.Select(f => string.Join("|", f)), Filas(interop).Select(f => string.Join("|", f)));
        }

        [Fact]
        public void ReporteRedMultinivelYTopVentasLeenLaRedDelPeriodo()
        {
            // Month and year are taken from two hours before now. The period is matched on a
            // fechaInicio string built as "1/" + month + "/" + year, with no zero padding.
            var hoy = DateTime.Now.AddHours(-2);
            long periodo = (long)Sitio.Sql("SELECT idPeriodo FROM Periodo WHERE fechaInicio = '1/" + hoy.Month + "/" + hoy.Year + "' ORDER BY idPeriodo LIMIT 1");
            // factorComision holds the sponsor's document, which places 1401 under 1400 and 1402
            // under 1401. PP and VP differ so the report columns and the ranking can be checked.
            Sitio.Sql("INSERT INTO PeriodoCliente (idPeriodo, idCliente, numeroDoc, factorComision, PP, VP) VALUES " +
                "(" + periodo + ", '1400', '71400000', '', 50, 50), (" + periodo + ", '1401', '71400001', '71400000', 40, 120), (" + periodo + ", '1402', '71400002', '71400001', 10, 80)");
            var reporte = Llamar("Reporte_Red_Multinivel", new { documento = "71400001", IDP = periodo });
            var filas = Filas(Archivo("redMultinivel", (string)reporte[0]));
            Assert.Equal("Nombres", filas[0][1]);
            // The report for 71400001 lists that customer and the one below, not the sponsor
            // above. Row 1, column 2 is 1401's PP of 40.
            Assert.Equal(new[] { "BETO HIJO RED", "CARLA NIETA RED" }, filas.Skip(1).Select(f => f[1]));
            Assert.Equal("40", filas[1][2]);

            // The order is checked, and it matches VP descending: 120 for 71400001, then 80 for
            // 71400002.
            Assert.Equal(new[] { "71400001", "71400002" }, Llamar("Lista_TopVentasActual", new { idCliente = "1400" }).Select(t => (string)t["numeroDoc"]));
        }

        [Fact]
        public void ReportesLogisticosEscribenLoQueDaElServicio()
        {
            // Posts one dispatch record and one reception record to the logistics service; the two
            // reports read them back.
            using (var http = new HttpClient())
                foreach (string linea in new[] { "{\"idop\":\"OP1460\",\"local\":\"RedCovina\",\"idcliente\":\"71400001\",\"hora\":\"10:00\",\"tipodoc\":\"B001\",\"idprod\":\"7001\",\"nombre\":\"Cafe 1460\",\"cantidad\":\"3\"}",
                    "{\"idop\":\"OP1461\",\"localorg\":\"RedCovina\",\"localdst\":\"PS01\",\"hora\":\"11:00\",\"idprod\":\"7002\",\"nombre\":\"Te 1461\",\"cantidad\":\"5\"}" })
                    Assert.True(http.PostAsync(Sitio.UrlServicios["logistica"] + "api2/wsb/Despacho", new StringContent(linea, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
            var despacho = Filas(Archivo("excel logistico", "despacho", (string)Llamar("Reporte_Despacho", new { })[0]));
            Assert.Contains(despacho, f => f[0] == "OP1460" && f[6] == "Cafe 1460" && f[7] == "3");
            var recepcion = Filas(Archivo("excel logistico", "recepcion", (string)Llamar("Reporte_Recepcion", new { idop = "OP1461" })[0]));
            // The header is skipped by its first cell "IDOP". The empty fifth cell is kept in the
            // row.
            Assert.Equal(new[] { "OP1461", "RedCovina", "PS01", "11:00", "", "7002", "Te 1461", "5" }, recepcion.Single(f => f[0] != "IDOP"));
        }

        [Fact]
        public void GenerarPDFEscribeElPedidoConSusProductos()
        {
            // The file name follows from idPedido and is read below as pdf/YW-1470.pdf.
            Llamar("GenerarPDF", new { listaPR = new[] { new { codigo = "P1470", PS = "1470", nombre = "Maca 1470", cantidad = "4", subTotal = "80" } },
                yachai = "YW 1470", monto = "80.00", tipoPedido = "REPOSICION", idPedido = "1470" });
            var lector = new iTextSharp.text.pdf.PdfReader(Archivo("pdf", "YW-1470.pdf"));
            // Decodes each page's raw content stream as Windows-1252. Text shows up there as
            // parenthesised string operands, hence the parentheses in the checks.
            string contenido = string.Concat(Enumerable.Range(1, lector.NumberOfPages).Select(i => Encoding.GetEncoding(1252).GetString(lector.GetPageContent(i))));
            Assert.Contains("(Maca 1470)", contenido);
            Assert.Contains("(Yachai Wasi: YW 1470)", contenido);
        }

        [Fact]
        public void PruebaCSVEscribeLosProductosDeLaSolicitudEnPresentaciones()
        {
            // Twelve units with a presentation size of 6 should be written as 2 presentations.
            // Solicitud 27 is the one the CSV assertion relies on.
            Sitio.Sql("INSERT INTO Producto (IdProducto, UnidadPresentacion) VALUES ('P1480', 6);" +
                "INSERT INTO SolicitudProductoCDR (IdSolicitud, DNICDR, IDProducto, IDPS, Cantidad, IDProductoXPais) VALUES (27, '71400030', 'P1480', '1480', 12, 'PP1480')");
            Assert.Equal("2xx", (string)Llamar("PruebaCSV", new { prueba = "" }));
            // The expected line is IDPS 1480, then 12 / 6 = 2.
            Assert.Equal("1480,2", File.ReadAllText(Archivo("recaudo", "123456.csv")).Trim());
        }

        [Fact]
        public void GetPopupActivoDaLaImagenDelPopupActivo()
        {
            // Only the row with Estado 1 should be returned, not the inactive one.
            Sitio.Sql("INSERT INTO Popup (Nombre, Imagen, Estado) VALUES ('viejo', 'viejo1490.png', 0), ('actual', 'actual1490.png', 1)");
            Assert.Equal("actual1490.png", (string)Llamar("GetPopupActivo", new { }));
        }
    }
}
