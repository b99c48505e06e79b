/*
 * One type holds both a period's identity and one partner's amounts in that period. The amounts
 * are five NIVEL figures, COMAFI beside AFI1 to AFI5, and COMBRONCE, COMMERCADEO and
 * COMESCOLARIDAD, all doubles. Dates stay strings. Fields that a given source does not set keep
 * their defaults, 0 or null, so a zero amount cannot be told apart from a missing one.
 */
namespace Modelos
{
    // A commission period, or a partner's commissions in one (columns of PeriodoComisionCliente).
    public partial class PeriodoComision
    {
        public int idPeriodoComision { get; set; }
        public string nombre { get; set; }
        public string fechaInicio { get; set; }
        public string fechaFin { get; set; }
        public string Pais { get; set; }
        public string numeroDoc { get; set; }
        public double NIVEL1 { get; set; }
        public double NIVEL2 { get; set; }
        public double NIVEL3 { get; set; }
        public double NIVEL4 { get; set; }
        public double NIVEL5 { get; set; }
        public double COMAFI { get; set; }
        public double AFI1 { get; set; }
        public double AFI2 { get; set; }
        public double AFI3 { get; set; }
        public double AFI4 { get; set; }
        public double AFI5 { get; set; }
        public double COMBRONCE { get; set; }
        public double COMMERCADEO { get; set; }
        public double COMESCOLARIDAD { get; set; }
    }
}
