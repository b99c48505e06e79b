/*
 * Two lookups on a client: its store country, found by identity document, and whether it has
 * accepted the CDR terms.
 */
using Dapper;

namespace Negocios
{
    public partial class ClienteLN
    {
        public string ObtenerPais_By_Documento(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Null when no client has the document.
                return cn.ExecuteScalar<string>("SELECT paisTienda FROM Cliente WHERE numeroDoc = @documento", new { documento });
            }
        }

        /// <summary>"EXISTE" when the CDR accepted the Yachai Wasi terms, else "NO EXISTE".</summary>
        public string ValidarAprobacionTerminosCDR(string idCliente)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<long>("SELECT COUNT(*) FROM AprobacionTerminosCDR WHERE IdCliente = @idCliente", new { idCliente }) > 0 ? "EXISTE" : "NO EXISTE";
            }
        }
    }
}
