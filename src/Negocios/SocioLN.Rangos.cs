/*
 * Builds the one-row qualified-lines table for a rank: the lines DatosRango asks for at that
 * IdRango, and the lines CantidadLineasCalificadas counts for the partner's idCliente in period
 * IDP.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;

namespace Negocios
{
    public partial class SocioLN
    {
        // The qualified lines a rank asks for, and those the partner has in the period.
        public List<DatosSocios.TablaCalificada> Datos_Tabla_Calificada(int idRango, int IDP, string documento)
        {
            int pedidas;
            string idCliente;
            using (var cn = Conexion.getInstance().Conectar())
            {
                // IFNULL gives 0 when the rank id is not in the table.
                pedidas = cn.ExecuteScalar<int>("SELECT IFNULL(MAX(Num_Calificada), 0) FROM DatosRango WHERE IdRango = @idRango", new { idRango });
                // The idCliente comes from the partner's PeriodoCliente row in that period, and is
                // null if it has none.
                idCliente = cn.ExecuteScalar<string>("SELECT idCliente FROM PeriodoCliente WHERE numeroDoc = @documento AND idPeriodo = @IDP", new { documento, IDP });
            }
            return new List<DatosSocios.TablaCalificada> { new DatosSocios.TablaCalificada {
                Eval_Calificada = pedidas, Eval_Obtenida = PuntosNegocios.getInstance().CantidadLineasCalificadas(idCliente, idRango, IDP) } };
        }
    }
}
