/*
 * Reads the detail rows of a bundle through one lazily created instance. getInstance builds that
 * instance on first call and returns the same object afterwards.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PaqueteLN
    {
        private static PaqueteLN objPaquete;

        private PaqueteLN() { }
        public static PaqueteLN getInstance()
        {
            if (objPaquete == null)
            {
                objPaquete = new PaqueteLN();
            }
            return objPaquete;
        }

        // The products (IdProducto) and units inside a bundle.
        public List<PaqueteNatura> ListaPaqueteByCodigoPeru(string idPaquete)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // idPaquete must match exactly, so an unknown bundle gives an empty list rather
                // than null. Each row holds a general product id and its count.
                return cn.Query<PaqueteNatura>("SELECT idPaquete, idProductoGeneral, cantidadGeneral FROM PaqueteNaturaDetalle WHERE idPaquete = @idPaquete", new { idPaquete }).ToList();
            }
        }
    }
}
