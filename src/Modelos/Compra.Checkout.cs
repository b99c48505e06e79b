/*
 * Gathers checkout records: a delivery address built through its constructor, a message on
 * Horas_Limite_YW, an affiliation result, and the cart and start totals of ProductoV2. It also
 * holds a card payment's display data with its product list.
 */
using System;
using System.Collections.Generic;

namespace Modelos
{
    public partial class Compra
    {
        /// <summary>The address a delivery purchase is sent to.</summary>
        public class DirectionDelivery
        {
            /// <summary>
            /// Declaring this constructor removes the parameterless one, so every DirectionDelivery
            /// needs its ticket, reference and address, in that order.
            /// </summary>
            public DirectionDelivery(string ticket, string referencia, string direccion)
            {
                Ticket = ticket;
                Referencia = referencia;
                Direccion = direccion;
            }

            public string Ticket { get; set; }
            public string Referencia { get; set; }
            public string Direccion { get; set; }
        }
    }

    public partial class Cliente
    {
        public partial class CDR
        {
            public partial class Horas_Limite_YW
            {
                public string Msg { get; set; }
            }
        }

        public class RetornarDatosAfiliacion
        {
            public string Mensaje { get; set; }
            /// <summary>
            /// Estado reports success as a bool, alongside the text in Mensaje.
            /// </summary>
            public bool Estado { get; set; }
            public string IdCliente { get; set; }
        }
    }

    public partial class ProductoV2
    {
        public partial class RetornarDatosCarrito
        {
            /// <summary>
            /// The product and points subtotals are strings, while SubTotalConDelivery is a double,
            /// so adding to them needs parsing.
            /// </summary>
            public string SubTotalProd { get; set; }
            public string SubTotalPunt { get; set; }
            public double SubTotalConDelivery { get; set; }
            public string AccionPromocion { get; set; }
            public string ProductoAccion { get; set; }
            public string CantidadMaximaAccion { get; set; }
            public string URL { get; set; }
        }

        public class RetornarDatosInicio
        {
            public string RUC { get; set; }
            public double montoTotalPagar { get; set; }
            public double puntosTotal { get; set; }
            /// <summary>
            /// PreRegistro has the same int type as Cliente.PreRegistro.
            /// </summary>
            public int PreRegistro { get; set; }
        }
    }

    /// <summary>A card payment's purchase as CompraVisaNet shows it.</summary>
    public class DatosPedidosVisaNet
    {
        public string Despacho { get; set; }
        public string Telefono { get; set; }
        public string Direccion { get; set; }
        public string IdPedido { get; set; }
        public string NumTarjeta { get; set; }
        public string FechaHora { get; set; }
        public string Importe { get; set; }
        public string TarjetaHabiente { get; set; }
        public string CodigoAccion { get; set; }
        /// <summary>
        /// Productos has no initializer, so it is null until it is set.
        /// </summary>
        public List<ListProductos> Productos { get; set; }

        public class ListProductos
        {
            public string Descripcion { get; set; }
        }
    }
}
