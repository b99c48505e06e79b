namespace Modelos
{
    /// <summary>A product line of a CDR order as the order pages send it.</summary>
    public partial class StockProductosRegistro
    {
        public string nombre { get; set; }
    }
}
