/*
 * Holds the single CdrLN instance together with the writes for CDR periods and CDR registration.
 * getInstance creates the instance on its first call and returns that same instance afterwards;
 * because the constructor is private, it is the only way to get one. The periods listed here are
 * what Periodo resolves for the sales reports. The zero row that RegistroInicial_CLC_CDR inserts
 * is the row ActualizarComisionLineaCDR later increments.
 */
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
                // Both statements run on the same connection, so last_insert_rowid returns the new
                // period's id.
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
                // Starts the CDR's row for the period at zero commission and zero credit line.
                return cn.Execute("INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (@idPeriodo, @dniCDR, 0, 0)", new { idPeriodo, dniCDR }) > 0;
            }
        }

        public bool RegistroInversionCDR(InversionCDR inversion)
        {
            // Returns false when an initial investment already exists, since the SELECT then
            // yields no row and nothing is inserted.
            using (var cn = Conexion.getInstance().Conectar())
            {
                // La inversión inicial ("01") es una por CDR; las compras ("0") se suman.
                return cn.Execute("INSERT INTO InversionCDR (Fecha, Monto, DNICDR, IdInicial, TipoCompra) SELECT @Fecha, @Monto, @DNICDR, @IdInicial, @TipoCompra " +
                    "WHERE @IdInicial <> '01' OR NOT EXISTS (SELECT 1 FROM InversionCDR WHERE DNICDR = @DNICDR AND IdInicial = '01')", inversion) > 0;
            }
        }

        public bool RegistroSeriePuntoVenta(string dniCDR, string serie)
        {
            // When the CDR already has a row and serie is empty, the WHERE of the update fails, no
            // row changes and the call returns false. ON CONFLICT (DNICDR) requires a unique index
            // on DNICDR.
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Una serie por CDR: la vacía solo la crea; una serie dada la guarda.
                return cn.Execute("INSERT INTO SerieCDR (DNICDR, Serie) VALUES (@dniCDR, @serie) ON CONFLICT (DNICDR) DO UPDATE SET Serie = excluded.Serie WHERE excluded.Serie <> ''", new { dniCDR, serie }) > 0;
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
