/*
 * Data shapes for CDR orders and stock. The StockCDR part adds a request's id, dates, payment
 * type, amount, state, IDOP, approval date, PDF and voucher fields, plus two small nested request
 * and reply types. The other classes carry a product line for registration, quantities per
 * product, day limits, and nested Cliente.CDR shapes for addresses, commission deductions, cash
 * payments, best sellers, top clients, active days, purchase types and the SD limit. Every
 * property is a plain auto-property with no logic, so any check on these values happens where they
 * are filled.
 */
namespace Modelos
{
    public partial class StockCDR
    {
        public string NombreProducto { get; set; }
        public int IdSolicitud { get; set; }
        /// <summary>
        /// FechaSolicitud and FechaAprobacion are strings, unlike the DateTime fields of the
        /// Cliente.CDR shapes below, so any formatting or parsing is up to whoever fills or reads
        /// them.
        /// </summary>
        public string FechaSolicitud { get; set; }
        public string TipoPago { get; set; }
        public double Monto { get; set; }
        public string Estado { get; set; }
        public string IDOP { get; set; }
        public string FechaAprobacion { get; set; }
        public string PDF { get; set; }
        public string Voucher { get; set; }

        public class RequestValidacion
        {
            /// <summary>
            /// Nested in StockCDR, so it is named StockCDR.RequestValidacion; it pairs the
            /// pendientes flag with montoValidacion, which start as false and 0.
            /// </summary>
            public bool pendientes { get; set; }
            public double montoValidacion { get; set; }
        }

        public class CodigoRespuesta
        {
            /// <summary>
            /// Pairs a numeric code with a text message; codigo defaults to 0 and mensaje to null
            /// until set.
            /// </summary>
            public int codigo { get; set; }
            public string mensaje { get; set; }
        }
    }

    public partial class StockProductosRegistro
    {
        public string codigo { get; set; }
        public string PS { get; set; }
        public string nombre { get; set; }
        public string imgP { get; set; }
        /// <summary>
        /// cantidad and subTotal are strings while precio is a double, so any sum or product over
        /// them needs a parse first, and a non-numeric string fails only at that point.
        /// </summary>
        public string cantidad { get; set; }
        public string idProductoPais { get; set; }
        public bool controlStock { get; set; }
        public bool prodPromo { get; set; }
        public string subTotal { get; set; }
        public double precio { get; set; }
    }

    public class ProductosCantidad
    {
        /// <summary>
        /// The quantity travels as a string here too, paired with IDPPS.
        /// </summary>
        public string cantidad { get; set; }
        public string IDPPS { get; set; }
    }

    public class LimiteDias
    {
        public int idLimite { get; set; }
        public string Descripcion { get; set; }
        public int numeroDias { get; set; }
    }

    public partial class Cliente
    {
        public partial class CDR
        {
            public partial class DatosPersonalesCDR
            {
                public string Direccion { get; set; }
                public string IdPS { get; set; }
            }

            public partial class DatosCompraPE_IDOP
            {
                public string Direccion { get; set; }
                public string IdPeruShop { get; set; }
                public string FechaPedido { get; set; }
            }

            public partial class SustraccionComisionesLC
            {
                public int IdSustraccion { get; set; }
                public int IdPeriodo { get; set; }
                public int IdPedido { get; set; }
                public string DniCDR { get; set; }
                public System.DateTime Fecha { get; set; }
                public double Monto_General { get; set; }
                public string Concepto { get; set; }
                public string Descripcion { get; set; }
            }

            public class DatosPagoEfectivoCDR
            {
                public int IdDatos { get; set; }
                public string DniCDR { get; set; }
                /// <summary>
                /// FechaCreacion and FechaExpiracion are DateTime values; Pagado is a separate flag
                /// from the CodeStatus text, and nothing in this class keeps the two consistent.
                /// </summary>
                public System.DateTime FechaCreacion { get; set; }
                public System.DateTime FechaExpiracion { get; set; }
                public string CIP { get; set; }
                public double Monto { get; set; }
                public string CodeStatus { get; set; }
                public bool Pagado { get; set; }
            }

            /// <summary>A Tupay deposit of a CDR order.</summary>
            public class DatosTupayCDR : DatosTupay
            {
            }

            public class ProdMasVendidos_YW
            {
                public string IDProducto { get; set; }
                public string NombreProducto { get; set; }
                public int Cantidad { get; set; }
                public double Monto { get; set; }
            }

            public class Top50Clientes
            {
                public string Documento { get; set; }
                public string Nombres { get; set; }
                public int Pedidos { get; set; }
                public double Monto { get; set; }
            }

            public class DiasActivosCDR
            {
                public int IDDias { get; set; }
            }

            public class TipoCompraCDR
            {
                public int IDTipoCompra { get; set; }
                public string Descripcion { get; set; }
            }

            public class LimiteSD
            {
                public string DNICDR { get; set; }
                public double Limite { get; set; }
                public bool Estado { get; set; }
            }
        }
    }
}
