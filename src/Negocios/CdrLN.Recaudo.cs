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
            return Lista<SustraccionComisionesLC>("SELECT @dniCDR AS DniCDR, IFNULL(SUM(Monto_General), 0) AS Monto_General, IFNULL(SUM(Monto_LC), 0) AS Monto_LC FROM SustraccionComisionesLC WHERE DniCDR = @dniCDR", new { dniCDR });
        }

        // A purchase paid with the credit line; its amount is what it takes from the line unless Monto_LC says otherwise.
        public bool RegistrarSustraccionComisionesLC(SustraccionComisionesLC sustraccion)
        {
            return Ejecutar("INSERT INTO SustraccionComisionesLC (IdPeriodo, IdPedido, DniCDR, Fecha, Monto_General, Concepto, Descripcion, Monto_LC) VALUES " +
                "(@IdPeriodo, @IdPedido, @DniCDR, @Fecha, @Monto_General, @Concepto, @Descripcion, CASE WHEN @Monto_LC <> 0 THEN @Monto_LC ELSE @Monto_General END)", sustraccion) > 0;
        }

        // The CDR's limit over its investment (one row; Estado false: no limit set, the credit line rules).
        public List<LimiteSD> ListaLimite_DNICDR(string dniCDR)
        {
            return Lista<LimiteSD>("SELECT IFNULL(MAX(Limite), 0) AS Limite, IFNULL(MAX(Estado), 0) AS Estado FROM LimiteSD WHERE DNICDR = @dniCDR", new { dniCDR });
        }

        // The CDR's investment: what it invested less what was subtracted from it.
        public double CalculoInversionCDR(string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<double>("SELECT IFNULL((SELECT SUM(Monto) FROM InversionCDR WHERE DNICDR = @dniCDR), 0) - " +
                    "IFNULL((SELECT SUM(Sustraccion) FROM SustraccionInversion WHERE DNI_CDR = @dniCDR), 0)", new { dniCDR });
            }
        }

        // The CDR's names (its personal data, else its client row), address and store.
        public List<DatosPersonalesCDR> ListaDatosPersonalesCDR(string dniCDR)
        {
            return Lista<DatosPersonalesCDR>("SELECT c.numeroDoc AS DniCDR, IFNULL(d.Nombres, IFNULL(c.nombre, '')) AS Nombres, IFNULL(d.ApellidoPat, IFNULL(c.apellidoPat, '')) AS ApellidoPat, " +
                "IFNULL(d.ApellidoMat, IFNULL(c.apellidoMat, '')) AS ApellidoMat, IFNULL(d.Documento, c.numeroDoc) AS Documento, IFNULL(c.direccion, '') AS Direccion, c.IdPeruShop AS IdPS " +
                "FROM Cliente c LEFT JOIN DatosPersonalesCDR d ON d.DniCDR = c.numeroDoc WHERE c.numeroDoc = @dniCDR", new { dniCDR });
        }

        // An order's store, date and the CDR's invoicing data (its RUC, name and address).
        public List<DatosCompraPE_IDOP> ListaDatosCompra_YW(int idSolicitud)
        {
            return Lista<DatosCompraPE_IDOP>("SELECT IFNULL(c.direccion, '') AS Direccion, c.IdPeruShop, s.Fecha AS FechaPedido, IFNULL(c.ruc, c.numeroDoc) AS DocExtorno, " +
                "IFNULL(c.apodo, '') AS RazonExtorno, IFNULL(c.direccion, '') AS DirExtorno FROM Solicitud s JOIN Cliente c ON c.numeroDoc = s.DNICDR WHERE s.IdSolicitud = @idSolicitud", new { idSolicitud });
        }

        // PagoEfectivo notified the payment of a CDR order.
        public bool ActualizarDatosCompraPE_CDR(int idSolicitud, string fechaPagada, string numOperacion)
        {
            return Ejecutar("UPDATE DatosPagoEfectivoCDR SET FechaPagada = @fechaPagada, NumOperacion = @numOperacion WHERE IdDatos = @idSolicitud", new { idSolicitud, fechaPagada, numOperacion }) > 0;
        }

        private const string DatosProcesamiento = "SELECT s.IdSolicitud AS IdPedido, s.DNICDR AS DniCDR, s.TipoCompra, s.Monto, s.FechaRegistro AS Fecha";

        // The paid CDR orders not yet sent to the order web service: through PagoEfectivo, through Tupay.
        public List<DatosProcesamientoComprasCDR> ListaDatosProcesamientoComprasCDR()
        {
            return Lista<DatosProcesamientoComprasCDR>(DatosProcesamiento + ", d.CIP FROM Solicitud s JOIN DatosPagoEfectivoCDR d ON d.IdDatos = s.IdSolicitud " +
                "WHERE d.FechaPagada IS NOT NULL AND IFNULL(s.IDOP, '') = ''", null);
        }

        public List<DatosProcesamientoComprasCDR> ListaDatosProcesamientoComprasCDR_Tupay()
        {
            return Lista<DatosProcesamientoComprasCDR>(DatosProcesamiento + ", t.Reference FROM Solicitud s JOIN DatosTupay t ON t.IdSolicitud_CDR = s.IdSolicitud " +
                "WHERE t.Status = 'COMPLETED' AND IFNULL(s.IDOP, '') = ''", null);
        }

        // The CDR orders whose PagoEfectivo CIP expired unpaid.
        public List<DatosPagoEfectivoCDR> ListaComprasExpiradasCDR()
        {
            return Lista<DatosPagoEfectivoCDR>("SELECT IdDatos, DniCDR FROM DatosPagoEfectivoCDR WHERE FechaPagada IS NULL AND FechaExpiracion < @ahora",
                new { ahora = DateTime.Now.AddHours(-2) });
        }

        // Removes an expired order: its CIP, its products and the order.
        public bool EliminarDatosComprasExpiradasCDR(int idSolicitud)
        {
            return Ejecutar("DELETE FROM DatosPagoEfectivoCDR WHERE IdDatos = @idSolicitud; DELETE FROM ProductoSolicitud WHERE IdSolicitud = @idSolicitud; " +
                "DELETE FROM Solicitud WHERE IdSolicitud = @idSolicitud", new { idSolicitud }) > 0;
        }
    }
}
