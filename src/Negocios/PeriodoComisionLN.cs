/*
 * getInstance builds the single instance on its first call and returns that same object on every
 * later call.
 */
namespace Negocios
{
    public partial class PeriodoComisionLN
    {
        private static PeriodoComisionLN objPeriodoComision;

        private PeriodoComisionLN() { }
        public static PeriodoComisionLN getInstance()
        {
            if (objPeriodoComision == null)
            {
                objPeriodoComision = new PeriodoComisionLN();
            }
            return objPeriodoComision;
        }
    }
}
