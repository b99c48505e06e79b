/*
 * A news item with a title, a message, a link, an image, a boolean estado and a date stored as a
 * string.
 */
namespace Modelos
{
    public class Novedad
    {
        public string idNovedades { get; set; }
        public string titulo { get; set; }
        public string mensaje { get; set; }
        public string enlace { get; set; }
        public string imagen { get; set; }
        public bool estado { get; set; }
        public string fecha { get; set; }
    }
}
