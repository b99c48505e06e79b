/*
 * Holds a product line's id and name, both as strings.
 */
namespace Modelos
{
    public partial class CombosProducto
    {
        public string idLinea { get; set; }
        public string nombreLinea { get; set; }
    }
}
