/*
 * A country as a code and a name, both strings.
 */
namespace Modelos
{
    public partial class Pais
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
    }
}
