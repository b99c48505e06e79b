using Dapper;

namespace Negocios
{
    public partial class ArchivosLN
    {
        /// <summary>Keeps the voucher's file name on the CDR's order.</summary>
        public bool RegistroVoucher(int idSolicitud, string archivo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE SolicitudCDR SET Voucher = @archivo WHERE IdSolicitud = @idSolicitud", new { idSolicitud, archivo }) > 0;
            }
        }
    }
}
