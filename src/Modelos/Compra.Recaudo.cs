/*
 * Adds to Compra the buyer, payment and collection fields, plus a move id, more DetalleCompra and
 * Delivery fields, a check's code and description, a deposit count, and the fields of a payment
 * notification. actualizarComisiones reads montoComision from a Compra and takes the buyer,
 * commission-factor and sponsor documents and the package as strings, which it trims. SendMailPE
 * takes the dispatch, CIP, paid date, operation number, receipt and notes as text.
 */
using System;

namespace Modelos
{
    public partial class Compra
    {
        public string IdCliente { get; set; }
        public string CodCliente { get; set; }
        public string DNICliente { get; set; }
        public string DNIFactorComision { get; set; }
        public string DNIPatrocinador { get; set; }
        public string PaqueteSocio { get; set; }
        public string NombreCliente { get; set; }
        public string DireccionCliente { get; set; }
        public string Despacho { get; set; }
        public string Ruc { get; set; }
        public string Comprobante { get; set; }
        public string DireccionRUC { get; set; }
        public string CIP { get; set; }
        public string NumOperacion { get; set; }
        public string Codigo_Tupay { get; set; }
        public string NotaPS { get; set; }
        /// <summary>
        /// When the delivery note passed to SendMailPE is null or empty, the mail leaves out its
        /// Delivery line.
        /// </summary>
        public string NotaDelivery { get; set; }
        /// <summary>
        /// actualizarComisiones picks the commission period from a DateTime payment date, while
        /// FechaPagada is already text.
        /// </summary>
        public DateTime FechaPago { get; set; }
        public string FechaPagada { get; set; }
        public DateTime FechaExpiracionRecaudo { get; set; }
        public double MontoAPagar { get; set; }
        public string TipoCompra { get; set; }
        public string idTipoCompra { get; set; }
        public string tipoCliente { get; set; }
        public int IDP { get; set; }
        public int Estado { get; set; }
        public string TipoPago { get; set; }
        public string IdopPeruShop { get; set; }
        public double PuntosTotal { get; set; }
        public double PuntosTotalPromo { get; set; }
        public double Corazones { get; set; }
        public double montoComision { get; set; }

        public class GetIdMove
        {
            public string idmove { get; set; }
        }
    }

    public partial class DetalleCompra
    {
        public string Ticket { get; set; }
        public string IdProductoPeruShop { get; set; }
        public int CantiPS { get; set; }
        public double PrecioPS { get; set; }
        public string LineaSend { get; set; }
        public string CodigoProductoDC { get; set; }
        public int Cantidad { get; set; }
    }

    public partial class Delivery
    {
        public string aditionalNote { get; set; }
    }

    /// <summary>A collection ticket's check: codigo/descripcion as the banks' replies carry them.</summary>
    public partial class ConsultaCompraBBVA
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
    }

    public partial class CountDepositID
    {
        public int Cantidad { get; set; }
        public string TipoConsulta { get; set; }
    }
}

namespace Modelos.TokenPE.Notification
{
    /// <summary>The data of PagoEfectivo's payment notification.</summary>
    public class DataE
    {
        public string cip { get; set; }
        /// <summary>
        /// paymentDate is text, so it needs parsing before it can be used as a date.
        /// </summary>
        public string paymentDate { get; set; }
        public string transactionCode { get; set; }
    }
}
