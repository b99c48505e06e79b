namespace Modelos
{
    /// <summary>A product line of a CDR order as the order pages send it.</summary>
    public partial class StockProductosRegistro
    {
        public string codigo { get; set; }
        public string PS { get; set; }
        public string nombre { get; set; }
        public string cantidad { get; set; }
        public string idProductoPais { get; set; }
        public double subTotal { get; set; }
    }
}
