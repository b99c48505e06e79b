using Dapper;

namespace Negocios
{
    public partial class PuntosNegocios
    {
        // A purchase changed the partner's points: its rank in the period is to be calculated again (CalculoIndividualRango).
        public void RegistrarDatosRangoIndividual(string documento, int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("INSERT OR IGNORE INTO DatosRangoIndividual (Documento, IdPeriodo) VALUES (@documento, @idPeriodo)", new { documento, idPeriodo });
            }
        }
    }
}
