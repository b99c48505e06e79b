using Dapper;
using System.Collections.Generic;
using System.Linq;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    public partial class CdrLN
    {
        private static CdrLN objCdr;

        private CdrLN() { }
        public static CdrLN getInstance()
        {
            if (objCdr == null)
            {
                objCdr = new CdrLN();
            }
            return objCdr;
        }

        public List<PERIODOCDR> ListaPeriodoCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<PERIODOCDR>("SELECT * FROM PERIODOCDR ORDER BY IdPeriodo").ToList();
            }
        }

        public int RegistroPeriodoCDR(PERIODOCDR periodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<int>("INSERT INTO PERIODOCDR (Descripcion, FechaInicio, FechaFin) VALUES (@Descripcion, @FechaInicio, @FechaFin); SELECT last_insert_rowid();", periodo);
            }
        }

        public bool ActualizarPeriodoCDR(PERIODOCDR periodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE PERIODOCDR SET Descripcion = @Descripcion, FechaInicio = @FechaInicio, FechaFin = @FechaFin WHERE IdPeriodo = @IdPeriodo", periodo) > 0;
            }
        }

        public bool RegistroInicial_CLC_CDR(int idPeriodo, string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (@idPeriodo, @dniCDR, 0, 0)", new { idPeriodo, dniCDR }) > 0;
            }
        }

        public bool RegistroInversionCDR(InversionCDR inversion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO InversionCDR (Fecha, Monto, DNICDR, IdInicial, TipoCompra) VALUES (@Fecha, @Monto, @DNICDR, @IdInicial, @TipoCompra)", inversion) > 0;
            }
        }

        public bool RegistroSeriePuntoVenta(string dniCDR, string serie)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO SerieCDR (DNICDR, Serie) VALUES (@dniCDR, @serie)", new { dniCDR, serie }) > 0;
            }
        }

        public bool RegistroPorcentajeLineaCDR(Modelos.Cliente.CDR porcentaje)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO PorcentajeLineaCDR (IdLinea, CDRPS, Porcentaje) VALUES (@IdLinea, @CDRPS, @Porcentaje)", porcentaje) > 0;
            }
        }
    }
}
