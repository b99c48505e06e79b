/*
 * Keeps one lazily created instance of the class, which getInstance builds on first call; the
 * private constructor stops other code from creating more.
 */
namespace Negocios
{
    public partial class PacketeNegocios
    {
        private static PacketeNegocios objPackete;

        private PacketeNegocios() { }
        public static PacketeNegocios getInstance()
        {
            if (objPackete == null)
            {
                objPackete = new PacketeNegocios();
            }
            return objPackete;
        }
    }
}
