namespace Modelos
{
    public partial class Cliente
    {
        // The partner's qualified volume and rank in a points period, and the rank it goes for next.
        public double VQ { get; set; }
        public string rango { get; set; }
        public int idRango { get; set; }
        public string rangoProximo { get; set; }
        public double VQProximo { get; set; }
    }
}
