using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // The shop's reads of purchases (Compra.Estado: 1 waiting for payment, 2 paid) and its price tables.
    public partial class CompraNegocios
    {
        // [start, end) of the points period that holds today (Now-2h, as the site counts), or of one 'atras' periods before it.
        internal static DateTime[] RangoPeriodo(int atras, out int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                DateTime hoy = DateTime.Now.AddHours(-2).Date;
                var periodos = cn.Query<Periodo>("SELECT idPeriodo, fechaInicio, fechaFin FROM Periodo ORDER BY idPeriodo").ToList();
                Func<string, DateTime> fecha = PeriodoLN.Fecha;
                int actual = periodos.FindIndex(p => fecha(p.fechaInicio) <= hoy && fecha(p.fechaFin) >= hoy) - atras;
                if (actual < 0 || actual >= periodos.Count)
                {
                    idPeriodo = 0;
                    return new[] { hoy, hoy };
                }
                idPeriodo = periodos[actual].idPeriodo;
                return new[] { fecha(periodos[actual].fechaInicio), fecha(periodos[actual].fechaFin).AddDays(1) };
            }
        }

        // Sum of a column of the partner's paid purchases between two dates.
        internal static double SumaPagada(string columna, string idCliente, DateTime desde, DateTime hasta)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<double>("SELECT IFNULL(SUM(" + columna + "), 0) FROM Compra WHERE IdCliente = @idCliente AND Estado = 2 AND FechaPago >= @desde AND FechaPago < @hasta",
                    new { idCliente, desde, hasta });
            }
        }

        internal static double PuntosPeriodo(string idCliente)
        {
            DateTime[] rango = RangoPeriodo(0, out _);
            return SumaPagada("PuntosTotal", idCliente, rango[0], rango[1]);
        }

        // Units of a product (IdProductoxPais) in the partner's purchases, paid or waiting, since a date.
        internal static int UnidadesCompradas(string idCliente, string codigo, DateTime desde)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("SELECT IFNULL(SUM(d.Cantidad), 0) FROM DetalleCompra d JOIN Compra c ON c.Ticket = d.Ticket " +
                    "WHERE c.IdCliente = @idCliente AND c.Estado IN (1, 2) AND d.CodigoProductoDC = @codigo AND c.FechaPago >= @desde", new { idCliente, codigo, desde });
            }
        }

        public List<TipoPago> ListaTipoPago()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<TipoPago>("SELECT idPago, descripcion FROM TipoPago ORDER BY idPago").ToList();
            }
        }

        // The most specific rate for the address (district, then province, then department); 0 where none applies.
        public double GetPriceDeliveryVD(Cliente.Data_For_Delivery_Calculation datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                var tarifa = cn.Query<(double baseP, double kilo)>("SELECT PrecioBase, PrecioKilo FROM PrecioDelivery WHERE Departamento = @departamento " +
                    "AND Provincia IN ('', @provincia) AND Distrito IN ('', @distrito) ORDER BY LENGTH(Distrito) DESC, LENGTH(Provincia) DESC LIMIT 1",
                    new { departamento = datos.departamento ?? "", provincia = datos.provincia ?? "", distrito = datos.distrito ?? "" }).ToList();
                return tarifa.Count == 0 ? 0 : Math.Round(tarifa[0].baseP + tarifa[0].kilo * datos.peso, 2);
            }
        }

        public List<Compra.MinimoCompra> MontoMinimoCompra(string packete)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Compra.MinimoCompra>("SELECT puntaje, monto FROM MinimoCompra WHERE Packete IN (@packete, '') ORDER BY Packete = '' LIMIT 1",
                    new { packete = packete ?? "" }).ToList();
            }
        }

        // Direct-sale partners (package 29): what they paid in the period of 'fecha' must reach package 29's minimum, where one is set.
        public string MontoMinimoVD(DateTime fecha, string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                double? minimo = cn.Query<double?>("SELECT monto FROM MinimoCompra WHERE Packete = '29'").FirstOrDefault();
                DateTime[] rango = RangoPeriodo(0, out _);
                if (minimo == null || SumaPagada("MontoAPagar", idCliente, rango[0], rango[1]) >= minimo) return "";
                return "Como socio de venta directa debes comprar S/." + minimo + " en el periodo";
            }
        }

        // Direct-sale discount for what the partner paid in the period plus this cart.
        public double MontoPorcentajeVD(DateTime fecha, string idCliente, double subTotal)
        {
            DateTime[] rango = RangoPeriodo(0, out _);
            double monto = subTotal + SumaPagada("MontoAPagar", idCliente, rango[0], rango[1]);
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<double>("SELECT Porcentaje FROM PorcentajeVD WHERE MontoMinimo <= @monto ORDER BY MontoMinimo DESC LIMIT 1", new { monto }).FirstOrDefault();
            }
        }

        // 1 when the partner paid S/150 or more in the two periods before this one.
        public int ValidarSegurido_ComprasXperiodo(string idCliente)
        {
            DateTime[] anterior = RangoPeriodo(1, out _), antepasado = RangoPeriodo(2, out _);
            return SumaPagada("MontoAPagar", idCliente, antepasado[0], anterior[1]) >= 150 ? 1 : 0;
        }

        private static int ComprasConProducto(string idCliente, string codigo, int estado)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("SELECT COUNT(DISTINCT c.Ticket) FROM Compra c JOIN DetalleCompra d ON d.Ticket = c.Ticket WHERE c.IdCliente = @idCliente AND c.Estado = @estado AND d.CodigoProductoDC = @codigo",
                    new { idCliente, codigo, estado });
            }
        }

        public int CantidadPendienteSeguros(string idCliente)
        {
            return ComprasConProducto(idCliente, "PP00704", 1);
        }

        public int CantidadRealizadasSeguros(string idCliente)
        {
            return ComprasConProducto(idCliente, "PP00704", 2);
        }

        // Points the partner paid for in this period, which count towards the points promotions.
        public double PuntosDisponiblesBD2(string idCliente, int idPromo)
        {
            return PuntosPeriodo(idCliente);
        }

        // Units of the promotion's product the partner already bought in this period.
        public int UnidadesProductoPromoBD2(string idCliente, string productoPais, int idPromo)
        {
            return UnidadesCompradas(idCliente, productoPais, RangoPeriodo(0, out _)[0]);
        }

        // The oldest purchase still waiting for payment that holds this product (IdProductoPeruShop): when it took the stock and how many units; fecha "0" when none.
        public List<HoraCantidad> ObtenerHoraCompraStock(string idPS)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                var reserva = cn.Query<(DateTime fecha, long cantidad)>("SELECT c.FechaStock, SUM(d.Cantidad) FROM Compra c JOIN DetalleCompra d ON d.Ticket = c.Ticket " +
                    "WHERE c.Estado = 1 AND d.IdProductoPeruShop = @idPS GROUP BY c.Ticket ORDER BY c.FechaStock LIMIT 1", new { idPS }).ToList();
                return new List<HoraCantidad> { reserva.Count == 0 ? new HoraCantidad { fecha = "0" } : new HoraCantidad { fecha = reserva[0].fecha.ToString("dd/MM/yyyy HH:mm:ss"), cantidad = (int)reserva[0].cantidad } };
            }
        }

        public string cantidadTotalStock(string idPS)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("SELECT IFNULL(SUM(d.Cantidad), 0) FROM Compra c JOIN DetalleCompra d ON d.Ticket = c.Ticket WHERE c.Estado = 1 AND d.IdProductoPeruShop = @idPS",
                    new { idPS }).ToString();
            }
        }
    }
}
