/*
 * Adds an integer idPeriodo to Periodo, beside idPeriodoComision.
 */
namespace Modelos
{
    public partial class Periodo
    {
        public int idPeriodo { get; set; }
    }
}
