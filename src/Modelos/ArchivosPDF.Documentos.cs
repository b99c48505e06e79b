/*
 * Holds plain property records nested in ArchivosPDF: banner images, information and marketing
 * documents, popup images and collection files. Each has an int id and a name, and three of them
 * carry a country in Pais.
 */
namespace Modelos
{
    public partial class ArchivosPDF
    {
        public class ImagenesBanners
        {
            public int Id { get; set; }
            public string Nombre { get; set; }
            public string Imagen { get; set; }
            public string Pais { get; set; }
        }

        public class DocumentosInformacion
        {
            public int Id { get; set; }
            public string Nombre { get; set; }
            public string Archivo { get; set; }
            public string TipoArchivo { get; set; }
            public string Codigo { get; set; }
            public string Pais { get; set; }
        }

        public class DocumentosMarketing
        {
            public int Id { get; set; }
            public string Nombre { get; set; }
            public string Url { get; set; }
            public string Archivo { get; set; }
            public string Pais { get; set; }
        }

        public class ImagenesPopup
        {
            public int Id { get; set; }
            public string Nombre { get; set; }
            public string Imagen { get; set; }
            /// <summary>
            /// Estado is a bool here, unlike the int Estado that Compra keeps.
            /// </summary>
            public bool Estado { get; set; }
        }

        public class ArchivosRecaudo
        {
            public int ID { get; set; }
            public string Banco { get; set; }
            public string NombreArchivo { get; set; }
            /// <summary>
            /// Fecha is kept as text, not as a DateTime, so sorting or comparing dates needs
            /// parsing first.
            /// </summary>
            public string Fecha { get; set; }
            public string Accion { get; set; }
        }
    }
}
