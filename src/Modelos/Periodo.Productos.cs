/*
 * A period with its commission id, its name, and its start and end dates as strings.
 */
namespace Modelos
{
    public partial class Periodo
    {
        public int idPeriodoComision { get; set; }
        public string nombre { get; set; }
        public string fechaInicio { get; set; }
        public string fechaFin { get; set; }
    }
}
