/*
 * A package as an id and a name, both strings.
 */
namespace Modelos
{
    public partial class PaqueteNatura
    {
        public string idPaquete { get; set; }
        public string nombrePaquete { get; set; }
    }
}
