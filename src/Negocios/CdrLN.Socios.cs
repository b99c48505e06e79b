/*
 * Registers a CDR's personal data and its spending limit, each with a single INSERT, returning
 * true when a row was written. ListaDatosPersonalesCDR and ListaLimite_DNICDR read these rows
 * back.
 */
using Dapper;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    public partial class CdrLN
    {
        public bool RegistrarDatosPersonalesCDR(DatosPersonalesCDR datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO DatosPersonalesCDR (DniCDR, Nombres, ApellidoPat, ApellidoMat, Documento) " +
                    "VALUES (@DniCDR, @Nombres, @ApellidoPat, @ApellidoMat, @Documento)", datos) > 0;
            }
        }

        public bool RegistroLimiteSD(string dniCDR, double limite, bool estado)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO LimiteSD (DNICDR, Limite, Estado) VALUES (@dniCDR, @limite, @estado)", new { dniCDR, limite, estado }) > 0;
            }
        }
    }
}
