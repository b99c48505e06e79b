using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        public List<Producto> ListaMenosVendidos(string pais)
        {
            return ProductoNegocios.getInstance().ListarPorVentas(pais, false);
        }

        // The cap of an active single-use package promotion on a product over the last 30 days: Mensaje "500" when the units
        // already bought plus these pass it; CantMaxima 100 when no promotion caps the product.
        public ProductoV2.ValidacionMaximoUni_PromoUnica_Paquete Cantidad_Maxima_PromoU_Paquete(string productoPais, string idCliente, int cantidad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                int? maximo = cn.Query<int?>("SELECT Maximo_uni FROM PromoUnica_Paquete WHERE IdProductoXPais = @productoPais AND Estado = 1 ORDER BY IdPromoU DESC LIMIT 1",
                    new { productoPais }).FirstOrDefault();
                if (maximo == null) return new ProductoV2.ValidacionMaximoUni_PromoUnica_Paquete { Mensaje = "", CantMaxima = 100 };
                int comprado = CompraNegocios.UnidadesCompradas(idCliente, productoPais, DateTime.Now.AddHours(-2).AddDays(-30));
                return new ProductoV2.ValidacionMaximoUni_PromoUnica_Paquete { Mensaje = comprado + cantidad > maximo ? "500" : "", CantMaxima = maximo.Value };
            }
        }
    }
}
