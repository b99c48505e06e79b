/*
 * A cart line: the product's own data (codes, name, photo, line, package, price, points, Corazones
 * and weight), plus Cantidad, cantidadPeruShop and the subtotals of money, points and Corazones.
 * Nothing here computes SubTotal or the other subtotals from Cantidad, so code that changes a
 * quantity must also set them again.
 */
namespace Modelos
{
    public partial class ProductoCarrito
    {
        public string Codigo { get; set; }
        public string CodigoValidar { get; set; }
        public string IdProdPeruShop { get; set; }
        public string NombreProducto { get; set; }
        public string Foto { get; set; }
        public string Linea { get; set; }
        /// <summary>
        /// The price as text beside the double PrecioUnitario; the two are separate fields and
        /// nothing keeps them equal.
        /// </summary>
        public string precioStr { get; set; }
        public string idPaquete { get; set; }
        public int Cantidad { get; set; }
        public int cantidadPeruShop { get; set; }
        public double PrecioUnitario { get; set; }
        public double Corazones { get; set; }
        public double Puntos { get; set; }
        public double PuntosPromocion { get; set; }
        public double SubTotal { get; set; }
        public double SubTotalNeto { get; set; }
        public double montoSend { get; set; }
        public double SubTotalCorazones { get; set; }
        public double SubTotalPuntos { get; set; }
        public double SubTotalPuntosPromocion { get; set; }
        public double Peso { get; set; }
    }
}
