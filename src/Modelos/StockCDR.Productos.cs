/*
 * Adds product fields to StockCDR, so one object can carry a product's stock line, with an integer
 * Cantidad, next to the order fields of its other parts.
 */
namespace Modelos
{
    public partial class StockCDR
    {
        public string IDProducto { get; set; }
        public string IDPS { get; set; }
        public string Imagen { get; set; }
        public int Cantidad { get; set; }
        public string IDProductoXPais { get; set; }
        public bool ControlStock { get; set; }
        public bool ProdPromo { get; set; }
    }
}
