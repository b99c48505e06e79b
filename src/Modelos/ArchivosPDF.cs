/*
 * Holds one PDF file's record: an int id, a name, its validity as text, the file and a country.
 */
namespace Modelos
{
    public partial class ArchivosPDF
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Vigencia { get; set; }
        public string Archivo { get; set; }
        public string Pais { get; set; }
    }
}
