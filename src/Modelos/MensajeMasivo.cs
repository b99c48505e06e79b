namespace Modelos
{
    /// <summary>A pending SMS of the mass mailing: the number it goes to and its text.</summary>
    public partial class MensajeMasivo
    {
        public int IdMensaje { get; set; }
        public string Numero { get; set; }
        public string Mensaje { get; set; }
    }
}
