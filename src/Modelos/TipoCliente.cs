/*
 * Adds the client type's id and name, both strings, to TipoCliente.
 */
namespace Modelos
{
    public partial class TipoCliente
    {
        public string IdTipo { get; set; }
        public string tipo { get; set; }
    }
}
