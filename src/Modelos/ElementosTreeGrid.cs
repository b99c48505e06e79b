namespace Modelos
{
    // A partner in a network tree: its parent, its depth (Nivel), its points and rank in the period.
    public partial class ElementosTreeGrid
    {
        public string idCliente { get; set; }
        public string Documento { get; set; }
        public string Padre { get; set; }
        public int Nivel { get; set; }
        public int IDRANGO { get; set; }
        public string LastName { get; set; }
        public string TipoCliente { get; set; }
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
