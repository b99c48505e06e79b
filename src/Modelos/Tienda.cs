/*
 * Plain request and reply shapes for the store: cart replies, unit limits, product evaluation
 * input, delivery-cost input, combo and minimum-purchase amounts, discounts per purchase type,
 * stock replies, hourly counts and payment types. Several are nested in ProductoV2, Cliente or
 * Compra and are named through them, such as ProductoV2.RetornarDatosCarrito. None holds logic;
 * amounts are mostly double while some totals, quantities and ids are strings, so callers convert
 * them.
 */
using System.Collections.Generic;

namespace Modelos
{
    public partial class ProductoV2
    {
        public class AgregarCarrito
        {
            public string CantidadExistente { get; set; }
            public bool Estado { get; set; }
        }

        public partial class RetornarDatosCarrito
        {
            public string Mensaje { get; set; }
            /// <summary>
            /// Total is a string beside the double Monto, so the two can differ in form and only
            /// Monto is ready for arithmetic.
            /// </summary>
            public string Total { get; set; }
            public double Monto { get; set; }
            public double Puntos { get; set; }
            public double PuntosPromo { get; set; }
            public double PrecioDelivery { get; set; }
            /// <summary>
            /// EditTypePurchase is a flag carried with TypePurchase; they default to false and null
            /// when a reply sets neither.
            /// </summary>
            public bool EditTypePurchase { get; set; }
            public string TypePurchase { get; set; }
        }

        public class ValidacionMaximoUni_PromoUnica_Paquete
        {
            public string Mensaje { get; set; }
            public int CantMaxima { get; set; }
        }

        public class LstEvalProductos
        {
            public string val1 { get; set; }
            public string idCliente { get; set; }
            public string tipoCliente { get; set; }
            public string tipoCompra { get; set; }
        }
    }

    public partial class Cliente
    {
        public class Data_For_Delivery_Calculation
        {
            public double peso { get; set; }
            public string departamento { get; set; }
            public string provincia { get; set; }
            public string distrito { get; set; }
            public string direccion { get; set; }
        }

        public class RetornarDatosCombo
        {
            public double MontoPago { get; set; }
            public string IdPaquete { get; set; }
        }
    }

    public partial class Compra
    {
        public class MinimoCompra
        {
            public double puntaje { get; set; }
            public double monto { get; set; }
        }
    }

    public partial class Packete
    {
        public string Descuento { get; set; }
    }

    public partial class PaqueteNatura
    {
        public string idProductoGeneral { get; set; }
        public int cantidadGeneral { get; set; }
    }

    public class UserDiscount
    {
        /// <summary>
        /// Spelled TyePurchase, unlike TypePurchase in RetornarDatosCarrito; anything that binds or
        /// serializes by name must use this exact spelling.
        /// </summary>
        public string TyePurchase { get; set; }
        public double Discount { get; set; }
    }

    public class ResponseStock
    {
        /// <summary>
        /// Productos is null until assigned, so readers check it before iterating.
        /// </summary>
        public List<string> Productos { get; set; }
        public bool Stock { get; set; }
        public string Establecimiento { get; set; }
    }

    public class HoraCantidad
    {
        public string fecha { get; set; }
        public int cantidad { get; set; }
    }

    public class TipoPago
    {
        public string idPago { get; set; }
        public string descripcion { get; set; }
    }
}
