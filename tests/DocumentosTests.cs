/*
 * Runs end-to-end tests against a running site. Most tests upload a file through one of the .ashx
 * handlers, then use Sitio.Metodo to register, list, update and delete the record that names it.
 * They check the stored file under Sitio.raiz/site and, where needed, rows counted with Sitio.Sql.
 * Most tests also repeat the write and delete calls as an anonymous client and as a second
 * administrator account, expecting false or a JSON null, and confirm that the record and file are
 * unchanged before the permitted account removes them. File names come from Unico, so one test's
 * files and rows cannot be mistaken for another's.
 */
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
    /// <summary>
    /// The "Sitio" collection makes xUnit run these tests one at a time rather than in parallel,
    /// which the file counts in Archivos depend on because every test writes into the same site
    /// folders and database.
    /// </summary>
    [Collection("Sitio")]
    public class DocumentosTests
    {
        /// <summary>Posts one file to an upload handler as the pages' script does; answers the handler's body.</summary>
        private static string Subir(HttpClient cliente, string handler, string archivo, string nombre, string extension = null)
        {
            // Blocks on Result because the tests are synchronous. Any status other than 200 fails
            // the test here, so callers only ever receive the body of an accepted upload.
            var respuesta = cliente.PostAsync(handler, Formulario(archivo, extension, nombre)).Result;
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            // Answered as raw text. The recaudo test parses it as JSON for nombreArchivo and
            // fecha, and the pre-registration and product tests parse it for enlace; the other
            // callers ignore it.
            return respuesta.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The form the pages' script posts: the fields archivo and extension when given, and one file part per name.</summary>
        private static MultipartFormDataContent Formulario(string archivo, string extension, params string[] nombres)
        {
            // The field names are passed with their quotes already included. The null checks
            // decide whether the archivo and extension fields are present at all.
            var formulario = new MultipartFormDataContent();
            // Callers pass null for handlers such as FileUploadNovedad.ashx and
            // FileUploadPublicacion.ashx, which are posted without an archivo field.
            if (archivo != null) formulario.Add(new StringContent(archivo), "\"archivo\"");
            if (extension != null) formulario.Add(new StringContent(extension), "\"extension\"");
            // Each name becomes its own part under the field "file". For example,
            // Formulario("products", "png", "frente.png", "dorso.png") sends two parts. With no
            // names, the form carries only the text fields.
            foreach (string nombre in nombres)
                formulario.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("%PDF-1.4 " + nombre)), "\"file\"", "\"" + nombre + "\"");
            return formulario;
        }

        /// <summary>
        /// Counts the files in a site folder that match patron, answering 0 when the folder does
        /// not exist yet. This lets a before and after comparison work even when the first upload
        /// creates the folder.
        /// </summary>
        private static int Archivos(string carpeta, string patron = "*")
        {
            // EnSitio(carpeta, "") yields the folder path itself, because Path.Combine skips empty
            // segments.
            return Directory.Exists(EnSitio(carpeta, "")) ? Directory.GetFiles(EnSitio(carpeta, ""), patron).Length : 0;
        }

        private static string EnSitio(string carpeta, string archivo)
        {
            // With an empty carpeta this names a file directly under site. The promotion test uses
            // that to place fuera.pdf one level above promociones.
            return Path.Combine(Sitio.raiz, "site", carpeta, archivo);
        }

        private static string Unico(string extension)
        {
            // The "N" format gives 32 hex digits without dashes. Keeping the first 10 and
            // appending the extension yields a 14-character name for ".pdf". Unico("") gives a
            // bare 10-character value, used as an order id in the logistics test.
            return Guid.NewGuid().ToString("N").Substring(0, 10) + extension;
        }

        private static long Auditoria(string usuario, string accion, object detalle)
        {
            // Counts audit rows whose user, action and detail all match. detalle is turned into
            // text by the concatenation, so an int id is compared as its decimal digits. The cast
            // expects Sitio.Sql to answer COUNT(*) as a boxed long.
            return (long)Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Usuario = '" + usuario + "' AND Accion = '" + accion + "' AND Detalle = '" + detalle + "'");
        }

        /// <summary>
        /// Follows a prize document through upload into premios, registration, listing, update and
        /// file deletion, checking that the outside accounts change none of it.
        /// </summary>
        [Fact]
        public void PremioSubidoAPremiosSeRegistraSeListaYSuArchivoSeBorraDeEsaCarpeta()
        {
            var admin = Sitio.Administrador("admin1");
            string nombre = Unico(".pdf");
            // The archivo field "premio" is what sends the file to the premios folder checked
            // next.
            Subir(admin, "FileUpload1.ashx", "premio", nombre);
            Assert.True(File.Exists(EnSitio("premios", nombre)));
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPremios.aspx/RegistroPremiosPDF", new { nombreS = "Viaje", vigenciaS = "31/12/2027", archivoS = nombre, paisS = "01" }));
            // Single fails if the listing holds the file name zero times or more than once, so the
            // unique name from Unico doubles as a check that registration added exactly one row.
            int id = (int)Sitio.Metodo(admin, "GestionarPremios.aspx/ListarPremiosPDF", new { }).Single(p => (string)p["Archivo"] == nombre)["Id"];
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPremios.aspx/ActualizarPremiosPDF", new { nombreS = "Viaje a Cusco", vigenciaS = "31/12/2027", archivoS = nombre, idS = id, paisS = "01" }));
            Assert.Equal("Viaje a Cusco", (string)Sitio.Metodo(admin, "GestionarPremios.aspx/ListarPremiosPDF", new { }).Single(p => (int)p["Id"] == id)["Nombre"]);

            // someone whom Page_Load sends away registers, updates, deletes and lists nothing
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin2") })
            {
                // Each outside account must get false from every write, and a JSON null rather
                // than an empty array from the listing.
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPremios.aspx/RegistroPremiosPDF", new { nombreS = "Otro", vigenciaS = "31/12/2027", archivoS = nombre, paisS = "01" }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPremios.aspx/ActualizarPremiosPDF", new { nombreS = "Otro", vigenciaS = "31/12/2027", archivoS = nombre, idS = id, paisS = "01" }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPremios.aspx/EliminarArchivo", new { archivo = nombre }));
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "GestionarPremios.aspx/ListarPremiosPDF", new { }).Type);
            }
            // Re-checking the file and the updated name after the loop proves the rejected calls
            // left both untouched, not merely that they answered false.
            Assert.True(File.Exists(EnSitio("premios", nombre)));
            Assert.Equal("Viaje a Cusco", (string)Sitio.Metodo(admin, "GestionarPremios.aspx/ListarPremiosPDF", new { }).Single(p => (string)p["Archivo"] == nombre)["Nombre"]);

            Assert.True((bool)Sitio.Metodo(admin, "GestionarPremios.aspx/EliminarArchivo", new { archivo = nombre }));
            Assert.False(File.Exists(EnSitio("premios", nombre)));
            // A second delete of a file that is already gone answers false, so the result reports
            // whether a file was actually removed.
            Assert.False((bool)Sitio.Metodo(admin, "GestionarPremios.aspx/EliminarArchivo", new { archivo = nombre }));
        }

        /// <summary>
        /// Runs the same flow as for prizes, but for promotions stored in promociones, and adds a
        /// deletion request whose name leads outside that folder.
        /// </summary>
        [Fact]
        public void PromocionSubidaSeRegistraActualizaYSoloSeBorraDentroDeSuCarpeta()
        {
            var admin = Sitio.Administrador("admin1");
            string nombre = Unico(".pdf");
            // The archivo field "promo" maps to the promociones folder checked further down.
            Subir(admin, "FileUpload1.ashx", "promo", nombre);
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPromociones.aspx/RegistroPromocionPDF", new { nombreS = "2x1", vigenciaS = "30/06/2027", archivoS = nombre, paisS = "02" }));
            int id = (int)Sitio.Metodo(admin, "GestionarPromociones.aspx/ListarPromocionesPDF", new { }).Single(p => (string)p["Archivo"] == nombre)["Id"];
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPromociones.aspx/ActualizarPromocionPDF", new { nombreS = "3x2", vigenciaS = "31/07/2027", archivoS = nombre, idS = id, paisS = "02" }));
            var promo = Sitio.Metodo(admin, "GestionarPromociones.aspx/ListarPromocionesPDF", new { }).Single(p => (int)p["Id"] == id);
            // Joining Nombre and Vigencia checks both updated fields in one assertion. The
            // validity date comes back in the same dd/MM/yyyy text it was sent in.
            Assert.Equal("3x2 31/07/2027", promo["Nombre"] + " " + promo["Vigencia"]);

            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin2") })
            {
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPromociones.aspx/RegistroPromocionPDF", new { nombreS = "Otra", vigenciaS = "30/06/2027", archivoS = nombre, paisS = "02" }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPromociones.aspx/ActualizarPromocionPDF", new { nombreS = "Otra", vigenciaS = "30/06/2027", archivoS = nombre, idS = id, paisS = "02" }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPromociones.aspx/EliminarArchivo", new { archivo = nombre }));
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "GestionarPromociones.aspx/ListarPromocionesPDF", new { }).Type);
            }
            Assert.True(File.Exists(EnSitio("promociones", nombre)));
            Assert.Equal("3x2", (string)Sitio.Metodo(admin, "GestionarPromociones.aspx/ListarPromocionesPDF", new { }).Single(p => (string)p["Archivo"] == nombre)["Nombre"]);

            // a name that climbs out of ~/promociones/ deletes nothing
            File.WriteAllText(EnSitio("", "fuera.pdf"), "x");
            // The request answers false and fuera.pdf still exists afterwards. A name that
            // resolves above promociones is therefore refused rather than deleted.
            Assert.False((bool)Sitio.Metodo(admin, "GestionarPromociones.aspx/EliminarArchivo", new { archivo = "../fuera.pdf" }));
            Assert.True(File.Exists(EnSitio("", "fuera.pdf")));
            // The plain name inside the folder is still accepted, so the refusal above is about
            // the path and not about the account.
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPromociones.aspx/EliminarArchivo", new { archivo = nombre }));
            Assert.False(File.Exists(EnSitio("promociones", nombre)));
        }

        /// <summary>
        /// Covers banners, where deleting the record and deleting the image are separate calls: the
        /// file survives EliminarImagenesBanner until EliminarArchivo removes it.
        /// </summary>
        [Fact]
        public void BannerSubidoRegistradoActualizadoYEliminadoSeVeEnLaLista()
        {
            var admin = Sitio.Administrador("admin1");
            const string Banners = "GestionarBanner.aspx/";
            string imagen = Unico(".png");
            Subir(admin, "FileUpload1.ashx", "banner", imagen);
            // Banner data travels nested under Datos, unlike prizes and promotions, which use flat
            // ...S parameters.
            Assert.True((bool)Sitio.Metodo(admin, Banners + "RegistroImagenesBanner", new { Datos = new { Nombre = "Verano", Imagen = imagen, Pais = "01" } }));
            var banner = Sitio.Metodo(admin, Banners + "ListarImagenesBanner", new { }).Single(b => (string)b["Imagen"] == imagen);
            int id = (int)banner["Id"];
            // admin4 takes the place of admin2 as the outside administrator here.
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin4") })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Banners + "ListarImagenesBanner", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, Banners + "ActualizarImagenesBanner", new { Datos = new { Id = id, Nombre = "Otro", Imagen = imagen, Pais = "02" } }));
                Assert.False((bool)Sitio.Metodo(ajeno, Banners + "EliminarImagenesBanner", new { idS = id }));
                // The anonymous member is named imagen, so the call sends a key called imagen.
                Assert.False((bool)Sitio.Metodo(ajeno, Banners + "EliminarArchivo", new { imagen }));
            }
            Assert.True(File.Exists(EnSitio("banners", imagen)));
            Assert.Equal("Verano", (string)Sitio.Metodo(admin, Banners + "ListarImagenesBanner", new { }).Single(b => (int)b["Id"] == id)["Nombre"]);
            Assert.True((bool)Sitio.Metodo(admin, Banners + "ActualizarImagenesBanner", new { Datos = new { Id = id, Nombre = "Invierno", Imagen = imagen, Pais = "02" } }));
            banner = Sitio.Metodo(admin, Banners + "ListarImagenesBanner", new { }).Single(b => (int)b["Id"] == id);
            // Both the new name and the country code "02" must come back, proving the update
            // rewrote more than the name.
            Assert.Equal("Invierno 02", banner["Nombre"] + " " + banner["Pais"]);
            Assert.True((bool)Sitio.Metodo(admin, Banners + "EliminarImagenesBanner", new { idS = id }));
            Assert.DoesNotContain(Sitio.Metodo(admin, Banners + "ListarImagenesBanner", new { }), b => (int)b["Id"] == id);
            // Only after the record is gone is the image deleted, and the file check confirms it.
            Assert.True((bool)Sitio.Metodo(admin, Banners + "EliminarArchivo", new { imagen }));
            Assert.False(File.Exists(EnSitio("banners", imagen)));
        }

        /// <summary>
        /// Covers marketing documents, whose delete call also removes the file. A later
        /// EliminarArchivo of the same name then answers false.
        /// </summary>
        [Fact]
        public void DocumentoDeMarketingSeListaConSusDetallesYAlEliminarloSeLlevaSuArchivoDeMarketing()
        {
            var admin = Sitio.Administrador("admin1");
            const string Marketing = "GestionarDocumentosMarketing.aspx/";
            string archivo = Unico(".pdf");
            Subir(admin, "FileUpload1.ashx", "marketing", archivo);
            Assert.True((bool)Sitio.Metodo(admin, Marketing + "RegistroDocumentosMarketing", new { objDatos = new { Nombre = "Catalogo", Url = "https://videos.example/c", Archivo = archivo, Pais = "01" } }));
            int id = (int)Sitio.Metodo(admin, Marketing + "ListarDocumentosMarketing", new { }).Single(d => (string)d["Archivo"] == archivo)["Id"];
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin4") })
            {
                // Outside accounts get null from the details listing as well, not only from the
                // main listing.
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Marketing + "ListarDetallesDocumentosMarketing", new { idDatos = id }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, Marketing + "RegistroDocumentosMarketing", new { objDatos = new { Nombre = "Otro", Url = "", Archivo = archivo, Pais = "01" } }));
                Assert.False((bool)Sitio.Metodo(ajeno, Marketing + "EliminarDocumentosMarketing", new { idS = id, archivoS = archivo }));
                Assert.False((bool)Sitio.Metodo(ajeno, Marketing + "EliminarArchivo", new { archivo }));
            }
            Assert.True(File.Exists(EnSitio("marketing", archivo)));
            // Assert.Single confirms the outsiders' registration attempts with the same file name
            // added no second record.
            Assert.Single(Sitio.Metodo(admin, Marketing + "ListarDocumentosMarketing", new { }), d => (string)d["Archivo"] == archivo);
            Assert.True((bool)Sitio.Metodo(admin, Marketing + "ActualizarDocumentosMarketing", new { objDatos = new { Id = id, Nombre = "Catalogo 2", Url = "https://videos.example/c2", Archivo = archivo, Pais = "01" } }));
            var detalle = Sitio.Metodo(admin, Marketing + "ListarDetallesDocumentosMarketing", new { idDatos = id }).Single();
            Assert.Equal("Catalogo 2 https://videos.example/c2", detalle["Nombre"] + " " + detalle["Url"]);

            // EliminarDocumentosMarketing takes both the id and the file name, and the next check
            // shows it removes the stored file along with the record.
            Assert.True((bool)Sitio.Metodo(admin, Marketing + "EliminarDocumentosMarketing", new { idS = id, archivoS = archivo }));
            Assert.False(File.Exists(EnSitio("marketing", archivo)));
            // For the permitted account, a deleted id yields an empty array, unlike the null
            // answered to outside accounts.
            Assert.Empty(Sitio.Metodo(admin, Marketing + "ListarDetallesDocumentosMarketing", new { idDatos = id }));
            // Answers false because the file was already removed by the record deletion.
            Assert.False((bool)Sitio.Metodo(admin, Marketing + "EliminarArchivo", new { archivo }));
        }

        /// <summary>
        /// Covers information documents. Two files are uploaded: one is tied to a record, and the
        /// other is used only to test EliminarArchivo on its own.
        /// </summary>
        [Fact]
        public void DocumentoDeInformacionSeRegistraActualizaYSeEliminaConSuArchivo()
        {
            var admin = Sitio.Administrador("admin1");
            const string Informacion = "GestionarDocumentosInformacion.aspx/";
            string archivo = Unico(".pdf"), otro = Unico(".pdf");
            Subir(admin, "FileUpload1.ashx", "documento", archivo);
            Subir(admin, "FileUpload1.ashx", "documento", otro);
            // The file type and a code travel as separate fields next to the name and file.
            Assert.True((bool)Sitio.Metodo(admin, Informacion + "RegistroDocumentosInformacion", new { nombreS = "Reglamento", archivoS = archivo, tipoArchivoS = "pdf", codigoS = "R1", paisS = "01" }));
            int id = (int)Sitio.Metodo(admin, Informacion + "ListarDocumentosInformacion", new { }).Single(d => (string)d["Archivo"] == archivo)["Id"];
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin4") })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, Informacion + "ListarDocumentosInformacion", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, Informacion + "RegistroDocumentosInformacion", new { nombreS = "Otro", archivoS = archivo, tipoArchivoS = "pdf", codigoS = "R9", paisS = "01" }));
                Assert.False((bool)Sitio.Metodo(ajeno, Informacion + "EliminarDocumentosInformacion", new { idS = id, archivoS = archivo }));
                // Outsiders aim EliminarArchivo at the second file, so the check that follows
                // proves that file survived without affecting the recorded one.
                Assert.False((bool)Sitio.Metodo(ajeno, Informacion + "EliminarArchivo", new { archivo = otro }));
            }
            Assert.True(File.Exists(EnSitio("documentos", archivo)) && File.Exists(EnSitio("documentos", otro)));
            Assert.Single(Sitio.Metodo(admin, Informacion + "ListarDocumentosInformacion", new { }), d => (string)d["Archivo"] == archivo);
            // The id key is IdS here, not idS as in the delete call. The keys must match the page
            // method's parameter names as they stand.
            Assert.True((bool)Sitio.Metodo(admin, Informacion + "ActualizarDocumentosInformacion", new { nombreS = "Reglamento 2027", archivoS = archivo, tipoArchivoS = "pdf", codigoS = "R2", IdS = id, paisS = "01" }));
            var documento = Sitio.Metodo(admin, Informacion + "ListarDocumentosInformacion", new { }).Single(d => (int)d["Id"] == id);
            Assert.Equal("Reglamento 2027 R2", documento["Nombre"] + " " + documento["Codigo"]);

            // Deleting the record also removes its file, as the check after it shows.
            Assert.True((bool)Sitio.Metodo(admin, Informacion + "EliminarDocumentosInformacion", new { idS = id, archivoS = archivo }));
            Assert.False(File.Exists(EnSitio("documentos", archivo)));
            Assert.DoesNotContain(Sitio.Metodo(admin, Informacion + "ListarDocumentosInformacion", new { }), d => (int)d["Id"] == id);
            // The unrecorded file is then removed directly, which leaves the folder as it was
            // before the test.
            Assert.True((bool)Sitio.Metodo(admin, Informacion + "EliminarArchivo", new { archivo = otro }));
            Assert.False(File.Exists(EnSitio("documentos", otro)));
        }

        /// <summary>
        /// Covers popups: registration, a blocked attempt by outsiders, an update that switches
        /// Estado on, and deletion of the image.
        /// </summary>
        [Fact]
        public void PopupSeRegistraYSeActualiza()
        {
            var admin = Sitio.Administrador("admin1");
            string imagen = Unico(".jpg");
            Subir(admin, "FileUpload1.ashx", "popup", imagen);
            // Estado starts false so that the later update has a visible change to prove.
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPopup.aspx/RegistroPopup", new { objDatos = new { Nombre = "Aviso", Imagen = imagen, Estado = false } }));
            int id = (int)Sitio.Metodo(admin, "GestionarPopup.aspx/ListarPopup", new { }).Single(p => (string)p["Imagen"] == imagen)["Id"];
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin4") })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "GestionarPopup.aspx/ListarPopup", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPopup.aspx/RegistroPopup", new { objDatos = new { Nombre = "Otro", Imagen = imagen, Estado = true } }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPopup.aspx/ActualizarPopup", new { objDatos = new { Id = id, Nombre = "Otro", Imagen = imagen, Estado = true } }));
                Assert.False((bool)Sitio.Metodo(ajeno, "GestionarPopup.aspx/EliminarArchivo", new { archivo = imagen }));
            }
            Assert.True(File.Exists(EnSitio("popups", imagen)));
            Assert.Equal("Aviso", (string)Sitio.Metodo(admin, "GestionarPopup.aspx/ListarPopup", new { }).Single(p => (string)p["Imagen"] == imagen)["Nombre"]);
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPopup.aspx/ActualizarPopup", new { objDatos = new { Id = id, Nombre = "Aviso activo", Imagen = imagen, Estado = true } }));
            // The listed Estado must now be true, read as a JSON boolean.
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPopup.aspx/ListarPopup", new { }).Single(p => (int)p["Id"] == id)["Estado"]);
            // Deleting the image needs no record deletion first; the popup record is left in
            // place.
            Assert.True((bool)Sitio.Metodo(admin, "GestionarPopup.aspx/EliminarArchivo", new { archivo = imagen }));
            Assert.False(File.Exists(EnSitio("popups", imagen)));
        }

        /// <summary>
        /// Covers collection files. Here admin4 is the permitted account and admin1 is the
        /// outsider, the reverse of the other tests. Both registration and deletion are checked
        /// against the audit table.
        /// </summary>
        [Fact]
        public void ArchivoDeRecaudoSeRegistraYSeEliminaConSusFilasDeAuditoria()
        {
            var admin = Sitio.Administrador("admin4");
            // The handler chooses the stored name and answers it as nombreArchivo together with a
            // fecha. The sent name bcp.xlsx is not the stored name.
            var subido = JObject.Parse(Subir(admin, "FileUpload1.ashx", "recaudo", "bcp.xlsx"));
            string archivo = (string)subido["nombreArchivo"];
            // Uploaded collection files land in recaudo/Subida, and registration later uses Accion
            // = "Subida" for the same folder.
            Assert.True(File.Exists(EnSitio(Path.Combine("recaudo", "Subida"), archivo)));
            Assert.True((bool)Sitio.Metodo(admin, "Archivos_Recaudo.aspx/RegistroArchivosRecaudo",
                new { objDatos = new { Banco = "BCP", NombreArchivo = archivo, Fecha = (string)subido["fecha"], Accion = "Subida" } }));
            // The listing's id key is "ID" in capitals.
            int id = (int)Sitio.Metodo(admin, "Archivos_Recaudo.aspx/ListarArchivosRecaudo", new { }).Single(a => (string)a["NombreArchivo"] == archivo)["ID"];
            // Registration writes exactly one audit row, whose detail is the new record's id in
            // text form.
            Assert.Equal(1L, Auditoria("45750970", "Subida Archivo Recaudo", id));
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin1") })
            {
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "Archivos_Recaudo.aspx/ListarArchivosRecaudo", new { }).Type);
                Assert.False((bool)Sitio.Metodo(ajeno, "Archivos_Recaudo.aspx/RegistroArchivosRecaudo",
                    new { objDatos = new { Banco = "BBVA", NombreArchivo = archivo, Fecha = (string)subido["fecha"], Accion = "Subida" } }));
                Assert.False((bool)Sitio.Metodo(ajeno, "Archivos_Recaudo.aspx/EliminarArchivoRecaudo", new { id, archivo, accion = "Subida" }));
            }
            // Counting rows directly confirms the outsiders' BBVA registration with the same file
            // name added nothing.
            Assert.Equal(1L, (long)Sitio.Sql("SELECT COUNT(*) FROM ArchivosRecaudo WHERE NombreArchivo = '" + archivo + "'"));
            Assert.True(File.Exists(EnSitio(Path.Combine("recaudo", "Subida"), archivo)));
            // a second file sent at once gets a name of its own
            string segundo = (string)JObject.Parse(Subir(admin, "FileUpload1.ashx", "recaudo", "bcp.xlsx"))["nombreArchivo"];
            // Sending the same name twice yields two distinct stored names, so neither upload
            // overwrites the other.
            Assert.NotEqual(archivo, segundo);
            Assert.True(File.Exists(EnSitio(Path.Combine("recaudo", "Subida"), segundo)));

            // A name that leads out of recaudo/Subida is refused with false.
            Assert.False((bool)Sitio.Metodo(admin, "Archivos_Recaudo.aspx/EliminarArchivoRecaudo", new { id, archivo = "../../Web.config", accion = "Subida" }));
            // A refused delete writes no deletion audit row either, so the later count of exactly
            // 1 belongs to the real deletion.
            Assert.Equal(0L, Auditoria("45750970", "Eliminado Archivo Recaudo", id));
            // The valid delete removes the file, the row and writes one audit row, as the next
            // three checks show.
            Assert.True((bool)Sitio.Metodo(admin, "Archivos_Recaudo.aspx/EliminarArchivoRecaudo", new { id, archivo, accion = "Subida" }));
            Assert.False(File.Exists(EnSitio(Path.Combine("recaudo", "Subida"), archivo)));
            Assert.DoesNotContain(Sitio.Metodo(admin, "Archivos_Recaudo.aspx/ListarArchivosRecaudo", new { }), a => (int)a["ID"] == id);
            Assert.Equal(1L, Auditoria("45750970", "Eliminado Archivo Recaudo", id));
        }

        /// <summary>
        /// Each case pairs the archivo field value with the folder where the handler is expected to
        /// store the image.
        /// </summary>
        [Theory]
        [InlineData("archiveDni", "archive_dni")]
        [InlineData("archiveAddress", "archive_address")]
        public void ImagenDelPreRegistroLlegaASuCarpetaYRespondeSuEnlace(string archivo, string carpeta)
        {
            // The extension field "png" is sent alongside the file. The handler answers the stored
            // name as enlace, not the sent name imagen.png.
            string enlace = (string)JObject.Parse(Subir(Sitio.Administrador("admin1"), "FileUpload1.ashx", archivo, "imagen.png", "png"))["enlace"];
            Assert.EndsWith(".png", enlace);
            // enlace is looked up directly inside the folder, so it is a bare file name rather
            // than a path.
            Assert.True(File.Exists(EnSitio(carpeta, enlace)));
        }

        /// <summary>
        /// Checks two refusals: uploads without a session save nothing, and uploads whose name or
        /// extension field is .aspx save nothing to any handler's folder.
        /// </summary>
        [Fact]
        public void SubidasSinSesionOConExtensionDeServidorNoSeGuardan()
        {
            var anonimo = Sitio.Cliente();
            string documento = Unico(".pdf"), imagen = Unico(".png");
            // Wait is used instead of Subir because the status code is not asserted here; only the
            // file system is checked.
            anonimo.PostAsync("FileUpload1.ashx", Formulario("documento", null, documento)).Wait();
            anonimo.PostAsync("FileUploadNovedad.ashx", Formulario(null, null, imagen)).Wait();
            Assert.False(File.Exists(EnSitio("documentos", documento)));
            Assert.False(File.Exists(EnSitio("novedad", imagen)));

            var admin = Sitio.Administrador("admin1");
            string pagina = Unico(".aspx"), publicacion = Unico(".png");
            // The products and archive_dni handlers choose their own stored names, so the test
            // counts .aspx files before and after instead of looking for a known name.
            int productos = Archivos("products", "*.aspx"), dni = Archivos("archive_dni", "*.aspx");
            admin.PostAsync("FileUpload1.ashx", Formulario("documento", null, pagina)).Wait();
            // The file is named dni.png, but the extension field says aspx. The later count shows
            // that the field alone is enough to refuse the upload.
            admin.PostAsync("FileUpload1.ashx", Formulario("archiveDni", "aspx", "dni.png")).Wait();
            admin.PostAsync("FileUploadNovedad.ashx", Formulario(null, null, pagina)).Wait();
            admin.PostAsync("FileUploadPublicacion.ashx", Formulario(null, null, pagina)).Wait();
            admin.PostAsync("FileUploadProduct.ashx", Formulario("products", "aspx", "foto.png")).Wait();
            // The same .aspx name sent to three different handlers must reach none of their
            // folders.
            Assert.False(File.Exists(EnSitio("documentos", pagina)) || File.Exists(EnSitio("novedad", pagina)) || File.Exists(EnSitio("publis", pagina)));
            Assert.Equal(productos, Archivos("products", "*.aspx"));
            Assert.Equal(dni, Archivos("archive_dni", "*.aspx"));
            // A .png sent to the publication handler is stored. This shows the handler accepts
            // uploads, so the missing .aspx file above comes from a refusal and not from a failing
            // handler.
            Subir(admin, "FileUploadPublicacion.ashx", null, publicacion);
            Assert.True(File.Exists(EnSitio("publis", publicacion)));
        }

        /// <summary>
        /// Checks that every part of a multi-file product upload is stored, and that EliminarImagen
        /// deletes only inside the products folder.
        /// </summary>
        [Fact]
        public void ImagenesDeProductoEnviadasJuntasSeGuardanTodasYSoloSeBorranDeSusCarpetas()
        {
            var admin = Sitio.Administrador("admin1");
            int antes = Archivos("products");
            // One request carries two file parts, frente.png and dorso.png.
            var respuesta = admin.PostAsync("FileUploadProduct.ashx", Formulario("products", "png", "frente.png", "dorso.png")).Result;
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            // Exactly two new files mean each part was stored under its own name and none replaced
            // another.
            Assert.Equal(antes + 2, Archivos("products"));
            // A single-file upload answers its stored name as enlace, which the delete calls below
            // use.
            string enlace = (string)JObject.Parse(Subir(admin, "FileUploadProduct.ashx", "products", "lado.png", "png"))["enlace"];
            Assert.True(File.Exists(EnSitio("products", enlace)));

            string banner = Unico(".png");
            Subir(admin, "FileUpload1.ashx", "banner", banner);
            Assert.False((bool)Sitio.Metodo(Sitio.Cliente(), "GestionarProductosEduca.aspx/EliminarImagen", new { imagen = enlace, direction = "products" }));
            // Asking for a banner image through direction "banners" answers false, and the next
            // check shows the banner file is still there.
            Assert.False((bool)Sitio.Metodo(admin, "GestionarProductosEduca.aspx/EliminarImagen", new { imagen = banner, direction = "banners" }));
            Assert.True(File.Exists(EnSitio("products", enlace)) && File.Exists(EnSitio("banners", banner)));
            // The same call succeeds with direction "products" for an image in that folder.
            Assert.True((bool)Sitio.Metodo(admin, "GestionarProductosEduca.aspx/EliminarImagen", new { imagen = enlace, direction = "products" }));
            Assert.False(File.Exists(EnSitio("products", enlace)));
        }

        /// <summary>
        /// Covers news entries: an image upload, then registration, update and deletion of the
        /// entry, blocked calls from an anonymous client, and deletion of the image.
        /// </summary>
        [Fact]
        public void NovedadConImagenSeListaActualizaYElimina()
        {
            var admin = Sitio.Administrador("admin1");
            const string Novedades = "Novedades.aspx/";
            string imagen = Unico(".png");
            // The news handler takes no archivo field and stores the image in the novedad folder.
            Subir(admin, "FileUploadNovedad.ashx", null, imagen);
            Assert.True(File.Exists(EnSitio("novedad", imagen)));
            // estadoNove is sent as the text "true", yet the listing reports estado as a JSON
            // boolean.
            Assert.True((bool)Sitio.Metodo(admin, Novedades + "RegistrarNovedad", new { tituloNove = "Nuevo catalogo", mensajeNove = "Ya llego", enlaceNove = "https://tienda.example", imagenNove = imagen, estadoNove = "true", fechaNove = "01/03/2027" }));
            var novedad = Sitio.Metodo(admin, Novedades + "ListaNovedad", new { }).Single(n => (string)n["imagen"] == imagen);
            // idNovedades is read as a string and passed back as idNove in the update and delete
            // calls.
            string id = (string)novedad["idNovedades"];
            Assert.True((bool)novedad["estado"]);
            var anonimo = Sitio.Cliente();
            Assert.Equal(JTokenType.Null, Sitio.Metodo(anonimo, Novedades + "ListaNovedad", new { }).Type);
            Assert.False((bool)Sitio.Metodo(anonimo, Novedades + "RegistrarNovedad", new { tituloNove = "Otra", mensajeNove = "", enlaceNove = "", imagenNove = imagen, estadoNove = "true", fechaNove = "01/03/2027" }));
            Assert.False((bool)Sitio.Metodo(anonimo, Novedades + "ActualizarNovedad", new { idNove = id, tituloNove = "Otra", mensajeNove = "", enlaceNove = "", imagenNove = imagen, estadoNove = "false", fechaNove = "01/03/2027" }));
            Assert.False((bool)Sitio.Metodo(anonimo, Novedades + "EliminarFilaNovedad", new { idNove = id }));
            Assert.False((bool)Sitio.Metodo(anonimo, Novedades + "EliminarImagen", new { imagen }));
            // Single with both the image and the original title proves the anonymous calls neither
            // added nor renamed an entry.
            Assert.Single(Sitio.Metodo(admin, Novedades + "ListaNovedad", new { }), n => (string)n["imagen"] == imagen && (string)n["titulo"] == "Nuevo catalogo");
            Assert.True(File.Exists(EnSitio("novedad", imagen)));
            Assert.True((bool)Sitio.Metodo(admin, Novedades + "ActualizarNovedad", new { idNove = id, tituloNove = "Catalogo de marzo", mensajeNove = "Ya llego", enlaceNove = "", imagenNove = imagen, estadoNove = "false", fechaNove = "02/03/2027" }));
            novedad = Sitio.Metodo(admin, Novedades + "ListaNovedad", new { }).Single(n => (string)n["idNovedades"] == id);
            // The boolean estado is joined into the text as "False", and fecha comes back as the
            // "02/03/2027" that was sent.
            Assert.Equal("Catalogo de marzo False 02/03/2027", novedad["titulo"] + " " + novedad["estado"] + " " + novedad["fecha"]);

            Assert.True((bool)Sitio.Metodo(admin, Novedades + "EliminarFilaNovedad", new { idNove = id }));
            Assert.DoesNotContain(Sitio.Metodo(admin, Novedades + "ListaNovedad", new { }), n => (string)n["idNovedades"] == id);
            // a news entry no longer there is neither updated nor deleted, and the page is told so
            Assert.False((bool)Sitio.Metodo(admin, Novedades + "ActualizarNovedad", new { idNove = id, tituloNove = "Catalogo de abril", mensajeNove = "", enlaceNove = "", imagenNove = imagen, estadoNove = "true", fechaNove = "01/04/2027" }));
            // Once the entry is gone, deleting it again answers false, as updating it does on the
            // line before.
            Assert.False((bool)Sitio.Metodo(admin, Novedades + "EliminarFilaNovedad", new { idNove = id }));
            // "../novedad/" plus the name resolves back into the novedad folder, so this is
            // accepted and the file is removed. Only paths that end up outside the folder are
            // refused.
            Assert.True((bool)Sitio.Metodo(admin, Novedades + "EliminarImagen", new { imagen = "../novedad/" + imagen }));
            Assert.False(File.Exists(EnSitio("novedad", imagen)));
        }

        /// <summary>
        /// Checks that a logistics report copies order lines from the logistics service into
        /// ReporteLogistico: per order for "PD" and for everything for "RG". Both paths write audit
        /// rows.
        /// </summary>
        [Fact]
        public void ReporteLogisticoGuardaLoQueLaLogisticaTienePorPedidoYEnGeneral()
        {
            // The logistics service's base URL is read from the UrlLogistica setting in the site's
            // Web.config. If the key is missing, Groups[1] is empty and the posts below go to a
            // relative path.
            string config = File.ReadAllText(Path.Combine(Sitio.raiz, "site", "Web.config"));
            string logistica = Regex.Match(config, "key=\"UrlLogistica\" value=\"([^\"]+)\"").Groups[1].Value;
            // idop receives two lines and otro one line, so the per-order report can be shown to
            // leave out another order's line.
            string idop = Unico(""), otro = Unico("");
            // A plain HttpClient is used because these posts go straight to the logistics
            // service's Despacho endpoint, not through the site.
            using (var cliente = new HttpClient())
            {
                foreach (var linea in new[] { new { idop, idprod = "P1", cantidad = 3 }, new { idop, idprod = "P2", cantidad = 5 }, new { idop = otro, idprod = "P1", cantidad = 7 } })
                {
                    var cuerpo = JsonConvert.SerializeObject(new { linea.idop, local = "LIMA", localorg = "LIMA", localdst = "CUSCO", idcliente = "70000001", hora = "10:00", tipodoc = "BOLETA", linea.idprod, nombre = "Colageno", linea.cantidad });
                    Assert.True(cliente.PostAsync(logistica + "Despacho", new StringContent(cuerpo, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
                }
            }
            foreach (var ajeno in new[] { Sitio.Cliente(), Sitio.Administrador("admin4") })
            {
                Assert.False((bool)Sitio.Metodo(ajeno, "ReporteLogistico.aspx/RegistroReporteLogistico", new { objDatos = new { Tipo = "PD", idop } }));
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "ReporteLogistico.aspx/ListarReporteLogistico_PD", new { }).Type);
                Assert.Equal(JTokenType.Null, Sitio.Metodo(ajeno, "ReporteLogistico.aspx/ListarReporteLogistico_RG", new { }).Type);
            }
            // No rows exist for idop before the permitted call, so the outsiders' attempts stored
            // nothing.
            Assert.Equal(0L, (long)Sitio.Sql("SELECT COUNT(*) FROM ReporteLogistico WHERE idop = '" + idop + "'"));
            var admin = Sitio.Administrador("admin1");
            Assert.True((bool)Sitio.Metodo(admin, "ReporteLogistico.aspx/RegistroReporteLogistico", new { objDatos = new { Tipo = "PD", idop } }));
            var pedido = Sitio.Metodo(admin, "ReporteLogistico.aspx/ListarReporteLogistico_PD", new { }).Where(f => (string)f["idop"] == idop).ToList();
            // Lines must come back in posting order, P1 then P2, each with the destination CUSCO
            // and the Usuario value "10000001".
            Assert.Equal(new[] { "P1 3 CUSCO 10000001", "P2 5 CUSCO 10000001" }, pedido.Select(f => f["idprod"] + " " + f["cantidad"] + " " + f["localdst"] + " " + f["Usuario"]));
            // The per-order report leaves out otro's line, which belongs to another order.
            Assert.DoesNotContain(Sitio.Metodo(admin, "ReporteLogistico.aspx/ListarReporteLogistico_PD", new { }), f => (string)f["idop"] == otro);
            // The audit detail is the ID of the last copied row, so one audit row is filed per
            // request rather than per line.
            Assert.Equal(1L, Auditoria("10000001", "Descarga Reporte Logistico", (int)pedido.Last()["ID"]));

            // Tipo "RG" is sent without an idop and brings in lines from every order.
            Assert.True((bool)Sitio.Metodo(admin, "ReporteLogistico.aspx/RegistroReporteLogistico", new { objDatos = new { Tipo = "RG" } }));
            var general = Sitio.Metodo(admin, "ReporteLogistico.aspx/ListarReporteLogistico_RG", new { });
            // cantidad is read as a double here, and otro's single line keeps its quantity of 7.
            Assert.Equal(7.0, (double)general.Single(f => (string)f["idop"] == otro)["cantidad"]);
            // Both lines of idop appear in the general listing as well.
            Assert.Equal(2, general.Count(f => (string)f["idop"] == idop));
        }

        /// <summary>
        /// Checks that Principal.aspx loads for an administrator with its form, and that the
        /// response contains no viewSwitcher markup anywhere.
        /// </summary>
        [Fact]
        public void PrincipalAbreConElSelectorDeVistaOcultoSinRutaDeCambio()
        {
            var admin = Sitio.Administrador("admin1");
            var respuesta = admin.GetAsync("Principal.aspx").Result;
            string pagina = respuesta.Content.ReadAsStringAsync().Result;
            Assert.Equal(HttpStatusCode.OK, respuesta.StatusCode);
            Assert.Contains("<form", pagina);
            Assert.DoesNotContain("viewSwitcher", pagina);
        }
    }
}
