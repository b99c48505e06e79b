/*
 * Holds a customer's main record, in which every value is a string except IdPackete, plus the CDR
 * part with its period and investment records. Login fills Session from idCliente, numeroDoc,
 * tipoCliente, Packete, paisTienda, correo, the name fields, apodo, ruc and imagen, and names the
 * sign-in cookie after usuario. Acceso walks patrocinador up the sponsor chain and compares
 * numeroDoc with the document held in the session.
 */
namespace Modelos
{
    public partial class Cliente
    {
        public string idCliente { get; set; }
        /// <summary>
        /// Acceso trims this value before comparing it, so stored padding does not block a match.
        /// </summary>
        public string numeroDoc { get; set; }
        public string usuario { get; set; }
        public string clave { get; set; }
        public string nombre { get; set; }
        public string apellidoPat { get; set; }
        public string apellidoMat { get; set; }
        public string apodo { get; set; }
        public string fechaNac { get; set; }
        public string sexo { get; set; }
        public string tipoDoc { get; set; }
        public string correo { get; set; }
        public string telefono { get; set; }
        public string celular { get; set; }
        public string pais { get; set; }
        public string departamento { get; set; }
        public string provincia { get; set; }
        public string ditrito { get; set; }
        public string direccion { get; set; }
        public string referencia { get; set; }
        public string nroCtaDetraccion { get; set; }
        public string ruc { get; set; }
        public string nombreBanco { get; set; }
        public string nroCtaDeposito { get; set; }
        public string nroCtaInterbancaria { get; set; }
        /// <summary>
        /// Acceso compares this value exactly, as text, with codes such as "07" and with lists of
        /// types.
        /// </summary>
        public string tipoCliente { get; set; }
        /// <summary>
        /// EnLaRed looks this value up with DNIEXISTE and follows at most 50 sponsors before it
        /// returns false.
        /// </summary>
        public string patrocinador { get; set; }
        public string upline { get; set; }
        public string tipoEstablecimiento { get; set; }
        public string imagen { get; set; }
        public string FechaRegistro { get; set; }
        public string IdPeruShop { get; set; }
        public int IdPackete { get; set; }
        /// <summary>
        /// Login stores this string in Session["PacketeSocio"], while IdPackete keeps the package
        /// as an int.
        /// </summary>
        public string Packete { get; set; }
        public string FechaPackete { get; set; }
        public string factorComision { get; set; }
        public string paisTienda { get; set; }
        public string Ubigeo { get; set; }

        public partial class CDR
        {
            public int IdLineaCDR { get; set; }
            public string IdLinea { get; set; }
            public string CDRPS { get; set; }
            public double Porcentaje { get; set; }

            public class PERIODOCDR
            {
                public int IdPeriodo { get; set; }
                public string Descripcion { get; set; }
                public string FechaInicio { get; set; }
                public string FechaFin { get; set; }
            }

            public class InversionCDR
            {
                public int IdInversion { get; set; }
                public System.DateTime Fecha { get; set; }
                /// <summary>
                /// Monto is a decimal here, while Compra's amounts are doubles, so moving values
                /// between them needs a conversion.
                /// </summary>
                public decimal Monto { get; set; }
                public string DNICDR { get; set; }
                public string IdInicial { get; set; }
                public int TipoCompra { get; set; }
            }
        }
    }
}
