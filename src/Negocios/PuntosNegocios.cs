/*
 * Holds one shared PuntosNegocios, created on the first getInstance call; the private constructor
 * keeps any other instance from being made.
 */
namespace Negocios
{
    public partial class PuntosNegocios
    {
        private static PuntosNegocios objPuntos;

        private PuntosNegocios() { }
        public static PuntosNegocios getInstance()
        {
            if (objPuntos == null)
            {
                objPuntos = new PuntosNegocios();
            }
            return objPuntos;
        }
    }
}
