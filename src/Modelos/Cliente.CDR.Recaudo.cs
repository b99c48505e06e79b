using System;

namespace Modelos
{
    public partial class Cliente
    {
        public partial class CDR
        {
            public partial class DatosPersonalesCDR
            {
                public string Direccion { get; set; }
                public string IdPS { get; set; }
            }

            public class ComisionLineaCDR
            {
                public double Comision { get; set; }
                public double LineaCredito { get; set; }
                public int IDPeriodoCDR { get; set; }
                public string DniCDR { get; set; }
            }

            public partial class DatosPagoEfectivoCDR
            {
                public int IdDatos { get; set; }
                public string DniCDR { get; set; }
            }

            public class DatosProcesamientoComprasCDR
            {
                public int IdPedido { get; set; }
                public string DniCDR { get; set; }
                public string TipoCompra { get; set; }
                public string CIP { get; set; }
                public string Reference { get; set; }
                public double Monto { get; set; }
                public DateTime Fecha { get; set; }
            }

            public class DatosCompraPE_IDOP
            {
                public string Direccion { get; set; }
                public string IdPeruShop { get; set; }
                public string FechaPedido { get; set; }
                public string DocExtorno { get; set; }
                public string RazonExtorno { get; set; }
                public string DirExtorno { get; set; }
            }

            public class LimiteSD
            {
                public bool Estado { get; set; }
                public double Limite { get; set; }
            }

            public class SustraccionComisionesLC
            {
                public int IdPeriodo { get; set; }
                public int IdPedido { get; set; }
                public string DniCDR { get; set; }
                public DateTime Fecha { get; set; }
                public double Monto_General { get; set; }
                public string Concepto { get; set; }
                public string Descripcion { get; set; }
                public double Monto_LC { get; set; }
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
        public int IdSolicitud { get; set; }

        public class Reposicion
        {
            public string IdProducto { get; set; }
            public string IDPS { get; set; }
            public string IdProductoXPais { get; set; }
            public int cantidad { get; set; }
            public double precioCDR { get; set; }
        }
    }
}
