/*
 * A product with its code and IdProdPeruShop, name, package, line, unit price, points, promotion
 * points, Corazones, photo and weight. Its numeric figures are doubles, unlike the decimals in
 * ProductoV2.
 */
namespace Modelos
{
    public partial class Producto
    {
        public string Codigo { get; set; }
        public string IdProdPeruShop { get; set; }
        public string NombreProducto { get; set; }
        public string idPaquete { get; set; }
        public string Linea { get; set; }
        public double PrecioUnitario { get; set; }
        public double Puntos { get; set; }
        public double PuntosPromocion { get; set; }
        public double Corazones { get; set; }
        public string Foto { get; set; }
        public double Peso { get; set; }
    }
}
