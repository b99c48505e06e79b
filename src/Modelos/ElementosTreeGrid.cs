namespace Modelos
{
    /// <summary>A partner of a network as the network grids and reports show it in a period.</summary>
    public partial class ElementosTreeGrid
    {
        public int IDRANGO { get; set; }
        public string Documento { get; set; }
        public string LastName { get; set; }
        public double PP { get; set; }
        public double VIP { get; set; }
        public double VP { get; set; }
        public double VR { get; set; }
        public double VG { get; set; }
        public double VQ { get; set; }
        public string Rango { get; set; }
        public string MAXIMORANGO { get; set; }
        public string Fecha { get; set; }
        public string Telefono { get; set; }
        public string Pais { get; set; }
    }
}
