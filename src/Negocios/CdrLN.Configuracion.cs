/*
 * Reads and edits the CDR settings tables: point-of-sale series, order date ranges, initial
 * investment, investment deductions, line percentages per CDR, hold hours per store name and
 * validation amounts. Each method opens its own connection, runs one Dapper statement with
 * parameters bound by name, and disposes it. The bool writes return true when at least one row
 * changed, and the one insert that returns an id reads it on the same connection.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    public partial class CdrLN
    {
        public List<SerieCDR> ListaSerieCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The LEFT JOIN keeps a series whose DNICDR has no Cliente row, with ApodoCDR
                // null; a DNICDR matching several Cliente rows repeats the series once per match.
                return cn.Query<SerieCDR>("SELECT s.IdSerie, s.DNICDR, c.apodo AS ApodoCDR, s.Serie FROM SerieCDR s LEFT JOIN Cliente c ON c.numeroDoc = s.DNICDR ORDER BY s.IdSerie").ToList();
            }
        }

        public bool ActualizarSeriePuntoVenta(int idSerie, string serie)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only Serie changes; false when idSerie matches no row.
                return cn.Execute("UPDATE SerieCDR SET Serie = @serie WHERE IdSerie = @idSerie", new { idSerie, serie }) > 0;
            }
        }

        public List<FechaPedidoComisionCDR> ListaFechasEvaluacionPedidoCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<FechaPedidoComisionCDR>("SELECT * FROM FechaPedidoComisionCDR ORDER BY ID_Pedido").ToList();
            }
        }

        public bool ActualizarFechasEvaluacionPedidoCDR(FechaPedidoComisionCDR fecha)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Both dates are rewritten together from the object, so a caller that means to
                // change one passes the other unchanged.
                return cn.Execute("UPDATE FechaPedidoComisionCDR SET FechaInicio = @FechaInicio, FechaFin = @FechaFin WHERE ID_Pedido = @ID_Pedido", fecha) > 0;
            }
        }

        public List<InversionCDR> ListaInversionInicialCDR()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists only rows whose IdInicial is the text '01'; the update below keys on
                // IdInversion alone and does not check IdInicial.
                return cn.Query<InversionCDR>("SELECT * FROM InversionCDR WHERE IdInicial = '01' ORDER BY IdInversion").ToList();
            }
        }

        public bool ActualizarInversionInicialCDR(InversionCDR inversion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE InversionCDR SET Monto = @Monto WHERE IdInversion = @IdInversion", inversion) > 0;
            }
        }

        public List<SustraccionInversion> ListaSustraccionInversion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<SustraccionInversion>("SELECT * FROM SustraccionInversion ORDER BY ID_sustraccion").ToList();
            }
        }

        public bool RegistroSustraccionInversion(SustraccionInversion sustraccion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // ID_sustraccion is left to the table; DNI_CDR is written only here, as the update
                // below does not change it.
                return cn.Execute("INSERT INTO SustraccionInversion (DNI_CDR, Sustraccion, Observacion) VALUES (@DNI_CDR, @Sustraccion, @Observacion)", sustraccion) > 0;
            }
        }

        public bool ActualizarSustraccionInversion(SustraccionInversion sustraccion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE SustraccionInversion SET Sustraccion = @Sustraccion, Observacion = @Observacion WHERE ID_sustraccion = @ID_sustraccion", sustraccion) > 0;
            }
        }

        public List<Modelos.Cliente.CDR> ListaCDRPorcentaje()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // GROUP BY gives one object per distinct CDRPS with only CDRPS filled; the other
                // properties keep their defaults.
                return cn.Query<Modelos.Cliente.CDR>("SELECT CDRPS FROM PorcentajeLineaCDR GROUP BY CDRPS ORDER BY CDRPS").ToList();
            }
        }

        public List<Modelos.Cliente.CDR> ListaPorcentajeLineaXCDR(string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The dniCDR argument is compared with the CDRPS column, so it takes a value as
                // ListaCDRPorcentaje returns it.
                return cn.Query<Modelos.Cliente.CDR>("SELECT * FROM PorcentajeLineaCDR WHERE CDRPS = @dniCDR ORDER BY IdLinea", new { dniCDR }).ToList();
            }
        }

        public bool ActualizarPorcentajeLineaCDR(Modelos.Cliente.CDR porcentaje)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Keyed by IdLineaCDR, not the IdLinea used to order the list above; only
                // Porcentaje changes.
                return cn.Execute("UPDATE PorcentajeLineaCDR SET Porcentaje = @Porcentaje WHERE IdLineaCDR = @IdLineaCDR", porcentaje) > 0;
            }
        }

        public List<Horas_Limite_YW> Lista_Horas_Limite_YW()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // These are the rows GetHorasLimiteYW looks up by NombreYW, or by a store's apodo,
                // to return its Horas.
                return cn.Query<Horas_Limite_YW>("SELECT * FROM Horas_Limite_YW ORDER BY Id").ToList();
            }
        }

        public string RegistrarLimiteHoras_YW(Horas_Limite_YW limite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // last_insert_rowid is read as a long on the connection that ran the insert and
                // handed back as text, so a new row 12 returns "12".
                return cn.ExecuteScalar<long>("INSERT INTO Horas_Limite_YW (NombreYW, Horas) VALUES (@NombreYW, @Horas); SELECT last_insert_rowid();", limite).ToString();
            }
        }

        public bool ActualizarLimiteHoras_YW(Horas_Limite_YW limite)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE Horas_Limite_YW SET NombreYW = @NombreYW, Horas = @Horas WHERE Id = @Id", limite) > 0;
            }
        }

        public bool EliminarLimiteHoras_YW(int id)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Once a row is deleted, GetHorasLimiteYW answers "NO EXISTE" for that name unless
                // another row still matches.
                return cn.Execute("DELETE FROM Horas_Limite_YW WHERE Id = @id", new { id }) > 0;
            }
        }

        public List<MontosValidacion> ListaMontoValidacion_YW()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Newest first by Id, unlike the other listings here, which run in ascending
                // order.
                return cn.Query<MontosValidacion>("SELECT * FROM MontosValidacion ORDER BY Id DESC").ToList();
            }
        }

        public bool Registro_Monto_Validacion_YW(double monto, string descripcion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Id is left to the table; the update below rewrites both Monto and Descripcion
                // for the given id.
                return cn.Execute("INSERT INTO MontosValidacion (Monto, Descripcion) VALUES (@monto, @descripcion)", new { monto, descripcion }) > 0;
            }
        }

        public bool Actualizar_Monto_Validacion_YW(int id, double monto, string descripcion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("UPDATE MontosValidacion SET Monto = @monto, Descripcion = @descripcion WHERE Id = @id", new { id, monto, descripcion }) > 0;
            }
        }
    }
}
