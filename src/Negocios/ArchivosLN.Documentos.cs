/*
 * Reads and writes the rows behind banner images, information and marketing documents, pop-ups,
 * prize and promotion PDFs and collection files. All methods but RegistroArchivosRecaudo go
 * through Listar or Ejecutar, which open a connection from Conexion for each call and dispose it,
 * binding @ parameters by name from an anonymous object or a model. Writes report success as at
 * least one affected row; RegistroArchivosRecaudo keeps its own connection because it must read
 * the new row's id back.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;
using static Modelos.ArchivosPDF;

namespace Negocios
{
    public partial class ArchivosLN
    {
        /// <summary>
        /// Dapper's Query buffers every row by default, so ToList completes before the using block
        /// disposes the connection; parametros stays null for the unfiltered listings, which then
        /// send no parameters.
        /// </summary>
        private static List<T> Listar<T>(string sql, object parametros = null)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<T>(sql, parametros).ToList();
            }
        }

        /// <summary>
        /// Returns the affected row count; callers turn it into a bool with &gt; 0, so an update or
        /// delete whose Id matches nothing returns false rather than throwing.
        /// </summary>
        private static int Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros);
            }
        }

        public List<ImagenesBanners> ListarImagenesBanners()
        {
            return Listar<ImagenesBanners>("SELECT * FROM ImagenesBanners ORDER BY Id");
        }

        public bool RegistroImagenBanner(ImagenesBanners datos)
        {
            // Dapper binds @Nombre, @Imagen and @Pais from the model's properties by name; Id is
            // left out so the table assigns it.
            return Ejecutar("INSERT INTO ImagenesBanners (Nombre, Imagen, Pais) VALUES (@Nombre, @Imagen, @Pais)", datos) > 0;
        }

        public bool ActualizarImagenBanner(ImagenesBanners datos)
        {
            // Writes all three columns for the given Id, so a property left null on datos clears
            // that column.
            return Ejecutar("UPDATE ImagenesBanners SET Nombre = @Nombre, Imagen = @Imagen, Pais = @Pais WHERE Id = @Id", datos) > 0;
        }

        public bool EliminarImagenBanner(int id)
        {
            return Ejecutar("DELETE FROM ImagenesBanners WHERE Id = @id", new { id }) > 0;
        }

        public List<DocumentosInformacion> ListarDocumentosInformacion()
        {
            return Listar<DocumentosInformacion>("SELECT * FROM DocumentosInformacion ORDER BY Id");
        }

        public bool RegistroDocumentosInformacion(string nombre, string archivo, string tipoArchivo, string codigo, string pais)
        {
            return Ejecutar("INSERT INTO DocumentosInformacion (Nombre, Archivo, TipoArchivo, Codigo, Pais) VALUES (@nombre, @archivo, @tipoArchivo, @codigo, @pais)",
                new { nombre, archivo, tipoArchivo, codigo, pais }) > 0;
        }

        /// <summary>
        /// Here id comes fifth, between codigo and pais, unlike the model-based updates that read
        /// Id from the object.
        /// </summary>
        public bool ActualizarDocumentosInformacion(string nombre, string archivo, string tipoArchivo, string codigo, int id, string pais)
        {
            return Ejecutar("UPDATE DocumentosInformacion SET Nombre = @nombre, Archivo = @archivo, TipoArchivo = @tipoArchivo, Codigo = @codigo, Pais = @pais WHERE Id = @id",
                new { nombre, archivo, tipoArchivo, codigo, id, pais }) > 0;
        }

        public bool EliminarDocumentosInformacion(int id)
        {
            return Ejecutar("DELETE FROM DocumentosInformacion WHERE Id = @id", new { id }) > 0;
        }

        public List<DocumentosMarketing> ListarDocumentosMarketing()
        {
            return Listar<DocumentosMarketing>("SELECT * FROM DocumentosMarketing ORDER BY Id");
        }

        /// <summary>
        /// Filters by Id yet returns a list: one row when the Id exists, an empty list when it does
        /// not.
        /// </summary>
        public List<DocumentosMarketing> ListarDetallesDocumentosMarketing(int id)
        {
            return Listar<DocumentosMarketing>("SELECT * FROM DocumentosMarketing WHERE Id = @id", new { id });
        }

        public bool RegistroDocumentosMarketing(DocumentosMarketing datos)
        {
            return Ejecutar("INSERT INTO DocumentosMarketing (Nombre, Url, Archivo, Pais) VALUES (@Nombre, @Url, @Archivo, @Pais)", datos) > 0;
        }

        public bool ActualizarDocumentosMarketing(DocumentosMarketing datos)
        {
            return Ejecutar("UPDATE DocumentosMarketing SET Nombre = @Nombre, Url = @Url, Archivo = @Archivo, Pais = @Pais WHERE Id = @Id", datos) > 0;
        }

        public bool EliminarDocumentosMarketing(int id)
        {
            return Ejecutar("DELETE FROM DocumentosMarketing WHERE Id = @id", new { id }) > 0;
        }

        public List<ImagenesPopup> ListarPopup()
        {
            // Lists pop-ups whatever their Estado; GetPopupActivo picks only the newest with
            // Estado = 1.
            return Listar<ImagenesPopup>("SELECT * FROM Popup ORDER BY Id");
        }

        public bool RegistroPopup(ImagenesPopup datos)
        {
            return Ejecutar("INSERT INTO Popup (Nombre, Imagen, Estado) VALUES (@Nombre, @Imagen, @Estado)", datos) > 0;
        }

        public bool ActualizarPopup(ImagenesPopup datos)
        {
            return Ejecutar("UPDATE Popup SET Nombre = @Nombre, Imagen = @Imagen, Estado = @Estado WHERE Id = @Id", datos) > 0;
        }

        /// <summary>
        /// Prize and promotion PDFs share the ArchivosPDF shape and differ only in table, PremioPDF
        /// here and PromocionPDF below.
        /// </summary>
        public List<ArchivosPDF> ListarPremiosPDF()
        {
            return Listar<ArchivosPDF>("SELECT * FROM PremioPDF ORDER BY Id");
        }

        /// <summary>
        /// vigencia is stored as the text given; nothing here parses it.
        /// </summary>
        public bool RegistroPremioPDF(string nombre, string vigencia, string archivo, string pais)
        {
            return Ejecutar("INSERT INTO PremioPDF (Nombre, Vigencia, Archivo, Pais) VALUES (@nombre, @vigencia, @archivo, @pais)", new { nombre, vigencia, archivo, pais }) > 0;
        }

        /// <summary>
        /// Rewrites all four columns for the given Id; an Id with no row gives false.
        /// </summary>
        public bool ActualizarPremioPDF(string nombre, string vigencia, string archivo, int id, string pais)
        {
            return Ejecutar("UPDATE PremioPDF SET Nombre = @nombre, Vigencia = @vigencia, Archivo = @archivo, Pais = @pais WHERE Id = @id",
                new { nombre, vigencia, archivo, id, pais }) > 0;
        }

        public List<ArchivosPDF> ListarPromocionesPDF()
        {
            return Listar<ArchivosPDF>("SELECT * FROM PromocionPDF ORDER BY Id");
        }

        public bool RegistroPromocionPDF(string nombre, string vigencia, string archivo, string pais)
        {
            return Ejecutar("INSERT INTO PromocionPDF (Nombre, Vigencia, Archivo, Pais) VALUES (@nombre, @vigencia, @archivo, @pais)", new { nombre, vigencia, archivo, pais }) > 0;
        }

        public bool ActualizarPromocionPDF(string nombre, string vigencia, string archivo, int id, string pais)
        {
            return Ejecutar("UPDATE PromocionPDF SET Nombre = @nombre, Vigencia = @vigencia, Archivo = @archivo, Pais = @pais WHERE Id = @id",
                new { nombre, vigencia, archivo, id, pais }) > 0;
        }

        public List<ArchivosRecaudo> ListarArchivosRecaudo()
        {
            return Listar<ArchivosRecaudo>("SELECT * FROM ArchivosRecaudo ORDER BY ID");
        }

        /// <summary>Keeps the uploaded collection file's row; objDatos.ID takes the new row's id (the page audits it).</summary>
        public bool RegistroArchivosRecaudo(ArchivosRecaudo datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The insert and last_insert_rowid run on the same connection because SQLite keeps
                // that id per connection; read from a fresh connection, as Ejecutar would open, it
                // would come back as 0.
                datos.ID = cn.ExecuteScalar<int>("INSERT INTO ArchivosRecaudo (Banco, NombreArchivo, Fecha, Accion) VALUES (@Banco, @NombreArchivo, @Fecha, @Accion); " +
                    "SELECT last_insert_rowid();", datos);
                return datos.ID > 0;
            }
        }

        public bool EliminarArchivoRecaudo(int id)
        {
            return Ejecutar("DELETE FROM ArchivosRecaudo WHERE ID = @id", new { id }) > 0;
        }
    }
}
