/*
 * Reads the newest PromocionUnica row with Estado = 1 and counts how many units of its product a
 * customer bought from FechaInicio onward, using CompraNegocios.
 */
using Dapper;
using Modelos;
using System;
using System.Linq;

namespace Negocios
{
    // The active single-use promotion (the latest with Estado 1).
    public partial class PromocionUnicaLN
    {
        public PromocionUnicaModel DatosPromoUnica()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // When no promotion is active, an empty model is returned instead of null, so the
                // callers below can read its fields.
                return cn.Query<PromocionUnicaModel>("SELECT * FROM PromocionUnica WHERE Estado = 1 ORDER BY IdPromo DESC LIMIT 1").FirstOrDefault() ?? new PromocionUnicaModel();
            }
        }

        public string ListaIdProductoPromoUnica()
        {
            // A missing product code is returned as "".
            return DatosPromoUnica().ProductoPais ?? "";
        }

        // Units of the promotion's product the partner bought since the promotion began.
        public int ListaEvaluarCantProductosPromocionUnica(string idCliente)
        {
            PromocionUnicaModel promo = DatosPromoUnica();
            DateTime inicio;
            // Without a promotion product there is nothing to count, so no purchase query is run.
            if (promo.ProductoPais == null) return 0;
            // FechaInicio is a string parsed with the current culture. If it does not parse, the
            // start becomes MinValue and every purchase of the product is counted.
            if (!DateTime.TryParse(promo.FechaInicio, out inicio)) inicio = DateTime.MinValue;
            return CompraNegocios.UnidadesCompradas(idCliente, promo.ProductoPais, inicio);
        }
    }
}
