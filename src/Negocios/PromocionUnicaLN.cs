/*
 * Keeps the single PromocionUnicaLN instance and provides reading and writing of PromocionUnica
 * rows. Reads either list every row or look only at rows with Estado = 1, where the newest IdPromo
 * counts as the current one. Writes report whether a row was affected.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class PromocionUnicaLN
    {
        private static PromocionUnicaLN objPromocionUnica;

        private PromocionUnicaLN() { }
        /// <summary>
        /// The instance is created lazily, on the first call.
        /// </summary>
        public static PromocionUnicaLN getInstance()
        {
            if (objPromocionUnica == null)
            {
                objPromocionUnica = new PromocionUnicaLN();
            }
            return objPromocionUnica;
        }

        public List<PromocionUnicaModel> ListarPromocion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists every promotion, active or not, ordered by IdPromo.
                return cn.Query<PromocionUnicaModel>("SELECT * FROM PromocionUnica ORDER BY IdPromo").ToList();
            }
        }

        public int ListaCantPromoUnica()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Nothing here limits active promotions to one, so the count can exceed 1.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM PromocionUnica WHERE Estado = 1");
            }
        }

        public string ListarCodigoPromoActiva()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // With no active promotion the scalar is null, and Convert.ToString turns it into
                // "". Otherwise it returns the newest active IdPromo as text.
                return Convert.ToString(cn.ExecuteScalar("SELECT IdPromo FROM PromocionUnica WHERE Estado = 1 ORDER BY IdPromo DESC LIMIT 1"));
            }
        }

        public bool RegistroPromoUnica(PromocionUnicaModel promo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // IdPromo is not inserted, so the database assigns it. Returns true when a row was
                // inserted.
                return cn.Execute("INSERT INTO PromocionUnica (ProductoPais, FechaInicio, FechaFin, Estado, Cantidad) VALUES (@ProductoPais, @FechaInicio, @FechaFin, @Estado, @Cantidad)", promo) > 0;
            }
        }

        public bool ActualizarPromocionUnica(PromocionUnicaModel promo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns false when no row has the object's IdPromo.
                return cn.Execute("UPDATE PromocionUnica SET ProductoPais = @ProductoPais, FechaInicio = @FechaInicio, FechaFin = @FechaFin, Estado = @Estado, Cantidad = @Cantidad WHERE IdPromo = @IdPromo", promo) > 0;
            }
        }
    }
}
