namespace Modelos
{
    /// <summary>A partner of the network ranked by the points it bought in a period.</summary>
    public partial class TopVentas
    {
        public string numeroDoc { get; set; }
        public string Nombres { get; set; }
        public decimal Puntos { get; set; }
    }
}
