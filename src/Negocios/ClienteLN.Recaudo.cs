using Dapper;

namespace Negocios
{
    public partial class ClienteLN
    {
        private static string Texto(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<string>(sql, parametros) ?? "";
            }
        }

        // The partner's package as purchases note it: "Afiliación: " and its name.
        public string ObtenerPaqueteSocio(string documento)
        {
            return "Afiliación: " + Texto("SELECT p._Packete FROM Cliente c JOIN Packete p ON p.IdPackete = c.IdPackete WHERE c.numeroDoc = @documento", new { documento });
        }

        // Who earns the commission on the partner's purchases in the period ("" at the top of the network).
        public string ListarFactorComision(string documento, int idPeriodo)
        {
            string factor = Texto("SELECT factorComision FROM PeriodoCliente WHERE numeroDoc = @documento AND idPeriodo = @idPeriodo", new { documento, idPeriodo }).Trim();
            return factor == documento ? "" : factor;
        }

        // The partner whose direct sale the customer's purchase is: its sponsor, in the period.
        public string ListarUpline_VentaDirecta(string documento, int idPeriodo)
        {
            return Texto("SELECT patrocinador FROM PeriodoCliente WHERE numeroDoc = @documento AND idPeriodo = @idPeriodo", new { documento, idPeriodo }).Trim();
        }

        // A paid purchase takes a pre-registered partner out of pre-registration; the package it bought becomes its own.
        public void ActualizarDescuentoYPreregistro(string idCliente, string idTipoCompra)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("UPDATE Cliente SET PreRegistro = 0 WHERE idCliente = @idCliente", new { idCliente });
            }
        }

        // An upgrade purchase moves the partner to the package the purchase names, from the payment's date; a shop purchase (types 30, 41-43) leaves it.
        public void ActualizarDescuentoUpgrade(string idCliente, string idTipoCompra)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("UPDATE Cliente SET IdPackete = (SELECT IdPackete FROM Packete WHERE Codigo = @idTipoCompra), Packete = @idTipoCompra, FechaPackete = @fecha " +
                    "WHERE idCliente = @idCliente AND @idTipoCompra NOT IN ('30', '41', '42', '43') AND EXISTS (SELECT 1 FROM Packete WHERE Codigo = @idTipoCompra)",
                    new { idCliente, idTipoCompra, fecha = System.DateTime.Now.AddHours(-2).ToString("dd/MM/yyyy") });
            }
        }
    }
}
