/*
 * Exercises the partner invoicing pages over HTTP against one seeded site. A static constructor
 * finds the commission periods that began one and two months back and seeds three partners with
 * commission rows in them. Socio signs a partner in, and Facturar uploads and registers an invoice
 * file and then finds its Id_Datos. The tests cover the partner's own listing and update, the
 * administrator pages that update, seal and delete, and the list of partners still owing an
 * invoice. Every test reads the rows seeded once for the class.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests never overlap
    /// with the other "Sitio" classes that share the same site and database.
    /// </summary>
    [Collection("Sitio")]
    public class FacturacionTests
    {
        /// <summary>
        /// Page prefix with a trailing slash, so appending a method name gives the page-method
        /// path, e.g. Historial + "ListaFacturacionSocios" is
        /// "HistorialFacturas1.aspx/ListaFacturacionSocios".
        /// </summary>
        private const string Historial = "HistorialFacturas1.aspx/";
        /// <summary>
        /// Ids of the periods that began one month back (Anterior) and two months back
        /// (Antepasado); the static constructor sets them before any test of the class runs.
        /// </summary>
        private static readonly int Anterior, Antepasado;

        /// <summary>
        /// Runs once, before the first test of the class. For Anterior, partner 18003 gets two
        /// rows, country '01' with 50 and 10 and country '08' with 20 and 0, which add up to the 80
        /// that the pending-list test expects; 18002 gets a single row with zero in both columns.
        /// </summary>
        static FacturacionTests()
        {
            // The seeded commission periods of the last two months; partners 18001 (with RUC) and 18003 earned commissions in them, 18002 has no RUC.
            Func<int, object> periodo = meses =>
            {
                // Moving two hours back before taking the month means that just after midnight on
                // the first of a month the previous month still counts; the report test in
                // PedidosCDRTests applies the same shift.
                var mes = DateTime.Now.AddHours(-2).AddMonths(-meses);
                // Matches rows whose fechaInicio equals the text "1/month/year"; MIN gives one id
                // even if several periods share that start.
                return Sitio.Sql("SELECT MIN(idPeriodoComision) FROM PeriodoComision WHERE fechaInicio = '1/" + mes.Month + "/" + mes.Year + "'");
            };
            Anterior = Convert.ToInt32(periodo(1));
            Antepasado = Convert.ToInt32(periodo(2));
            // 18001 has commission in both periods (150.5 COMUNI in Anterior, 40 COMAFI in
            // Antepasado), so both periods can be listed for it.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, tipoCliente, ruc) VALUES " +
                "('18001', '71800001', 'FACT18001', 'Clave18001', 'FACTURA', 'SOCIO', '01', '10718000011'), ('18002', '71800002', 'FACT18002', 'Clave18002', 'SIN', 'RUC', '01', NULL), " +
                "('18003', '71800003', 'FACT18003', 'Clave18003', 'PENDIENTE', 'SOCIO', '03', '10718000031');" +
                "INSERT INTO PeriodoComisionCliente (idPeriodoComision, Pais, idCliente, numeroDoc, COMUNI, COMAFI) VALUES " +
                "(" + Anterior + ", '01', '18001', '71800001', 150.5, 0), (" + Antepasado + ", '01', '18001', '71800001', 0, 40), (" + Anterior + ", '01', '18003', '71800003', 50, 10), " +
                "(" + Anterior + ", '08', '18003', '71800003', 20, 0), (" + Anterior + ", '01', '18002', '71800002', 0, 0)");
        }

        /// <summary>
        /// Signs in with the seeded credentials, e.g. Socio("18002") uses FACT18002 and Clave18002;
        /// the sign-in answer is not checked, so a failed login only shows up in later calls.
        /// </summary>
        private static HttpClient Socio(string id)
        {
            var cliente = Sitio.Cliente();
            Sitio.IniciarSesion(cliente, "FACT" + id, "Clave" + id);
            return cliente;
        }

        /// <summary>The partner 18001 uploads an invoice file through FileUpload1.ashx and registers it for the period; answers its Id_Datos.</summary>
        private static int Facturar(HttpClient socio, int periodo, string archivo)
        {
            // A multipart form with a text field "archivo" and a file part "file" that carries
            // four fixed bytes under the given file name.
            var formulario = new MultipartFormDataContent { { new StringContent("factura"), "archivo" }, { new ByteArrayContent(new byte[] { 37, 80, 68, 70 }), "file", archivo } };
            Assert.True(socio.PostAsync("FileUpload1.ashx", formulario).Result.IsSuccessStatusCode);
            // The upload handler must keep the sent name, because the file is looked for under
            // site/facturacion with that same name.
            Assert.True(File.Exists(Path.Combine(Sitio.raiz, "site", "facturacion", archivo)));
            // RucS is empty, so the RUC comes from the signed-in partner; for 18001 that is
            // 10718000011, as the first test checks.
            Assert.True((bool)Sitio.Metodo(socio, Historial + "RegistrarFacturacionSocios", new { idPeriodoS = periodo, tipoClienteS = "01", RucS = "", archivoS = archivo }));
            // Single throws if the name was registered twice, which is why each test passes its
            // own file name.
            return (int)Sitio.Metodo(socio, Historial + "ListaFacturacionSocios", new { }).Single(f => (string)f["Archivo"] == archivo)["Id_Datos"];
        }

        [Fact]
        public void SocioFacturaUnPeriodoConComisionYLaActualizaSinRucNoGuarda()
        {
            var socio = Socio("18001");
            // Reads the Location header of the page's own answer, so the client has to stop at
            // redirects; the last path segment must be EditarPerfil.aspx.
            Assert.Equal("EditarPerfil.aspx", socio.GetAsync("HistorialFacturas1.aspx").Result.Headers.Location.OriginalString.Split('/').Last());
            // Calls a page method and keeps only the idPeriodoComision of each row, in the order
            // the server lists them.
            Func<string, object, int[]> periodos = (metodo, p) => Sitio.Metodo(socio, Historial + metodo, p).Select(x => (int)x["idPeriodoComision"]).ToArray();
            // Both seeded periods come first, newest first.
            Assert.Equal(new[] { Anterior, Antepasado }, periodos("ListaPeriodoComisionFacturacion", new { }).Take(2));

            int id = Facturar(socio, Antepasado, "factura-socio.pdf");
            var factura = Sitio.Metodo(socio, Historial + "ListaFacturacionSocios", new { }).Single(f => (int)f["Id_Datos"] == id);
            Assert.Equal("10718000011", (string)factura["RUC"]);
            Assert.Equal("71800001", (string)factura["DniCliente"]);
            Assert.Equal("FACTURA SOCIO", (string)factura["Nombres"]);
            // Once invoiced, the period drops out of the list of periods still open for invoicing,
            // but the modal list given that period still offers it so the record can be edited.
            Assert.DoesNotContain(Antepasado, periodos("ListaPeriodoComisionFacturacion", new { }));
            Assert.Contains(Antepasado, periodos("ListaPeriodoComisionFacturacionModal", new { idPeriodoS = Antepasado }));

            // Changes only the record: the new RUC and a file name that was never uploaded.
            Assert.True((bool)Sitio.Metodo(socio, Historial + "ActualizarFacturacionSocios", new { idDatos = id, idPeriodoS = Antepasado, tipoClienteS = "01", RucS = "20718000019", archivoS = "factura-socio-2.pdf" }));
            factura = Sitio.Metodo(socio, Historial + "ListaFacturacionSocios", new { }).Single(f => (int)f["Id_Datos"] == id);
            Assert.Equal("20718000019", (string)factura["RUC"]);
            Assert.Equal("factura-socio-2.pdf", (string)factura["Archivo"]);

            // without a session nothing is saved
            Assert.False((bool)Sitio.Metodo(Sitio.Cliente(), Historial + "RegistrarFacturacionSocios", new { idPeriodoS = Anterior, tipoClienteS = "01", RucS = "20718000019", archivoS = "anonimo.pdf" }));
            // The literal is a long because COUNT(*) comes back as a 64-bit integer, and a boxed
            // int would not equal it.
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM ControlCanjes WHERE Archivo = 'anonimo.pdf'"));

            // without a RUC, given or in the session, nothing is saved
            var sinRuc = Socio("18002");
            // 18002 has no RUC and sends none, so neither the register nor the update of 18001's
            // record saves anything.
            Assert.False((bool)Sitio.Metodo(sinRuc, Historial + "RegistrarFacturacionSocios", new { idPeriodoS = Anterior, tipoClienteS = "01", RucS = "", archivoS = "x.pdf" }));
            Assert.False((bool)Sitio.Metodo(sinRuc, Historial + "ActualizarFacturacionSocios", new { idDatos = id, idPeriodoS = Anterior, tipoClienteS = "01", RucS = "", archivoS = "x.pdf" }));
            // The listing only holds the signed-in partner's records, and 18002 has none.
            Assert.Empty(Sitio.Metodo(sinRuc, Historial + "ListaFacturacionSocios", new { }));
            // 18001's record still holds the RUC set by its own update, so the refused update by
            // 18002 changed nothing.
            Assert.Equal("20718000019", (string)Sitio.Metodo(socio, Historial + "ListaFacturacionSocios", new { }).Single(f => (int)f["Id_Datos"] == id)["RUC"]);
        }

        /// <summary>
        /// Both administrator pages expose the same method names, so one body checks each.
        /// </summary>
        [Theory]
        [InlineData("FacturacionComisiones.aspx/")]
        [InlineData("GestionarCanjesComisiones.aspx/")]
        public void AdministradorVeActualizaSellaYBorraLaFacturaDelPeriodoAnterior(string pagina)
        {
            // E.g. "FacturacionComisiones.aspx/" gives "factura-FacturacionComisiones.pdf", one
            // file per page, so the two runs do not clash.
            string archivo = "factura-" + pagina.Replace(".aspx/", ".pdf");
            int id = Facturar(Socio("18001"), Anterior, archivo);
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync(pagina.TrimEnd('/')).Result.StatusCode);
            Assert.Contains(Sitio.Metodo(admin, pagina + "ListaCanjesAbono", new { periodoS = 0 }), f => (int)f["Id_Datos"] == id);
            // With periodoS 0 the first period offered in the modal list is Anterior.
            Assert.Equal(Anterior, (int)Sitio.Metodo(admin, pagina + "ListaPeriodoModalCanjesAbono", new { periodoS = 0 }).First()["idPeriodoComision"]);

            // Sends every detail field at once; the amount, request flag and tickets are read back
            // after the administrator's update.
            Func<HttpClient, bool> actualizar = cliente => (bool)Sitio.Metodo(cliente, pagina + "ActualizarDetalleCanjesAbono", new { idDatoS = id, idPeriodoS = Anterior, estadoSaldoDiS = "DISPONIBLE",
                solicitudCanjeS = "SI", montoS = 120.5m, estadoCanjeS = "CANJEADO", ticketS = "T-1, T-2", observacionS = "ok", correcionS = "NO", idClienteS = "18001" });
            // SingleOrDefault gives null once the record is deleted, which the last step checks.
            Func<JToken> detalle = () => Sitio.Metodo(admin, pagina + "ListaDatalleCanjesAbono", new { idDatos = id }).SingleOrDefault();

            // Neither an anonymous caller nor a partner lists, updates, seals or deletes anything.
            foreach (var ajeno in new[] { Sitio.Cliente(), Socio("18001") })
            {
                // For these callers the listing answers JSON null, not an empty array.
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, pagina + "ListaCanjesAbono", new { periodoS = 0 }).Type);
                Assert.False(actualizar(ajeno));
                Assert.False((bool)Sitio.Metodo(ajeno, pagina + "SellarRegistro_ControlCanjes", new { idDatoS = id }));
                Assert.False((bool)Sitio.Metodo(ajeno, pagina + "EliminarArchivo", new { archivo, idDatoS = id }));
            }
            Assert.True(File.Exists(Path.Combine(Sitio.raiz, "site", "facturacion", archivo)));
            Assert.Equal(archivo, (string)detalle()["Archivo"]);
            // NotEqual(true, …) passes for both false and null, so a seal flag that was never set
            // also counts as unsealed.
            Assert.NotEqual(true, (bool?)detalle()["Sellado"]);
            Assert.NotEqual("T-1, T-2", (string)detalle()["Tickets"]);

            Assert.True(actualizar(admin));
            Assert.Equal(120.5m, (decimal)detalle()["MontoCanje"]);
            // The "SI" sent as solicitudCanjeS reads back as true.
            Assert.True((bool)detalle()["SolicitudCanje"]);
            Assert.Equal("T-1, T-2", (string)detalle()["Tickets"]);

            Assert.True((bool)Sitio.Metodo(admin, pagina + "SellarRegistro_ControlCanjes", new { idDatoS = id }));
            Assert.True((bool)detalle()["Sellado"]);

            // only a file inside ~/facturacion/ is deleted
            Assert.False((bool)Sitio.Metodo(admin, pagina + "EliminarArchivo", new { archivo = "../Web.config", idDatoS = id }));
            Assert.True(File.Exists(Path.Combine(Sitio.raiz, "site", "Web.config")));
            Assert.True((bool)Sitio.Metodo(admin, pagina + "EliminarArchivo", new { archivo, idDatoS = id }));
            Assert.False(File.Exists(Path.Combine(Sitio.raiz, "site", "facturacion", archivo)));
            // Deleting the file clears the record's Archivo to an empty string but keeps the
            // record.
            Assert.Equal("", (string)detalle()["Archivo"]);

            // A second administrator account is refused, and the record is still there.
            Assert.False((bool)Sitio.Metodo(Sitio.Administrador("admin2"), pagina + "EliminarRegistro_ControlCanjes", new { archivoS = "", idDatoS = id }));
            Assert.NotNull(detalle());
            Assert.True((bool)Sitio.Metodo(admin, pagina + "EliminarRegistro_ControlCanjes", new { archivoS = "", idDatoS = id }));
            Assert.Null(detalle());
        }

        [Fact]
        public void ListaSociosPendientesDelPeriodoAnteriorConComisionYSinFactura()
        {
            var admin = Sitio.Administrador("admin1");
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync("ListaSociosFacturacionPendiente.aspx").Result.StatusCode);
            // periodoS 0 lists the pending partners for the period the seeded Anterior rows belong
            // to.
            var pendientes = Sitio.Metodo(admin, "ListaSociosFacturacionPendiente.aspx/ListaSociosPendientes", new { periodoS = 0 });
            var socio = pendientes.Single(p => (string)p["DniCliente"] == "71800003");
            // 80 is 50 + 10 + 20 + 0, the sum over 18003's two Anterior rows in both countries.
            Assert.Equal(80d, (double)socio["Comision"]);
            Assert.Equal("PENDIENTE SOCIO", (string)socio["Nombres"]);
            // 18002's only row has zero in both columns, so it is not listed.
            Assert.DoesNotContain(pendientes, p => (string)p["DniCliente"] == "71800002");
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Sitio.Cliente(), "ListaSociosFacturacionPendiente.aspx/ListaSociosPendientes", new { periodoS = 0 }).Type);
        }
    }
}
