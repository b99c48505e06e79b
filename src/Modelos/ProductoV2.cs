/*
 * A product with its prices, points and Corazones, plus nested classes for the rules and
 * PromoUnica promotions attached to a per-country product. Money and point figures are decimals,
 * so a sum such as 0.10 + 0.20 stays exactly 0.30. Each nested class points back to a product
 * through the string IdProductoXPais, and the rule and promotion ids (IdRegla, IdPromo, IdPromoU)
 * are ints. PromoUnica_by_TCliente and PromoUnica_by_TCompra each pair an IdPromoU with a single
 * TipoCliente or TipoCompra, while PromoUnica_Paquete carries one of each directly.
 */
namespace Modelos
{
    public partial class ProductoV2
    {
        public string IdProducto { get; set; }
        public string Linea { get; set; }
        public string UnidadMedida { get; set; }
        public string Contenido { get; set; }
        public string Descripcion { get; set; }
        public int UnidadPresentacion { get; set; }
        public string IdPresentacion { get; set; }
        public decimal PrecioUnitario { get; set; }
        public decimal Puntos { get; set; }
        public string Paquete { get; set; }
        /// <summary>
        /// A second decimal price beside PrecioUnitario; nothing here links the two values.
        /// </summary>
        public decimal precioCDR { get; set; }
        public bool Promocion { get; set; }
        /// <summary>
        /// A separate figure from Puntos; the Promocion flag sits beside it, but nothing here
        /// chooses which of the two applies.
        /// </summary>
        public decimal PuntosPromocion { get; set; }
        public string LineaCDR { get; set; }
        public decimal Corazones { get; set; }
        public string Canal { get; set; }
        public string Pais { get; set; }
        public string NombreProducto { get; set; }
        /// <summary>
        /// A string, not the ProductoPais class, despite the shared name.
        /// </summary>
        public string ProductoPais { get; set; }

        public partial class ReglasProductoVD
        {
            /// <summary>
            /// UnidadesConsultor, PeriodoConsultor and AntiguedadConsultor mirror the three
            /// Patrocinador fields. All six are ints that stay 0 until set, so 0 cannot be told
            /// apart from an absent threshold.
            /// </summary>
            public int IdRegla { get; set; }
            public string IdProductoXPais { get; set; }
            public string Pais { get; set; }
            public int UnidadesConsultor { get; set; }
            public int PeriodoConsultor { get; set; }
            public int AntiguedadConsultor { get; set; }
            public int UnidadesPatrocinador { get; set; }
            public int PeriodoPatrocinador { get; set; }
            public int AntiguedadPatrocinador { get; set; }
        }

        public partial class Regla_X_Producto
        {
            /// <summary>
            /// Pairs a rule id with a product's per-country id, name and country, using the same
            /// keys as ReglasProductoVD.
            /// </summary>
            public int IdRegla { get; set; }
            public string IdProductoXPais { get; set; }
            public string NombreProducto { get; set; }
            public string Pais { get; set; }
        }

        public partial class PromoUnica_TC
        {
            /// <summary>
            /// Has the same fields as PromoUnica_TC_X_Producto except NombreProducto.
            /// </summary>
            public int IdPromo { get; set; }
            public string IdProductoXPais { get; set; }
            public string Pais { get; set; }
            /// <summary>
            /// An int cap on units. Its default 0 is also a possible value, so nothing here tells
            /// an unset cap from a cap of zero.
            /// </summary>
            public int Maximo_uni { get; set; }
            public bool Estado { get; set; }
        }

        public partial class PromoUnica_TC_X_Producto
        {
            public int IdPromo { get; set; }
            public string IdProductoXPais { get; set; }
            public string NombreProducto { get; set; }
            public string Pais { get; set; }
            public int Maximo_uni { get; set; }
            public bool Estado { get; set; }
        }

        public partial class PromoUnica_Paquete
        {
            /// <summary>
            /// Keyed by IdPromoU rather than IdPromo, and adds Obligatorio and a single TipoCliente
            /// and TipoCompra string to Maximo_uni and Estado.
            /// </summary>
            public int IdPromoU { get; set; }
            public string IdProductoXPais { get; set; }
            public string NombreProducto { get; set; }
            public string Pais { get; set; }
            public int Maximo_uni { get; set; }
            public bool Obligatorio { get; set; }
            public bool Estado { get; set; }
            public string TipoCliente { get; set; }
            public string TipoCompra { get; set; }
        }

        public partial class PromoUnica_by_TCliente
        {
            /// <summary>
            /// IdPromoU matches PromoUnica_Paquete.IdPromoU, and each object holds one TipoCliente.
            /// </summary>
            public int IdPromoU { get; set; }
            public string TipoCliente { get; set; }
        }

        public partial class PromoUnica_by_TCompra
        {
            /// <summary>
            /// IdPromoU matches PromoUnica_Paquete.IdPromoU, and each object holds one TipoCompra.
            /// </summary>
            public int IdPromoU { get; set; }
            public string TipoCompra { get; set; }
        }
    }
}
