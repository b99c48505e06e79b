/*
 * Adds partner fields to Cliente. It also adds nested records for pre-registration, the direct
 * partners and upline data of Compresion, and a CDR's personal data; all of them are plain
 * properties.
 */
namespace Modelos
{
    public partial class Cliente
    {
        public string CDRPremio { get; set; }
        public string CodigoPostal { get; set; }
        /// <summary>
        /// Login copies this int into Session["PreRegistro"], and
        /// ProductoV2.RetornarDatosInicio.PreRegistro has the same int type.
        /// </summary>
        public int PreRegistro { get; set; }
        public string archivo_DNI { get; set; }
        public string archivo_Direccion { get; set; }

        public class ClientePreRegistro
        {
            public string IdCliente { get; set; }
            public string IdPaquete { get; set; }
            /// <summary>
            /// CboPreregistro is a string, unlike the int PreRegistro of Cliente.
            /// </summary>
            public string CboPreregistro { get; set; }
            public string TipoCliente { get; set; }
        }

        public partial class Compresion
        {
            public class Directos
            {
                public string TipoCliente { get; set; }
                public string Documento { get; set; }
            }

            public class DocumentoUP
            {
                /// <summary>
                /// The upline, its id, the sponsor and the commission factor are all strings.
                /// </summary>
                public string Upline { get; set; }
                public string IdUpline { get; set; }
                public string Patrocinador { get; set; }
                public string FactorComision { get; set; }
            }
        }

        public partial class CDR
        {
            public partial class DatosPersonalesCDR
            {
                public string DniCDR { get; set; }
                public string Nombres { get; set; }
                public string ApellidoPat { get; set; }
                public string ApellidoMat { get; set; }
                public string Documento { get; set; }
            }
        }
    }
}
