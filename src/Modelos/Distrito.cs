/*
 * A district with its code, its name and its province's code.
 */
namespace Modelos
{
    public partial class Distrito
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string CodigoProvincia { get; set; }
    }
}
