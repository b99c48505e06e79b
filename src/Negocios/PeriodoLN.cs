namespace Negocios
{
    public partial class PeriodoLN
    {
        private static PeriodoLN objPeriodo;

        private PeriodoLN() { }
        public static PeriodoLN getInstance()
        {
            // Built on the first call and shared afterwards; the private constructor allows no
            // other.
            if (objPeriodo == null)
            {
                objPeriodo = new PeriodoLN();
            }
            return objPeriodo;
        }
    }
}
