/*
 * A purchase as this class declares it: just the Ticket string.
 */
namespace Modelos
{
    public partial class Compra
    {
        public string Ticket { get; set; }
    }
}
