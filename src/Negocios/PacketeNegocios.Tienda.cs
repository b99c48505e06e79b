/*
 * Works out a partner's shop discount. UpdateUserDiscount stores the partner's current-period
 * points in DescuentoSocio. GetUserDiscounts adds the cart's points to that stored figure and
 * picks the discounted package it reaches. Until UpdateUserDiscount has run in a period, only the
 * cart counts.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Negocios
{
    // Purchase types of the shop: the packages with a discount (Packete.Descuento) reached from their points (Packete.Puntos).
    public partial class PacketeNegocios
    {
        public List<Packete> NewListPackages()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Packages without a Descuento are left out, and the rest run from the lowest
                // points threshold up.
                return cn.Query<Packete>("SELECT Codigo, _Packete, Descuento FROM Packete WHERE Descuento IS NOT NULL ORDER BY Puntos").ToList();
            }
        }

        public List<Packete> ListarPackete(string packeteSocio, string tipoCliente, string pais, int preRegistro)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Packete>("SELECT Codigo, _Packete, Descuento FROM Packete ORDER BY Codigo").ToList();
            }
        }

        public List<Packete> ListarPacketes_Calculo(string packeteSocio, string tipoCliente)
        {
            // Passes empty pais and zero preRegistro to ListarPackete.
            return ListarPackete(packeteSocio, tipoCliente, "", 0);
        }

        // Keeps the points the partner paid for in the current period.
        public void UpdateUserDiscount(string idCliente)
        {
            CompraNegocios.RangoPeriodo(0, out int idPeriodo);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // INSERT OR REPLACE overwrites a row that clashes on a unique key instead of
                // failing.
                cn.Execute("INSERT OR REPLACE INTO DescuentoSocio (idCliente, idPeriodo, Puntos) VALUES (@idCliente, @idPeriodo, @puntos)",
                    new { idCliente, idPeriodo, puntos = CompraNegocios.PuntosPeriodo(idCliente) });
            }
        }

        // The package that the cart's points plus those kept for this period reach.
        public UserDiscount GetUserDiscounts(double puntos, string idCliente)
        {
            CompraNegocios.RangoPeriodo(0, out int idPeriodo);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Nothing stored gives 0; for example, 120 stored plus 80 in the cart makes 200.
                double total = puntos + cn.Query<double>("SELECT Puntos FROM DescuentoSocio WHERE idCliente = @idCliente AND idPeriodo = @idPeriodo", new { idCliente, idPeriodo }).FirstOrDefault();
                // Picks the largest threshold not above the total: with thresholds 100 and 250 and
                // a total of 200, the 100 package wins.
                Packete packete = cn.Query<Packete>("SELECT _Packete, Descuento FROM Packete WHERE Descuento IS NOT NULL AND Puntos <= @total ORDER BY Puntos DESC LIMIT 1", new { total }).FirstOrDefault();
                // Below every threshold the answer is an empty type with zero discount.
                return packete == null ? new UserDiscount { TyePurchase = "", Discount = 0 }
                    : new UserDiscount { TyePurchase = packete._Packete, Discount = Convert.ToDouble(packete.Descuento, CultureInfo.InvariantCulture) };
            }
        }

        public bool IsPendingAfiliationPurchase(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // True if any purchase of the client has Estado 1 and a TipoCompra starting
                // "Afiliaci"; SQLite's LIKE ignores ASCII case.
                return cn.ExecuteScalar<int>("SELECT COUNT(*) FROM Compra WHERE IdCliente = @idCliente AND Estado = 1 AND TipoCompra LIKE 'Afiliaci%'", new { idCliente }) > 0;
            }
        }
    }
}
