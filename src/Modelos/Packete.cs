/*
 * A package's code, its name (_Packete) and its discount date, all as strings.
 */
namespace Modelos
{
    public partial class Packete
    {
        public string Codigo { get; set; }
        public string _Packete { get; set; }
        public string fechaDescuento { get; set; }
    }
}
