namespace Modelos
{
    // A partner's place in a network tree: its parent and its depth.
    public partial class ElementosTreeGrid
    {
        public string idCliente { get; set; }
        public string Padre { get; set; }
        public int Nivel { get; set; }
        public string TipoCliente { get; set; }
    }
}
