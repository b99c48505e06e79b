/*
 * Recomputes PuntosPromocion for every product with Promocion = 1 from its Puntos. The two public
 * methods apply a multiplier or a divisor through one shared UPDATE.
 */
using Dapper;

namespace Negocios
{
    // Promotion points of the products in promotion: their points multiplied or divided.
    public partial class ProductoLN
    {
        private static void PuntosPromocion(string operacion, int valor)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Multiplying by 1.0 makes SQLite use real arithmetic, so division keeps the
                // fraction: Puntos 25 divided by 2 gives 12.5, not 12.
                cn.Execute("UPDATE Producto SET PuntosPromocion = Puntos * 1.0 " + operacion + " @valor WHERE Promocion = 1", new { valor });
            }
        }

        public void Factor_X_PuntosPromocion(int factor)
        {
            PuntosPromocion("*", factor);
        }

        public void Divisor_PuntosPromocion(int divisor)
        {
            PuntosPromocion("/", divisor);
        }
    }
}
