/*
 * Adds IdProductoPeruShop and Foto to ProductoV2, both as strings.
 */
namespace Modelos
{
    public partial class ProductoV2
    {
        public string IdProductoPeruShop { get; set; }
        public string Foto { get; set; }
    }
}
