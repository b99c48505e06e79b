/*
 * The parameterless constructor leaves every amount at 0 and both strings null, so the object can
 * also be filled one property at a time. The full constructor sets all eleven properties in the
 * order of its parameters. Nothing here ties SubTotal, Retencion and Total together; the caller
 * passes each one already computed.
 */
namespace Modelos
{
    // A partner's commissions so far in the open commission period.
    public partial class MomentaneoComi
    {
        public string Documento { get; set; }
        public string Periodo { get; set; }
        public double Unilevel { get; set; }
        public double Afiliacion { get; set; }
        public double Bronce { get; set; }
        public double Mercadeo { get; set; }
        public double Escolaridad { get; set; }
        public double Bonos { get; set; }
        public double SubTotal { get; set; }
        public double Retencion { get; set; }
        public double Total { get; set; }

        public MomentaneoComi() { }

        /// <summary>
        /// Nine of the arguments are doubles in a row, so swapping two of them, such as mercadeo
        /// and escolaridad, still compiles and silently files an amount under the wrong bonus.
        /// </summary>
        public MomentaneoComi(string documento, string periodo, double unilevel, double afiliacion, double bronce, double mercadeo,
            double escolaridad, double bonos, double subTotal, double retencion, double total)
        {
            Documento = documento;
            Periodo = periodo;
            Unilevel = unilevel;
            Afiliacion = afiliacion;
            Bronce = bronce;
            Mercadeo = mercadeo;
            Escolaridad = escolaridad;
            Bonos = bonos;
            SubTotal = subTotal;
            Retencion = retencion;
            Total = total;
        }
    }
}
