/*
 * Keeps a single CompraNegocios, created on the first getInstance call because the constructor is
 * private.
 */
namespace Negocios
{
    public partial class CompraNegocios
    {
        private static CompraNegocios objCompra;

        private CompraNegocios() { }
        public static CompraNegocios getInstance()
        {
            if (objCompra == null)
            {
                objCompra = new CompraNegocios();
            }
            return objCompra;
        }
    }
}
