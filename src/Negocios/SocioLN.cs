/*
 * Keeps one SocioLN, made on the first getInstance call and returned by every later call.
 */
namespace Negocios
{
    public partial class SocioLN
    {
        private static SocioLN objSocio;

        private SocioLN() { }
        public static SocioLN getInstance()
        {
            if (objSocio == null)
            {
                objSocio = new SocioLN();
            }
            return objSocio;
        }
    }
}
