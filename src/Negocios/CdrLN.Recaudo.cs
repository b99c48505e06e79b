using Dapper;
using System;
using System.Collections.Generic;
using System.Linq;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    public partial class CdrLN
    {
        private static List<T> Lista<T>(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<T>(sql, parametros).ToList();
            }
        }

        private static int Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros);
            }
        }

        // The CDR that runs a store (its IdPeruShop).
        public string ObtenerDniCDR_By_IDPSCDR(string idPeruShop)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<string>("SELECT numeroDoc FROM Cliente WHERE IdPeruShop = @idPeruShop AND tipoCliente = '07'", new { idPeruShop }) ?? "";
            }
        }

        // Adds a purchase's commission and credit line to the CDR's row of the CDR period.
        public bool ActualizarComisionLineaCDR(ComisionLineaCDR comision)
        {
            if (Ejecutar("UPDATE ComisionLineaCDR SET Comision = Comision + @Comision, LineaCredito = LineaCredito + @LineaCredito WHERE IDPeriodoCDR = @IDPeriodoCDR AND DniCDR = @DniCDR", comision) > 0)
                return true;
            return Ejecutar("INSERT INTO ComisionLineaCDR (IDPeriodoCDR, DniCDR, Comision, LineaCredito) VALUES (@IDPeriodoCDR, @DniCDR, @Comision, @LineaCredito)", comision) > 0;
        }

        public bool ActualizarComisionLineaCDRLista(List<ComisionLineaCDR> comisiones)
        {
            return comisiones.All(ActualizarComisionLineaCDR);
        }

        // The CDR's commissions and credit line over all periods (one row).
        public List<ComisionLineaCDR> ListaComisionLineaByCDR(string dniCDR)
        {
            return Lista<ComisionLineaCDR>("SELECT @dniCDR AS DniCDR, IFNULL(SUM(Comision), 0) AS Comision, IFNULL(SUM(LineaCredito), 0) AS LineaCredito FROM ComisionLineaCDR WHERE DniCDR = @dniCDR", new { dniCDR });
        }

        // What the CDR already spent of its credit line (one row).
        public List<SustraccionComisionesLC> ListaSustraccionComisionLineaByCDR(string dniCDR)
        {
            return Lista<SustraccionComisionesLC>("SELECT @dniCDR AS DniCDR, IFNULL(SUM(Monto_General), 0) AS Monto_General, IFNULL(SUM(Monto_General), 0) AS Monto_LC FROM SustraccionComisionesLC WHERE DniCDR = @dniCDR", new { dniCDR });
        }

        // PagoEfectivo notified the payment of a CDR order.
        public bool ActualizarDatosCompraPE_CDR(int idSolicitud, string fechaPagada, string numOperacion)
        {
            return Ejecutar("UPDATE DatosPagoEfectivoCDR SET Pagado = 1 WHERE IdDatos = @idSolicitud", new { idSolicitud }) > 0;
        }

        private const string DatosProcesamiento = "SELECT s.IdSolicitud AS IdPedido, s.DNICDR AS DniCDR, s.TipoPago AS TipoCompra, s.Monto, s.Fecha";

        // The paid CDR orders not yet sent to the order web service: through PagoEfectivo, through Tupay.
        public List<DatosProcesamientoComprasCDR> ListaDatosProcesamientoComprasCDR()
        {
            return Lista<DatosProcesamientoComprasCDR>(DatosProcesamiento + ", d.CIP FROM SolicitudCDR s JOIN DatosPagoEfectivoCDR d ON d.IdDatos = s.IdSolicitud " +
                "WHERE d.Pagado = 1 AND IFNULL(s.IDOP, '') = ''", null);
        }

        public List<DatosProcesamientoComprasCDR> ListaDatosProcesamientoComprasCDR_Tupay()
        {
            return Lista<DatosProcesamientoComprasCDR>(DatosProcesamiento + ", t.Reference FROM SolicitudCDR s JOIN DatosTupay_CDR t ON t.IdSolicitud_CDR = s.IdSolicitud " +
                "WHERE t.Status = 'COMPLETED' AND IFNULL(s.IDOP, '') = ''", null);
        }

        // The CDR orders whose PagoEfectivo CIP expired unpaid.
        public List<DatosPagoEfectivoCDR> ListaComprasExpiradasCDR()
        {
            return Lista<DatosPagoEfectivoCDR>("SELECT IdDatos, DniCDR FROM DatosPagoEfectivoCDR WHERE Pagado = 0 AND FechaExpiracion < @ahora",
                new { ahora = DateTime.Now.AddHours(-2) });
        }

        // Removes an expired order: its CIP, its products and the order.
        public bool EliminarDatosComprasExpiradasCDR(int idSolicitud)
        {
            return Ejecutar("DELETE FROM DatosPagoEfectivoCDR WHERE IdDatos = @idSolicitud; DELETE FROM SolicitudProductoCDR WHERE IdSolicitud = @idSolicitud; " +
                "DELETE FROM SolicitudCDR WHERE IdSolicitud = @idSolicitud", new { idSolicitud }) > 0;
        }
    }
}
