/*
 * Adds a presentation's id and name, both as strings, to CombosProducto.
 */
namespace Modelos
{
    public partial class CombosProducto
    {
        public string idPresentacion { get; set; }
        public string nombrePresentacion { get; set; }
    }
}
