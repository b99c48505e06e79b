/*
 * A product in one country: its per-country id, the product and shop ids, name, photo, country and
 * a Prod_Promo flag.
 */
namespace Modelos
{
    public partial class ProductoPais
    {
        public string IdProductoxPais { get; set; }
        public string IdProducto { get; set; }
        public string Nombre { get; set; }
        public string IdProductoPeruShop { get; set; }
        public string Foto { get; set; }
        public string Pais { get; set; }
        public bool Prod_Promo { get; set; }
    }
}
