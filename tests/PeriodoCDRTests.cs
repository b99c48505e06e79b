/*
 * Checks the PeriodoCDR.aspx page methods end to end. An admin the page accepts registers, lists
 * and updates a period. The test then checks through direct SQL that the new period got a
 * ComisionLineaCDR row for the Peru CDR only. The same calls are repeated by callers the page
 * refuses, and the database is checked to show they changed nothing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the xUnit collection "Sitio" run one after another, never in parallel, so this
    /// class and ProductosTests do not race on the shared site and database.
    /// </summary>
    [Collection("Sitio")]
    public class PeriodoCDRTests
    {
        [Fact]
        public void RegistraListaYActualizaPeriodosConSuFilaInicialPorCDRDePeru()
        {
            Sitio.CDR("70000901");
            // This CDR is registered with "02" rather than the default, so it is the non-Peru case
            // and must get no commission line.
            Sitio.CDR("70000902", "02");
            var admin = Sitio.Administrador("admin2");

            Assert.True((bool)Sitio.Metodo(admin, "PeriodoCDR.aspx/RegistrarPeriodoCDR",
                new { nom_periodoSend = "Enero 2027", fecInicioSend = "01/01/2027", fecFinSend = "31/01/2027" }));
            // Last() relies on the newest period being listed last; if the list order changed, the
            // assertions would read some other period.
            var periodo = Sitio.Metodo(admin, "PeriodoCDR.aspx/ListaPeriodoCDR", new { }).Last();
            Assert.Equal("Enero 2027", (string)periodo["Descripcion"]);
            Assert.Equal("31/01/2027", (string)periodo["FechaFin"]);
            int id = (int)periodo["IdPeriodo"];
            // COUNT(*) comes back as a long, hence 1L; exactly one line is expected per Peru CDR
            // for the new period.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM ComisionLineaCDR WHERE IDPeriodoCDR = " + id + " AND DniCDR = '70000901'"));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM ComisionLineaCDR WHERE IDPeriodoCDR = " + id + " AND DniCDR = '70000902'"));

            Assert.True((bool)Sitio.Metodo(admin, "PeriodoCDR.aspx/ActualizarPeriodoCDR",
                new { id_periodoSend = id.ToString(), nom_periodoSend = "Enero 2027 bis", fecInicioSend = "02/01/2027", fecFinSend = "30/01/2027" }));
            var actualizado = Sitio.Metodo(admin, "PeriodoCDR.aspx/ListaPeriodoCDR", new { }).Single(p => (int)p["IdPeriodo"] == id);
            Assert.Equal("Enero 2027 bis", (string)actualizado["Descripcion"]);
            Assert.Equal("02/01/2027", (string)actualizado["FechaInicio"]);
            // An id that matches no period makes the update answer false, so the boolean reports
            // whether a row was changed.
            Assert.False((bool)Sitio.Metodo(admin, "PeriodoCDR.aspx/ActualizarPeriodoCDR",
                new { id_periodoSend = "999999", nom_periodoSend = "Ninguno", fecInicioSend = "01/01/2027", fecFinSend = "31/01/2027" }));

            // Page_Load's checks hold for the page methods: anonymous callers and admins outside its list change and see nothing
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin1") })
            {
                Assert.False((bool)Sitio.Metodo(ajeno, "PeriodoCDR.aspx/RegistrarPeriodoCDR",
                    new { nom_periodoSend = "Periodo ajeno", fecInicioSend = "01/02/2027", fecFinSend = "28/02/2027" }));
                Assert.False((bool)Sitio.Metodo(ajeno, "PeriodoCDR.aspx/ActualizarPeriodoCDR",
                    new { id_periodoSend = id.ToString(), nom_periodoSend = "Periodo ajeno", fecInicioSend = "01/02/2027", fecFinSend = "28/02/2027" }));
                // A refused caller gets JSON null from the list method, not an empty array.
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "PeriodoCDR.aspx/ListaPeriodoCDR", new { }).Type);
            }
            // A false answer alone does not prove nothing was written, so the table is checked for
            // the outsiders' description.
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM PERIODOCDR WHERE Descripcion = 'Periodo ajeno'"));
        }
    }
}
