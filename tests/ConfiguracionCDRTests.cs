/*
 * Tests the administrator pages that configure CDRs: series, evaluation date ranges, initial
 * investments, investment subtractions, line percentages, YW hour limits and validation amounts.
 * Each test opens its page with Pagina and then calls the page methods with that same signed-in
 * client. It reads the database through Sitio.Sql to confirm what changed. Ajeno repeats calls as
 * an anonymous client or as the other administrator, and those calls must return false, an empty
 * string or null and write nothing. Auditoria then checks that each accepted change left exactly
 * the expected record in Modificaciones.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "Sitio" collection makes xUnit run these tests one after another with every other class
    /// in that collection, so their rows in the shared database do not interleave.
    /// </summary>
    [Collection("Sitio")]
    public class ConfiguracionCDRTests
    {
        /// <summary>
        /// Signs in as the named administrator and requires the page itself to load with 200, so
        /// each test first shows that this administrator is let onto the page before it calls the
        /// page's methods with the same client.
        /// </summary>
        private static HttpClient Pagina(string usuario, string pagina)
        {
            var admin = Sitio.Administrador(usuario);
            Assert.Equal(HttpStatusCode.OK, admin.GetAsync(pagina).Result.StatusCode);
            return admin;
        }

        // A page method called by someone that the page's Page_Load sends away (anonymous when no user is named).
        private static JToken Ajeno(string ruta, object parametros, string usuario = null)
        {
            return Sitio.Metodo(usuario == null ? Sitio.Cliente() : Sitio.Administrador(usuario), ruta, parametros);
        }

        /// <summary>
        /// Counts audit rows for Usuario '10000001' whose Accion and Detalle match exactly, and
        /// every test here that calls it acts as admin1. Detalle is compared character for
        /// character, so the decimal comma (1500,5) and the trimmed text in the expected strings
        /// are part of what is checked.
        /// </summary>
        private static long Auditoria(string accion, string detalle)
        {
            return (long)Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Usuario = '10000001' AND Accion = '" + accion + "' AND Detalle = '" + detalle + "'");
        }

        [Fact]
        public void GestionSerieCDR_IniciaUnaSeriePorCDRRegistraYActualiza()
        {
            // Both new CDRs share the prefix 7000500, so the LIKE and StartsWith filters below
            // keep only this test's rows out of whatever other CDRs exist.
            Sitio.CDR("70005001"); Sitio.CDR("70005002");
            var admin = Pagina("admin1", "GestionSerieCDR.aspx");
            // An anonymous call to the initializer must fail and create no SerieCDR row for these
            // CDRs.
            Assert.False((bool)Ajeno("GestionSerieCDR.aspx/InicioSerieCDR", new { }));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM SerieCDR WHERE DNICDR LIKE '7000500%'"));
            Assert.True((bool)Sitio.Metodo(admin, "GestionSerieCDR.aspx/InicioSerieCDR", new { }));
            // After an administrator runs the initializer, the list must hold one row per new CDR,
            // each with an empty Serie.
            var series = Sitio.Metodo(admin, "GestionSerieCDR.aspx/ListaSerieCDR", new { }).Where(s => ((string)s["DNICDR"]).StartsWith("7000500")).ToList();
            Assert.Equal(new[] { "70005001", "70005002" }, series.Select(s => (string)s["DNICDR"]).OrderBy(d => d));
            Assert.All(series, s => Assert.Equal("", (string)s["Serie"]));

            // The series is sent as " B001 " and read back as "B001", so registration trims the
            // padding.
            Assert.True((bool)Sitio.Metodo(admin, "GestionSerieCDR.aspx/RegistrarSerieDR", new { dniCDRSend = "70005001", serieSend = " B001 " }));
            // series[1] is whichever row the list returned second, so that row is found again
            // below by its IdSerie rather than by DNI.
            Assert.True((bool)Sitio.Metodo(admin, "GestionSerieCDR.aspx/ActualizarSerieCDR", new { idSerieSend = (int)series[1]["IdSerie"], serieSend = " B002 " }));
            // Running the initializer a second time must neither add rows nor clear the series
            // already set: Single below throws if a CDR got a second row.
            Assert.True((bool)Sitio.Metodo(admin, "GestionSerieCDR.aspx/InicioSerieCDR", new { }));
            var lista = Sitio.Metodo(admin, "GestionSerieCDR.aspx/ListaSerieCDR", new { });
            Assert.Equal("B001", (string)lista.Single(s => (string)s["DNICDR"] == "70005001")["Serie"]);
            Assert.Equal("B002", (string)lista.Single(s => (int)s["IdSerie"] == (int)series[1]["IdSerie"])["Serie"]);

            // An anonymous client and admin2, who is turned away from this page, must both get
            // false, the list must come back null, and no "X00" series may have been stored.
            Assert.False((bool)Ajeno("GestionSerieCDR.aspx/RegistrarSerieDR", new { dniCDRSend = "70005002", serieSend = "X001" }));
            Assert.False((bool)Ajeno("GestionSerieCDR.aspx/ActualizarSerieCDR", new { idSerieSend = (int)series[1]["IdSerie"], serieSend = "X002" }, "admin2"));
            Assert.Equal(JTokenType.Null, Ajeno("GestionSerieCDR.aspx/ListaSerieCDR", new { }).Type);
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM SerieCDR WHERE Serie LIKE 'X00%'"));
        }

        [Fact]
        public void RangoFechaEvaluacion_ActualizaElRango()
        {
            // admin2 is the administrator allowed on this page, and admin1 is the one turned away
            // further down.
            var admin = Pagina("admin2", "RangoFechaEvaluacion.aspx");
            // Uses whichever order the listing returns first. Dates are sent and read back as
            // dd/MM/yyyy text.
            int id = (int)Sitio.Metodo(admin, "RangoFechaEvaluacion.aspx/ListaFechasEvaluacionPedidoCDR", new { }).First()["ID_Pedido"];
            Assert.True((bool)Sitio.Metodo(admin, "RangoFechaEvaluacion.aspx/ActualizarFechasEvaluacionPedidoCDR", new { idPedidoS = id, fechaInicioS = "01/02/2027", fechaFinS = "28/02/2027" }));
            var fecha = Sitio.Metodo(admin, "RangoFechaEvaluacion.aspx/ListaFechasEvaluacionPedidoCDR", new { }).Single(f => (int)f["ID_Pedido"] == id);
            Assert.Equal("01/02/2027", (string)fecha["FechaInicio"]);
            Assert.Equal("28/02/2027", (string)fecha["FechaFin"]);

            // The anonymous and admin1 attempts must both fail, and the stored FechaInicio must
            // still read "01/02/2027" from the accepted update.
            Assert.False((bool)Ajeno("RangoFechaEvaluacion.aspx/ActualizarFechasEvaluacionPedidoCDR", new { idPedidoS = id, fechaInicioS = "01/03/2027", fechaFinS = "31/03/2027" }));
            Assert.False((bool)Ajeno("RangoFechaEvaluacion.aspx/ActualizarFechasEvaluacionPedidoCDR", new { idPedidoS = id, fechaInicioS = "01/03/2027", fechaFinS = "31/03/2027" }, "admin1"));
            Assert.Equal(JTokenType.Null, Ajeno("RangoFechaEvaluacion.aspx/ListaFechasEvaluacionPedidoCDR", new { }).Type);
            Assert.Equal("01/02/2027", Sitio.Sql("SELECT FechaInicio FROM FechaPedidoComisionCDR WHERE ID_Pedido = " + id));
            // An id that matches no order makes the update return false, even for the allowed
            // administrator.
            Assert.False((bool)Sitio.Metodo(admin, "RangoFechaEvaluacion.aspx/ActualizarFechasEvaluacionPedidoCDR", new { idPedidoS = 999999, fechaInicioS = "01/03/2027", fechaFinS = "31/03/2027" }));
        }

        [Fact]
        public void InversionInicialCDR_IniciaEnCeroYActualizaConAuditoria()
        {
            Sitio.CDR("70005011");
            // Seeds an investment of 300 with IdInicial '0' for the new CDR. The single listed row
            // for this CDR later has Monto 0, so this seeded row is not the one the page lists.
            Sitio.Sql("INSERT INTO InversionCDR (Fecha, Monto, DNICDR, IdInicial, TipoCompra) VALUES ('2027-01-01', 300, '70005011', '0', 1)");
            var admin = Pagina("admin1", "InversionInicialCDR.aspx");
            // An anonymous initializer call must fail and insert no row with IdInicial '01' for
            // this CDR.
            Assert.False((bool)Ajeno("InversionInicialCDR.aspx/InicioInversionInicialCDR", new { }));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM InversionCDR WHERE DNICDR = '70005011' AND IdInicial = '01'"));
            Assert.Equal(JTokenType.Null, Ajeno("InversionInicialCDR.aspx/ListaInversionInicialCDR", new { }).Type);
            Assert.True((bool)Sitio.Metodo(admin, "InversionInicialCDR.aspx/InicioInversionInicialCDR", new { }));
            // After the administrator's initializer, exactly one row is listed for the CDR, and it
            // starts at 0.
            var inversion = Sitio.Metodo(admin, "InversionInicialCDR.aspx/ListaInversionInicialCDR", new { }).Single(i => (string)i["DNICDR"] == "70005011");
            Assert.Equal(0m, (decimal)inversion["Monto"]);
            int id = (int)inversion["IdInversion"];

            // The accepted update sets 1500.5. The anonymous call and the unknown id 999999 must
            // both return false and leave the value as it is.
            Assert.True((bool)Sitio.Metodo(admin, "InversionInicialCDR.aspx/ActualizarInversionInicialCDR", new { montoS = 1500.5m, idInversionS = id }));
            Assert.False((bool)Ajeno("InversionInicialCDR.aspx/ActualizarInversionInicialCDR", new { montoS = 1m, idInversionS = id }));
            Assert.False((bool)Sitio.Metodo(admin, "InversionInicialCDR.aspx/ActualizarInversionInicialCDR", new { montoS = 1m, idInversionS = 999999 }));
            // A second initializer run must keep 1500.5 rather than reset the amount to 0.
            Assert.True((bool)Sitio.Metodo(admin, "InversionInicialCDR.aspx/InicioInversionInicialCDR", new { }));
            Assert.Equal(1500.5m, (decimal)Sitio.Metodo(admin, "InversionInicialCDR.aspx/ListaInversionInicialCDR", new { }).Single(i => (string)i["DNICDR"] == "70005011")["Monto"]);
            // The audit detail writes the amount with a decimal comma: 1500.5 becomes "1500,5".
            Assert.Equal(1L, Auditoria("Actualizar Inversion", "IdInversion: " + id + " Monto: 1500,5"));
        }

        [Fact]
        public void SustraccionInversion_RegistraConAuditoriaYActualiza()
        {
            var admin = Pagina("admin1", "SustraccionInversion.aspx");
            // An anonymous registration fails, and the list is null for it.
            Assert.False((bool)Ajeno("SustraccionInversion.aspx/RegistroSustraccionInversion", new { dniCDR = "70005021", Monto = 1.0, observacion = "Ajena" }));
            Assert.Equal(JTokenType.Null, Ajeno("SustraccionInversion.aspx/ListaSustraccionInversion", new { }).Type);
            // The observation is sent with a trailing space. The audit detail expects it trimmed
            // to "Devolucion" and the amount 310.4 written as "310,4".
            Assert.True((bool)Sitio.Metodo(admin, "SustraccionInversion.aspx/RegistroSustraccionInversion", new { dniCDR = "70005021", Monto = 310.4, observacion = "Devolucion " }));
            var sustraccion = Sitio.Metodo(admin, "SustraccionInversion.aspx/ListaSustraccionInversion", new { }).Single(s => (string)s["DNI_CDR"] == "70005021");
            Assert.Equal(310.4, (double)sustraccion["Sustraccion"]);
            Assert.Equal(1L, Auditoria("Sustraccion Inversion", "CDR: 70005021 Monto: 310,4 Observacion: Devolucion"));

            // Updates by ID_sustraccion. admin2 is turned away from this page, and an unknown id
            // returns false, so the row must end with the admin's 99.5 and "Corregido".
            Assert.True((bool)Sitio.Metodo(admin, "SustraccionInversion.aspx/ActualizarSustraccionInversion", new { idSus = (int)sustraccion["ID_sustraccion"], Monto = 99.5, observacion = "Corregido" }));
            Assert.False((bool)Ajeno("SustraccionInversion.aspx/ActualizarSustraccionInversion", new { idSus = (int)sustraccion["ID_sustraccion"], Monto = 1.0, observacion = "Ajena" }, "admin2"));
            Assert.False((bool)Sitio.Metodo(admin, "SustraccionInversion.aspx/ActualizarSustraccionInversion", new { idSus = 999999, Monto = 1.0, observacion = "Ajena" }));
            sustraccion = Sitio.Metodo(admin, "SustraccionInversion.aspx/ListaSustraccionInversion", new { }).Single(s => (string)s["DNI_CDR"] == "70005021");
            Assert.Equal(99.5, (double)sustraccion["Sustraccion"]);
            Assert.Equal("Corregido", (string)sustraccion["Observacion"]);
        }

        [Fact]
        public void PorcentajeLinea_ListaPorCDRYActualiza()
        {
            Sitio.Sql("INSERT INTO PorcentajeLineaCDR (IdLinea, CDRPS, Porcentaje) VALUES ('01', '70005031', 0), ('02', '70005031', 0), ('01', '70005032', 0)");
            var admin = Pagina("admin2", "PorcentajeLinea.aspx");
            Assert.True((bool)Sitio.Metodo(admin, "PorcentajeLinea.aspx/InicioPorcentajeLineaCDR", new { }));
            // The CDR list must name each CDR once and in this order, although 70005031 has two
            // line rows.
            Assert.Equal(new[] { "70005031", "70005032" }, Sitio.Metodo(admin, "PorcentajeLinea.aspx/ListaCDRPorcentaje", new { }).Select(c => (string)c["CDRPS"]).Where(d => d.StartsWith("7000503")));
            var lineas = Sitio.Metodo(admin, "PorcentajeLinea.aspx/ListaPorcentajeLineaXCDR", new { DNICDR = "70005031" });
            Assert.Equal(new[] { "01", "02" }, lineas.Select(l => (string)l["IdLinea"]));

            Assert.True((bool)Sitio.Metodo(admin, "PorcentajeLinea.aspx/ActualizarPorcentajeLineaCDR", new { idPorcentaje = (int)lineas[1]["IdLineaCDR"], porcentaje = 12.5 }));
            Assert.False((bool)Ajeno("PorcentajeLinea.aspx/ActualizarPorcentajeLineaCDR", new { idPorcentaje = (int)lineas[1]["IdLineaCDR"], porcentaje = 99.0 }));
            Assert.False((bool)Sitio.Metodo(admin, "PorcentajeLinea.aspx/ActualizarPorcentajeLineaCDR", new { idPorcentaje = 999999, porcentaje = 99.0 }));
            // Anonymous and admin1 callers get null from both list methods.
            Assert.Equal(JTokenType.Null, Ajeno("PorcentajeLinea.aspx/ListaPorcentajeLineaXCDR", new { DNICDR = "70005031" }).Type);
            Assert.Equal(JTokenType.Null, Ajeno("PorcentajeLinea.aspx/ListaCDRPorcentaje", new { }, "admin1").Type);
            Assert.Equal(new[] { 0, 12.5 }, Sitio.Metodo(admin, "PorcentajeLinea.aspx/ListaPorcentajeLineaXCDR", new { DNICDR = "70005031" }).Select(l => (double)l["Porcentaje"]));
            // Only checks that the page returns some non-empty date text.
            Assert.NotEmpty((string)Sitio.Metodo(admin, "PorcentajeLinea.aspx/ObtenerFecha", new { }));
        }

        [Fact]
        public void LimiteHoras_YW_RegistraActualizaYEliminaConAuditoria()
        {
            var admin = Pagina("admin1", "LimiteHoras_YW.aspx");
            // This method returns the new id as text, so a rejected registration answers "" rather
            // than false, and no row may be written.
            Assert.Equal("", (string)Ajeno("LimiteHoras_YW.aspx/RegistrarLimite", new { obj = new { NombreYW = "YW AJENO", Horas = 1 } }));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM Horas_Limite_YW WHERE NombreYW = 'YW AJENO'"));
            Assert.Equal(JTokenType.Null, Ajeno("LimiteHoras_YW.aspx/Lista_Horas_Limite_YW", new { }).Type);
            // An accepted registration returns the new Id as a string, which is parsed here for
            // the lookups that follow.
            int id = int.Parse((string)Sitio.Metodo(admin, "LimiteHoras_YW.aspx/RegistrarLimite", new { obj = new { NombreYW = "YW NORTE", Horas = 48 } }));
            Assert.Equal(48, (int)Sitio.Metodo(admin, "LimiteHoras_YW.aspx/Lista_Horas_Limite_YW", new { }).Single(l => (int)l["Id"] == id && (string)l["NombreYW"] == "YW NORTE")["Horas"]);

            // The return values of these three calls are not checked. Their effect is read from
            // the list: Horas is 24 from the admin, not 1 from the anonymous call, and the row
            // survives admin2's delete.
            Sitio.Metodo(admin, "LimiteHoras_YW.aspx/ActualizarLimite", new { obj = new { Id = id, NombreYW = "YW NORTE", Horas = 24 } });
            Ajeno("LimiteHoras_YW.aspx/ActualizarLimite", new { obj = new { Id = id, NombreYW = "YW AJENO", Horas = 1 } });
            Ajeno("LimiteHoras_YW.aspx/EliminarLimite", new { obj = new { Id = id, NombreYW = "YW NORTE", Horas = 24 } }, "admin2");
            Assert.Equal(24, (int)Sitio.Metodo(admin, "LimiteHoras_YW.aspx/Lista_Horas_Limite_YW", new { }).Single(l => (int)l["Id"] == id)["Horas"]);

            // After the administrator deletes it, the row with this Id must be gone from the list.
            Sitio.Metodo(admin, "LimiteHoras_YW.aspx/EliminarLimite", new { obj = new { Id = id, NombreYW = "YW NORTE", Horas = 24 } });
            Assert.DoesNotContain(Sitio.Metodo(admin, "LimiteHoras_YW.aspx/Lista_Horas_Limite_YW", new { }), l => (int)l["Id"] == id);
            // Each accepted action must leave one audit row whose detail reads "Y.W.: <name>
            // Horas: <hours>".
            Assert.Equal(1L, Auditoria("Registrar Limite Horas YW", "Y.W.: YW NORTE Horas: 48"));
            Assert.Equal(1L, Auditoria("Actualizar Limite Horas YW", "Y.W.: YW NORTE Horas: 24"));
            Assert.Equal(1L, Auditoria("Eliminar Limite Horas YW", "Y.W.: YW NORTE Horas: 24"));
        }

        [Fact]
        public void ValidacionMontosYW_RegistraYActualizaConAuditoria()
        {
            var admin = Pagina("admin1", "ValidacionMontosYW.aspx");
            // An anonymous registration fails and stores no "Ajeno" amount.
            Assert.False((bool)Ajeno("ValidacionMontosYW.aspx/Registro_Monto_Validacion_YW", new { monto = 1.0, descripcion = "Ajeno" }));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM MontosValidacion WHERE Descripcion = 'Ajeno'"));
            Assert.Equal(JTokenType.Null, Ajeno("ValidacionMontosYW.aspx/ListaMontoValidacion_YW", new { }).Type);
            Assert.True((bool)Sitio.Metodo(admin, "ValidacionMontosYW.aspx/Registro_Monto_Validacion_YW", new { monto = 2000.0, descripcion = "Semanal " }));
            // First() relies on the amount just registered being listed first.
            var monto = Sitio.Metodo(admin, "ValidacionMontosYW.aspx/ListaMontoValidacion_YW", new { }).First();
            Assert.Equal(2000.0, (double)monto["Monto"]);
            // The expected audit detail starts with a space, writes 2000.0 as "2000", and drops
            // the description's trailing space.
            Assert.Equal(1L, Auditoria("Registro Monto Validacion_YW", " Monto: 2000 Descripcion: Semanal"));

            int id = (int)monto["Id"];
            // The anonymous object sends the parameter named id. The anonymous caller and the
            // unknown id 999999 must both get false.
            Assert.True((bool)Sitio.Metodo(admin, "ValidacionMontosYW.aspx/Actualizar_Monto_Validacion_YW", new { id, monto = 2500.5, descripcion = "Semanal bis" }));
            Assert.False((bool)Ajeno("ValidacionMontosYW.aspx/Actualizar_Monto_Validacion_YW", new { id, monto = 1.0, descripcion = "Ajeno" }));
            Assert.False((bool)Sitio.Metodo(admin, "ValidacionMontosYW.aspx/Actualizar_Monto_Validacion_YW", new { id = 999999, monto = 1.0, descripcion = "Ajeno" }));
            monto = Sitio.Metodo(admin, "ValidacionMontosYW.aspx/ListaMontoValidacion_YW", new { }).Single(m => (int)m["Id"] == id);
            Assert.Equal(2500.5, (double)monto["Monto"]);
            Assert.Equal("Semanal bis", (string)monto["Descripcion"]);
            // The update audit names the row as "ID: <id>" and writes 2500.5 as "2500,5".
            Assert.Equal(1L, Auditoria("Actualizar Monto Validacion_YW", "ID: " + id + " Monto: 2500,5 Descripcion: Semanal bis"));
        }
    }
}
