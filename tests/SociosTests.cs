/*
 * Drives the site's partner pages through the shared server in Sitio. Page methods are posted as
 * JSON with Sitio.Metodo, and forms are posted with the page's own hidden fields through Enviar.
 * The static constructor seeds sponsor 71000300, which most registrations hang from. Each test
 * then registers partners through an admin1 session, or inserts them directly with Sitio.Sql, and
 * checks the database with Contar and Filas. Each test uses document numbers with its own suffix
 * (301, 311, 321, 331, 341, 351), so tests sharing one database file don't collide. Anonymous
 * clients and other partners make the same calls to show that nothing changes without the right
 * session.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    [Collection("Sitio")]
    public class SociosTests
    {
        /// <summary>
        /// Runs once per process before the class is first used. It relies on Sitio.raiz already
        /// pointing at the database. The plain INSERT would fail on a second run against the same
        /// file, because idCliente '300' would already exist.
        /// </summary>
        static SociosTests()
        {
            // The partner who sponsors the new ones; the periods are the seeded ones.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, apellidoPat, tipoCliente) VALUES ('300', '71000300', 'BASE300', 'x', 'BASE', 'SOCIO', '01')");
        }

        internal static Dictionary<string, object> Socio(string doc, string usuario, string tipo, string patrocinador)
        {
            return new Dictionary<string, object> {
                ["numeroDocUd"] = doc, ["usuarioUd"] = usuario, ["claveUd"] = "Clave" + doc, ["paisTienda"] = "01", ["nombresUd"] = "socios prueba",
                ["apellidoPatUd"] = usuario, ["apellidoMatUd"] = "rojas", ["apodoUd"] = usuario, ["fechaNacUd"] = "15/03/1990", ["sexoUd"] = "1",
                ["tipoDocUd"] = "1", ["correoUd"] = usuario + "@gmail.com", ["telefonoUd"] = "", ["celularUd"] = "9" + doc, ["paisUd"] = "01",
                ["departamentoUd"] = "0115", ["provinciaUd"] = "011501", ["distritoUd"] = "01150122", ["direccionUd"] = "av. sol 1", ["referenciaUd"] = "",
                ["detraccionUd"] = "", ["rucUd"] = "", ["bancoUd"] = "", ["depositoUd"] = "", ["interbancariaUd"] = "", ["tipoClienteUd"] = tipo,
                ["patrocinadorUd"] = patrocinador, ["uplineUd"] = "", ["establecimientoUd"] = "", ["imagenUd"] = "", ["fecharegistro"] = "01/02/2027",
                ["idPeruShop"] = tipo == "07" ? "PS01" : "", ["codigoPackete"] = "06", ["ubigeo"] = "150122" };
        }

        /// <summary>A partner of package 01 registered through SociosRed1 under the sponsor, signed in.</summary>
        internal static HttpClient Registrado(string doc, string patrocinador)
        {
            // Overrides Socio's package "06" with "01" and makes the sponsor the upline too. The
            // user name is "R" + doc, so the sign-in below uses that and Socio's password.
            var socio = Socio(doc, "R" + doc, "01", patrocinador);
            socio["uplineUd"] = patrocinador;
            socio["codigoPackete"] = "01";
            Assert.True((bool)Sitio.Metodo(Sitio.Administrador("admin1"), "SociosRed1.aspx/RegistrarCliente", socio));
            var cliente = Sitio.Cliente();
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(cliente, "R" + doc, "Clave" + doc).StatusCode);
            return cliente;
        }

        private static long Contar(string tabla, string doc)
        {
            // Picks the document column by table: CDRPS for PorcentajeLineaCDR, numeroDoc for
            // Cliente, and DNICDR for every other table. SQLite's COUNT(*) comes back as a long,
            // hence the cast.
            return (long)Sitio.Sql("SELECT COUNT(*) FROM " + tabla + " WHERE " + (tabla == "PorcentajeLineaCDR" ? "CDRPS" : tabla == "Cliente" ? "numeroDoc" : "DNICDR") + " = '" + doc + "'");
        }

        /// <summary>The partner's rows in the seeded periods of this month and of the last one: points, commission (all countries), retention.</summary>
        private static string Filas(string doc)
        {
            // Gives a period name in quotes, as the seeded periods name them. For example, a date
            // in March 2027 formats in es-ES as "marzo 2027" and is title-cased to 'Marzo 2027'.
            Func<DateTime, string> mes = f => "'" + System.Globalization.CultureInfo.GetCultureInfo("es-ES").TextInfo.ToTitleCase(f.ToString("MMMM yyyy", System.Globalization.CultureInfo.GetCultureInfo("es-ES"))) + "'";
            // Both months are taken from the clock moved back two hours, so close to a month
            // boundary the names follow that shifted time and not the raw local time.
            string nombres = " IN (" + mes(DateTime.Now.AddHours(-2)) + ", " + mes(DateTime.Now.AddHours(-2).AddMonths(-1)) + ")";
            string comision = " WHERE idPeriodoComision IN (SELECT idPeriodoComision FROM PeriodoComision WHERE nombre" + nombres + ")";
            // Each of the three filters ends in a WHERE clause, so " AND numeroDoc" can be
            // appended to every one. The result is counts in the order points, commission,
            // retention. For example, "1,3,1" means one points row, three commission rows and one
            // retention row.
            return string.Join(",", new[] { "PeriodoCliente WHERE idPeriodo IN (SELECT idPeriodo FROM Periodo WHERE nombre" + nombres + ")",
                "PeriodoComisionCliente" + comision, "RetencionSocio" + comision }.Select(t => Sitio.Sql("SELECT COUNT(*) FROM " + t + " AND numeroDoc = '" + doc + "'")));
        }

        /// <summary>Posts a page's form with its hidden fields, as a browser would.</summary>
        private static HttpResponseMessage Enviar(HttpClient cliente, string ruta, Dictionary<string, string> campos, HttpContent archivo = null)
        {
            // Fetches the page first with the same client, so the hidden fields posted back belong
            // to this session's rendering of the form.
            string pagina = cliente.GetStringAsync(ruta).Result;
            var formulario = new MultipartFormDataContent();
            // Only hidden inputs written with type, name, id and value in exactly that order are
            // picked up. Their values are HTML-decoded before being sent.
            foreach (Match m in Regex.Matches(pagina, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                formulario.Add(new StringContent(WebUtility.HtmlDecode(m.Groups[2].Value)), m.Groups[1].Value);
            // Caller fields are added after the hidden ones. A name present in both is sent twice,
            // not replaced.
            foreach (var campo in campos) formulario.Add(new StringContent(campo.Value), campo.Key);
            // A file goes in the part named fileUpload, always with the file name foto.png.
            if (archivo != null) formulario.Add(archivo, "fileUpload", "foto.png");
            return cliente.PostAsync(ruta, formulario).Result;
        }

        [Fact]
        public void AdministradorRegistraSocioYCdrQueSeListanConSusFilasPorPeriodo()
        {
            var admin = Sitio.Administrador("admin1");
            string pagina = admin.GetStringAsync("SociosRed1.aspx").Result;
            Assert.Contains("value=\"08\"", pagina);
            Assert.Contains(">PS01<", pagina);
            // Department 0207 must have exactly one province, and that province exactly one
            // district, or Single throws.
            var provincia = Sitio.Metodo(admin, "SociosRed1.aspx/GetProvinciaByDepartamento", new { departamento = "0207" }).Single();
            Assert.Equal("SANTA CRUZ DE LA SIERRA", (string)Sitio.Metodo(admin, "SociosRed1.aspx/GetDistritoByProvincia", new { provincia = (string)provincia["Codigo"] }).Single()["Nombre"]);

            // The method answers the sponsor's own document when it accepts the sponsor.
            Assert.Equal("71000300", (string)Sitio.Metodo(admin, "SociosRed1.aspx/VALIDARPATROCINADOR", new { patro = "71000300" }));
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", Socio("72000301", "ELITE301", "03", "71000300")));
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", Socio("73000301", "CDR301", "07", "71000300")));

            // The datos filter finds the partner by the names and user name joined with spaces.
            // The listing's factorComision column carries the sponsor's document.
            var lista = Sitio.Metodo(admin, "SociosRed1.aspx/ListarClienteFiltrado", new { documento = "", datos = "socios prueba elite301" });
            Assert.Equal("03", (string)lista.Single()["tipoCliente"]);
            Assert.Equal("71000300", (string)lista.Single()["factorComision"]);
            Assert.Equal("07", (string)Sitio.Metodo(admin, "SociosRed1.aspx/ListarClienteFiltrado", new { documento = "73000301", datos = "" }).Single()["tipoCliente"]);
            Assert.Equal("SI", (string)Sitio.Metodo(admin, "SociosRed1.aspx/EXISTEDNI", new { doc = "72000301" }));
            Assert.Equal("NO", (string)Sitio.Metodo(admin, "SociosRed1.aspx/EXISTEDNI", new { doc = "79999399" }));
            // The first message comes from the mail missing a domain suffix. The second comes
            // because the user name matches CDR301, registered above, although the case differs.
            Assert.Equal("Formato de correo incorrecto", (string)Sitio.Metodo(admin, "SociosRed1.aspx/ValidarDatosUpdate",
                new { correoS = "elite301@correo", documento = "72000301", usuario = "ELITE301", idCliente = "0" }));
            Assert.Equal("El Usuario ingresado ya existe, inserte uno nuevo porfavor", (string)Sitio.Metodo(admin, "SociosRed1.aspx/ValidarDatosUpdate",
                new { correoS = "elite301@gmail.com", documento = "72000301", usuario = "cdr301", idCliente = "0" }));

            // Only the open points period gets a row; the commission period gets the general, EEUU and Bolivia rows and a retention row.
            Assert.Equal("1,3,1", Filas("72000301"));
            // A CDR gets one row in each of the first three tables and one PorcentajeLineaCDR row
            // for every LineaCDR row, whatever that table holds.
            Assert.Equal(new long[] { 1, 1, 1, (long)Sitio.Sql("SELECT COUNT(*) FROM LineaCDR") }, new[] { "DatosPersonalesCDR", "InversionCDR", "LimiteSD", "PorcentajeLineaCDR" }.Select(t => Contar(t, "73000301")));
            Assert.Equal(0L, Contar("InversionCDR", "72000301"));
            // The user is registered as ELITE301, so signing in with lowercase shows the user name
            // is matched regardless of case.
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(Sitio.Cliente(), "elite301", "Clave72000301").StatusCode);
        }

        [Fact]
        public void AdministradorActualizaComprimeYEliminaSocios()
        {
            var admin = Sitio.Administrador("admin1");
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", Socio("72000311", "ELITE311", "03", "71000300")));
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", Socio("74000311", "SOCIO311", "01", "72000311")));
            var socio = Sitio.Metodo(admin, "SociosRed1.aspx/ListarClienteFiltrado", new { documento = "74000311", datos = "" }).Single();
            string id = (string)socio["idCliente"];

            // Same user with a new document. The page method takes idUd, idPackete, idDescuento
            // and fechaPackete in place of the two removed keys. idDescuento carries the package
            // the listing showed.
            var cambio = Socio("74000312", "SOCIO311", "01", "72000311");
            foreach (var k in new[] { "fecharegistro", "codigoPackete" }) cambio.Remove(k);
            cambio["idUd"] = id; cambio["idPackete"] = "06"; cambio["idDescuento"] = socio["IdPackete"].ToString(); cambio["fechaPackete"] = "01/02/2027";
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/ActualizarCliente", cambio));
            // The old document no longer exists, and the period rows shown by Filas follow the new
            // one.
            Assert.Equal(0L, Contar("Cliente", "74000311"));
            Assert.Equal("1,3,1", Filas("74000312"));

            // Compressing the consultant moves its direct up to the consultant's own sponsor.
            Sitio.Metodo(admin, "SociosRed1.aspx/ComprimirCliente", new { documentoC = "72000311", tipoClienteC = "03", idClienteC = Sitio.Sql("SELECT idCliente FROM Cliente WHERE numeroDoc = '72000311'") });
            Assert.Equal("71000300", Sitio.Sql("SELECT patrocinador FROM Cliente WHERE idCliente = '" + id + "'"));
            // Compressing leaves a client under the consultant's document with "-CI" appended.
            Assert.Equal(1L, Contar("Cliente", "72000311-CI"));

            // Without the administrator's session nothing is changed, deleted or listed.
            var anonimo = Sitio.Cliente();
            // The password is changed here only so that the check below can prove the anonymous
            // update stored nothing.
            cambio["claveUd"] = "otra";
            Assert.False((bool)Sitio.Metodo(anonimo, "SociosRed1.aspx/ActualizarCliente", cambio));
            Assert.False((bool)Sitio.Metodo(anonimo, "SociosRed1.aspx/EliminarFilaCliente", new { id, idpaquete = 3, nombreS = "SOCIO", documentoS = "74000312" }));
            Assert.Equal("Clave74000312", Sitio.Sql("SELECT clave FROM Cliente WHERE idCliente = '" + id + "'"));
            Assert.Equal(JTokenType.Null, Sitio.Metodo(anonimo, "SociosRed1.aspx/ListarClienteFiltrado", new { documento = "74000312", datos = "" }).Type);
            // The file is created under site/uploads, so removing it can only be the work of
            // EliminarImagen.
            string carpeta = Path.Combine(Sitio.raiz, "site", "uploads");
            Directory.CreateDirectory(carpeta);
            File.WriteAllText(Path.Combine(carpeta, "foto311.png"), "PNG");
            Assert.False((bool)Sitio.Metodo(anonimo, "SociosRed1.aspx/EliminarImagen", new { imagen = "foto311.png" }));
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/EliminarImagen", new { imagen = "foto311.png" }));
            Assert.False(File.Exists(Path.Combine(carpeta, "foto311.png")));

            // A purchase row is added so the delete can be checked to remove the client's
            // purchases too.
            Sitio.Sql("INSERT INTO Compra (Ticket, IdCliente) VALUES ('T311', '" + id + "')");
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/EliminarFilaCliente", new { id, idpaquete = 3, nombreS = "SOCIO", documentoS = "74000312" }));
            Assert.Equal(new long[] { 0, 0, 0 }, new[] { "Cliente", "PeriodoCliente", "Compra" }.Select(t => (long)Sitio.Sql("SELECT COUNT(*) FROM " + t + " WHERE idCliente = '" + id + "'")));
        }

        [Fact]
        public void SocioNuevoPasaPorEditarPerfilYPreRegistraUnRecienLlegado()
        {
            var admin = Sitio.Administrador("admin1");
            Assert.True((bool)Sitio.Metodo(admin, "SociosRed1.aspx/RegistrarCliente", Socio("74000321", "SOCIO321", "01", "71000300")));
            var socio = Sitio.Cliente();
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(socio, "socio321", "Clave74000321").StatusCode);
            // Before the first password change, the partner's pages redirect to EditarPerfil.
            Assert.EndsWith("EditarPerfil.aspx", socio.GetAsync("PreRegistroSocio.aspx").Result.Headers.Location.ToString());

            var respuesta = Enviar(socio, "EditarPerfil.aspx", new Dictionary<string, string> { ["txtClave"] = "Nueva321", ["txtPregunta"] = "Color", ["txtRespuesta"] = "Azul", ["btnGuardar"] = "Guardar" });
            Assert.Contains("Datos actualizados", respuesta.Content.ReadAsStringAsync().Result);
            // After the save the same session reaches the page, and a fresh client signs in with
            // the new password.
            Assert.Equal(HttpStatusCode.OK, socio.GetAsync("PreRegistroSocio.aspx").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(Sitio.Cliente(), "socio321", "Nueva321").StatusCode);

            // "0" is the answer when every field passes.
            Assert.Equal("0", (string)Sitio.Metodo(socio, "PreRegistroSocio.aspx/ValidarDatos", new { correoS = "nuevo321@hotmail.com", documento = "75000321", usuario = "nuevo321", celular = "912345321" }));
            Assert.Equal("El usuario ingresado ya existe, inserte uno nuevo porfavor", (string)Sitio.Metodo(socio, "PreRegistroSocio.aspx/ValidarDatos", new { correoS = "x@gmail.com", documento = "75000321", usuario = "SOCIO321", celular = "912345321" }));
            // A cell number starting with 8 is refused, while the same digits starting with 9 pass
            // above.
            Assert.Equal("Formato de celular incorrecto", (string)Sitio.Metodo(socio, "PreRegistroSocio.aspx/ValidarDatos", new { correoS = "x@gmail.com", documento = "75000321", usuario = "nuevo321", celular = "812345321" }));

            // An empty type and "0" for upline and establishment match what PreRegistro expects.
            // The removed keys are not among its parameters.
            var nuevo = Socio("75000321", "nuevo321", "", "74000321");
            foreach (var k in new[] { "apodoUd", "tipoClienteUd", "idPeruShop", "codigoPackete", "ubigeo" }) nuevo.Remove(k);
            foreach (var k in new[] { "cdrPremioUd", "establecimientoUd" }) nuevo[k] = "0";
            nuevo["uplineUd"] = "0"; nuevo["paqueteUd"] = "05"; nuevo["CodigoPostalUd"] = ""; nuevo["archivoDNIUd"] = ""; nuevo["archivoDireccionUd"] = ""; nuevo["Ubigeo"] = "150122";
            // Without a session nothing is registered.
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Sitio.Cliente(), "PreRegistroSocio.aspx/PreRegistro", nuevo).Type);
            Assert.Equal(0L, Contar("Cliente", "75000321"));
            // An empty string is the answer for a successful pre-registration.
            Assert.Equal("", (string)Sitio.Metodo(socio, "PreRegistroSocio.aspx/PreRegistro", nuevo));
            Assert.Equal(HttpStatusCode.Found, Sitio.IniciarSesion(Sitio.Cliente(), "nuevo321", "Clave75000321").StatusCode);
            // A pre-registered newcomer gets points and commission rows but no retention row.
            Assert.Equal("1,3,0", Filas("75000321"));
            // Posting again with the sponsor's own, already registered document must fail.
            nuevo["numeroDocUd"] = "74000321";
            Assert.StartsWith("El registro ha sido incorrecto", (string)Sitio.Metodo(socio, "PreRegistroSocio.aspx/PreRegistro", nuevo));

            // CompletarPregistro and GestionMonedero read the pre-registered newcomer.
            var pre = Sitio.Metodo(socio, "CompletarPregistro.aspx/ListarPreRegistro", new { }).Single();
            Assert.Equal("05", (string)pre["IdPaquete"]);
            string id = (string)pre["IdCliente"];
            // Neither an anonymous caller nor another partner reads or completes the newcomer.
            var otro = Sitio.Cliente();
            // The sign-in result is not checked; a failed sign-in leaves this client anonymous,
            // which the checks below still cover.
            Sitio.IniciarSesion(otro, "BASE300", "x");
            foreach (var ajeno in new[] { Sitio.Cliente(), otro })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "CompletarPregistro.aspx/ListarActualizacionDatosPreregistro", new { idcliente = id }).Type);
                // The answer is ignored. The unchanged tipoCliente checked below shows the call
                // had no effect.
                Sitio.Metodo(ajeno, "CompletarPregistro.aspx/ActualizarDatosPreregistro", new { idCliente = id, upline = "71000300", tipoCliente = "01" });
            }
            // The newcomer is stored with tipoCliente "05", the package chosen in paqueteUd.
            Assert.Equal("05", Sitio.Sql("SELECT tipoCliente FROM Cliente WHERE idCliente = '" + id + "'"));
            Assert.Equal("05", (string)Sitio.Metodo(socio, "CompletarPregistro.aspx/ListarActualizacionDatosPreregistro", new { idcliente = id }).Single()["tipoCliente"]);
            // The save comes before the update; afterwards the newcomer has type 03, the sponsor
            // as upline and package 06.
            Sitio.Metodo(socio, "CompletarPregistro.aspx/GuardarDatosPreRegis", new { idCliente = id });
            Sitio.Metodo(socio, "CompletarPregistro.aspx/ActualizarDatosPreregistro", new { idCliente = id, upline = "74000321", tipoCliente = "03" });
            var completado = Sitio.Metodo(socio, "GestionMonedero.aspx/ListaNombresClienteByIdCliente", new { idCliente = id }).Single();
            Assert.Equal(new[] { "03", "74000321", "06" }, new[] { "tipoCliente", "upline", "Packete" }.Select(k => (string)completado[k]));
            // Nor does GestionMonedero show a client to an anonymous caller, or a client outside the partner's own network.
            Assert.Equal(JTokenType.Null, Sitio.Metodo(Sitio.Cliente(), "GestionMonedero.aspx/ListaNombresClienteByIdCliente", new { idCliente = id }).Type);
            // Client 300 is the seeded sponsor, above the partner and so outside its network.
            Assert.Equal(JTokenType.Null, Sitio.Metodo(socio, "GestionMonedero.aspx/ListaNombresClienteByIdCliente", new { idCliente = "300" }).Type);

            // A password chosen over six months ago has expired again.
            Sitio.Sql("UPDATE Cliente SET FechaClave = '2020-01-01 00:00:00' WHERE numeroDoc = '74000321'");
            // atc.aspx now redirects like the other partner pages did before the first change.
            Assert.EndsWith("EditarPerfil.aspx", socio.GetAsync("atc.aspx").Result.Headers.Location.ToString());
        }

        [Fact]
        public void SocioEliteRegistradoPasaPorEditarPerfilAntesDeVerLosTerminosDeSuPais()
        {
            // The partner registered below has paisTienda "01", so only the "01" rows must appear
            // on its terms page.
            Sitio.Sql("INSERT INTO PromocionPDF (Nombre, Vigencia, Archivo, Pais) VALUES ('Promo Peru 351', 'Enero', 'p351.pdf', '01'), ('Promo Bolivia 351', 'Enero', 'b351.pdf', '02');" +
                "INSERT INTO PremioPDF (Nombre, Vigencia, Archivo, Pais) VALUES ('Premio Peru 351', 'Enero', 'r351.pdf', '01')");
            Assert.True((bool)Sitio.Metodo(Sitio.Administrador("admin1"), "SociosRed1.aspx/RegistrarCliente", Socio("72000351", "ELITE351", "03", "71000300")));
            var socio = Sitio.Cliente();
            Sitio.IniciarSesion(socio, "elite351", "Clave72000351");
            // As with other new partners, the terms page is held back until EditarPerfil is saved.
            Assert.EndsWith("EditarPerfil.aspx", socio.GetAsync("Terminos.aspx").Result.Headers.Location.ToString());
            Enviar(socio, "EditarPerfil.aspx", new Dictionary<string, string> { ["txtClave"] = "Nueva351", ["txtPregunta"] = "Mascota", ["txtRespuesta"] = "Toby", ["btnGuardar"] = "Guardar" });

            string terminos = socio.GetStringAsync("Terminos.aspx").Result;
            Assert.Contains("promociones/p351.pdf\">Promo Peru 351", terminos);
            Assert.Contains("premios/r351.pdf\">Premio Peru 351", terminos);
            Assert.DoesNotContain("Promo Bolivia 351", terminos);
        }

        [Fact]
        public void AtcEnviaElCorreoAlServidorSmtp()
        {
            // Inserted directly with no hashing step, so the sign-in below uses the plain value
            // c331.
            Sitio.Sql("INSERT INTO Cliente (idCliente, numeroDoc, usuario, clave, nombre, tipoCliente) VALUES ('331', '74000331', 'SOCIO331', 'c331', 'ANA', '01')");
            var socio = Sitio.Cliente();
            Sitio.IniciarSesion(socio, "socio331", "c331");
            // Each call names one recipient, so the stored mails can be told apart by address.
            Func<HttpClient, string, bool> enviar = (cliente, para) => (bool)Sitio.Metodo(cliente, "atc.aspx/EnviarCorreo", new { nombreS = "Ana Rojas", documentoS = "74000331",
                telefonoS = "912345331", emailS = "ana@gmail.com", empresarioS = "Socio", temaS = "Pedidos", temaEspecificoS = "Demora", detalleS = "Mi pedido no llegó", correoS = new[] { para } });
            // Without a session no mail leaves.
            Assert.False(enviar(Sitio.Cliente(), "anonimo331@correo.example"));
            Assert.True(enviar(socio, "soporte@correo.example"));
            Assert.DoesNotContain(Directory.GetFiles(Path.Combine(Sitio.raiz, "correo")), f => File.ReadAllText(f).Contains("anonimo331@correo.example"));
            // Exactly one stored mail must be addressed to the support recipient.
            string correo = File.ReadAllText(Directory.GetFiles(Path.Combine(Sitio.raiz, "correo")).Single(f => File.ReadAllText(f).Contains("X-Envelope-To: soporte@correo.example")));
            Assert.Contains("From: \"Soporte ATC\" <atc@correo.example>", correo);
            // The body starts after the first blank line and is base64 of UTF-8 text, so accented
            // words such as "llegó" can be matched once decoded.
            string cuerpo = Encoding.UTF8.GetString(Convert.FromBase64String(correo.Substring(correo.IndexOf("\r\n\r\n")).Trim()));
            Assert.Contains("Documento: 74000331", cuerpo);
            Assert.Contains("Tema específico: Demora", cuerpo);
            Assert.Contains("Detalle: Mi pedido no llegó", cuerpo);
        }

        [Fact]
        public void EditarSocioRevisaLosDatosYGuardaLaFotoEnTemp()
        {
            // No sign-in: this page is posted anonymously.
            var cliente = Sitio.Cliente();
            var campos = new Dictionary<string, string> { ["txtUsuario"] = "", ["cboTipoCliente"] = "01", ["txtNombres"] = "Luis", ["txtApPat"] = "Diaz", ["txtApMat"] = "Soto",
                ["cboTipoDoc"] = "1", ["txtNroDoc"] = "76000341", ["txtFecNac"] = "", ["cboSexo"] = "1", ["txtCorreo"] = "l@gmail.com", ["txtxDireccion"] = "calle 1",
                ["cboTipoEstablecimiento"] = "0", ["btnRegistrarCliente"] = "Registrar" };
            Func<HttpResponseMessage, string> texto = r => r.Content.ReadAsStringAsync().Result;
            // Missing data shows as a call to a script function in the response, such as
            // FaltaUsuario() or FaltaFechaNac().
            Assert.Contains("FaltaUsuario()", texto(Enviar(cliente, "EditarSocio.aspx", campos)));
            campos["txtUsuario"] = "luis";
            Assert.Contains("FaltaFechaNac()", texto(Enviar(cliente, "EditarSocio.aspx", campos)));
            // A birth date seventeen years back is rejected just like an empty one.
            campos["txtFecNac"] = DateTime.Now.AddYears(-17).ToString("d/M/yyyy");
            Assert.Contains("FaltaFechaNac()", texto(Enviar(cliente, "EditarSocio.aspx", campos)));
            campos["txtFecNac"] = "1/1/1990";
            // With every field valid, no Falta call appears. The attached bytes go to the
            // fileUpload part.
            Assert.DoesNotContain("Falta", texto(Enviar(cliente, "EditarSocio.aspx", campos, new ByteArrayContent(Encoding.ASCII.GetBytes("PNG341")))));
            // The upload is kept under site/temp with the name Enviar gave it.
            Assert.Equal("PNG341", File.ReadAllText(Path.Combine(Sitio.raiz, "site", "temp", "foto.png")));
        }
    }
}
