/*
 * A promotion on a product string: its id, start and end dates as text, an Estado flag and a
 * quantity.
 */
namespace Modelos
{
    public partial class PromocionUnicaModel
    {
        public int IdPromo { get; set; }
        public string ProductoPais { get; set; }
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public bool Estado { get; set; }
        public int Cantidad { get; set; }
    }
}
