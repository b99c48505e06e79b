/*
 * Adds to Compra its amounts, stock and deposit dates, promotion and gift counts and the card
 * processor's reply fields. It nests the new-CIP buyer and QR payment records. DetalleCompra gains
 * a line name, price and subtotal and an editable copy of the purchase header, Cliente gains the
 * call-centre customer record, and DatosPagoEfectivo holds a purchase's CIP with its creation and
 * expiry dates. All of these are plain properties with no logic.
 */
using System;

namespace Modelos
{
    // Sales administration (ReporteCompras, PedidoCallCenter, GestionarPedidosQR): what a purchase is registered,
    // listed and edited with.
    public partial class Compra
    {
        public int Cantidad { get; set; }
        public double MontoTotal { get; set; }
        public DateTime FechaStock { get; set; }
        public DateTime FechaDeposito { get; set; }
        public double DepositoTotal { get; set; }
        public double DepositoFraccionado { get; set; }
        /// <summary>
        /// montoComisionCI is a separate double from montoComision, which is declared in the other
        /// part of Compra.
        /// </summary>
        public double montoComisionCI { get; set; }
        public string IdPromo { get; set; }
        public int cantPromo { get; set; }
        public int cantRegalo { get; set; }
        public double puntosGastados { get; set; }
        public string IdPago { get; set; }
        /// <summary>
        /// The card reply fields, from Transaction_Date through ACTION_DESCRIPTION, are all
        /// strings, so AMOUNT needs parsing before it can be compared with MontoTotal.
        /// </summary>
        public string Transaction_Date { get; set; }
        public string Merchant { get; set; }
        public string Id_Unico { get; set; }
        public string Transaction_ID { get; set; }
        public string CardS { get; set; }
        public string Aauthorization_Code { get; set; }
        public string AMOUNT { get; set; }
        public string CURRENCY { get; set; }
        public string BRAND { get; set; }
        public string STATUSS { get; set; }
        public string ACTION_DESCRIPTION { get; set; }
        public string PaquetePosterior { get; set; }
        public string IdProductoPais { get; set; }

        /// <summary>The buyer of a purchase waiting for a new PagoEfectivo CIP, and what it has to pay.</summary>
        public class NuevoCIP
        {
            /// <summary>
            /// MontoAPagar is a decimal here, while Compra.MontoAPagar is a double.
            /// </summary>
            public decimal MontoAPagar { get; set; }
            public string Correo { get; set; }
            public string IdCliente { get; set; }
            public string Nombres { get; set; }
            public string Apellidos { get; set; }
            public string Documento { get; set; }
        }

        /// <summary>The QR payment of a purchase (table DatosQR).</summary>
        public class DetalleQR
        {
            public string Ticket { get; set; }
            public string Celular { get; set; }
            public string NumOperacion { get; set; }
            public double Monto { get; set; }
            public DateTime FechaPago { get; set; }
        }
    }

    public partial class DetalleCompra
    {
        public string NombreProducto { get; set; }
        public double PrecioUnitario { get; set; }
        public double SubTotal { get; set; }

        // A purchase's header as the administrator edits it, and the values of the edit's combos.
        public string TicketCOM { get; set; }
        /// <summary>
        /// The header amounts are doubles and its date FechaCOM is text, unlike Compra's DateTime
        /// dates.
        /// </summary>
        public double MontoPagarCOM { get; set; }
        public double MontoComisionCOM { get; set; }
        public double PuntosTotalCOM { get; set; }
        public double MontoTotalCOM { get; set; }
        public string FechaCOM { get; set; }
        public int CantidadCOM { get; set; }
        public string IdopCOM { get; set; }
        /// <summary>
        /// idTipoCompra, idTipoPago and idDespacho are string ids, while idEstado is an int like
        /// Compra.Estado.
        /// </summary>
        public string idTipoCompra { get; set; }
        public string nombreTipoCom { get; set; }
        public string idTipoPago { get; set; }
        public int idEstado { get; set; }
        public string idDespacho { get; set; }
    }

    public partial class Cliente
    {
        /// <summary>The customer of a call-centre order (table DatosPedidoCall); MontoCompra is its purchase's amount.</summary>
        public class DatosDeliveryCall
        {
            public string Ticket { get; set; }
            public string Nombres { get; set; }
            public string Apellidos { get; set; }
            public string Celular { get; set; }
            public string Correo { get; set; }
            public string Tipo_Documento { get; set; }
            public string Documento { get; set; }
            public string Direccion { get; set; }
            public string Referencia { get; set; }
            /// <summary>
            /// Latitud and Longitud are strings, so any use of them as coordinates must parse them
            /// first.
            /// </summary>
            public string Latitud { get; set; }
            public string Longitud { get; set; }
            public string Doc_Comprobante { get; set; }
            public string Tipo_Comprobante { get; set; }
            public string Tipo_Pago { get; set; }
            /// <summary>
            /// MontoCompra is a double amount, unlike the decimal MontoAPagar of NuevoCIP.
            /// </summary>
            public double MontoCompra { get; set; }
        }
    }

    /// <summary>A purchase's PagoEfectivo CIP (table DatosPagoEfectivo).</summary>
    public class DatosPagoEfectivo
    {
        public string Ticket { get; set; }
        public string IdCliente { get; set; }
        public DateTime FechaCreacion { get; set; }
        /// <summary>
        /// FechaExpiracion is a DateTime, so expiry can be compared directly with the current time.
        /// </summary>
        public DateTime FechaExpiracion { get; set; }
        public string CIP { get; set; }
        public double Monto { get; set; }
        /// <summary>
        /// CodeStatus is text, so its possible values come from the stored data.
        /// </summary>
        public string CodeStatus { get; set; }
    }
}
