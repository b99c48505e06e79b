using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Commission periods and the commissions credited to partners in them (PeriodoComisionCliente; closed periods in
    // PeriodoComisionClienteHistorico). Pais '02' Bolivia and '08' EEUU have rows of their own; any other country reads '01'.
    public partial class PeriodoComisionLN
    {
        private static string Pais(string pais)
        {
            return pais == "02" || pais == "08" ? pais : "01";
        }

        public int MostrarIdPeriodoComisionActivo()
        {
            return PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
        }

        // The commission periods up to the open one, the latest first.
        public List<PeriodoComision> ListarPeriodoComisionCombo()
        {
            return PuntosNegocios.Lista<PeriodoComision>("SELECT idPeriodoComision, nombre, fechaInicio, fechaFin FROM PeriodoComision WHERE idPeriodoComision <= @activo ORDER BY idPeriodoComision DESC",
                new { activo = MostrarIdPeriodoComisionActivo() });
        }

        // The partner's commissions in each period (general rows), in order.
        public List<PeriodoComision> ListaComisionesLinea(string documento)
        {
            return PuntosNegocios.Lista<PeriodoComision>("SELECT pc.*, p.nombre, p.fechaInicio, p.fechaFin FROM PeriodoComisionCliente pc JOIN PeriodoComision p ON p.idPeriodoComision = pc.idPeriodoComision " +
                "WHERE pc.numeroDoc = @documento AND pc.Pais = '01' ORDER BY pc.idPeriodoComision", new { documento });
        }

        private static List<PeriodoComision> Comisiones(string tabla, string documento, int idPeriodo, string pais)
        {
            return PuntosNegocios.Lista<PeriodoComision>("SELECT pc.*, p.nombre, p.fechaInicio, p.fechaFin FROM " + tabla + " pc JOIN PeriodoComision p ON p.idPeriodoComision = pc.idPeriodoComision " +
                "WHERE pc.numeroDoc = @documento AND pc.idPeriodoComision = @idPeriodo AND pc.Pais = @pais", new { documento, idPeriodo, pais = Pais(pais) });
        }

        public List<PeriodoComision> ListaComisionesXPeriodo(string documento, int idPeriodo, string pais)
        {
            return Comisiones("PeriodoComisionCliente", documento, idPeriodo, pais);
        }

        public List<PeriodoComision> ListaComisionesXPeriodo_Historico(string documento, int idPeriodo, string pais)
        {
            return Comisiones("PeriodoComisionClienteHistorico", documento, idPeriodo, pais);
        }
    }
}
