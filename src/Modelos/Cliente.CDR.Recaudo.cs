/*
 * Adds more nested records: commission and credit line per CDR and period, a CDR's purchase data
 * for processing, a credit-line subtraction, reversal fields, a line's CDR price and a stock
 * replenishment line. All of them are properties only; amounts are doubles, and the purchase date
 * is a DateTime.
 */
using System;

namespace Modelos
{
    public partial class Cliente
    {
        public partial class CDR
        {
            public class ComisionLineaCDR
            {
                public double Comision { get; set; }
                public double LineaCredito { get; set; }
                public int IDPeriodoCDR { get; set; }
                public string DniCDR { get; set; }
            }

            public class DatosProcesamientoComprasCDR
            {
                /// <summary>
                /// IdPedido is an int, while Reposicion keeps its product ids as strings.
                /// </summary>
                public int IdPedido { get; set; }
                public string DniCDR { get; set; }
                public string TipoCompra { get; set; }
                public string CIP { get; set; }
                public string Reference { get; set; }
                public double Monto { get; set; }
                public DateTime Fecha { get; set; }
            }

            public partial class SustraccionComisionesLC
            {
                public double Monto_LC { get; set; }
            }

            public partial class DatosCompraPE_IDOP
            {
                public string DocExtorno { get; set; }
                public string RazonExtorno { get; set; }
                public string DirExtorno { get; set; }
            }
        }
    }

    public partial class ProductoPais
    {
        public class Linea_PrecioCDR
        {
            public double PrecioCDR { get; set; }
            public string idLinea { get; set; }
        }
    }

    public partial class StockCDR
    {
        public class Reposicion
        {
            public string IdProducto { get; set; }
            public string IDPS { get; set; }
            public string IdProductoXPais { get; set; }
            /// <summary>
            /// cantidad is a whole-unit count, while precioCDR is a double price, so totals built
            /// from them carry floating-point rounding.
            /// </summary>
            public int cantidad { get; set; }
            public double precioCDR { get; set; }
        }
    }
}
