using Dapper;

namespace Negocios
{
    public partial class CompraNegocios
    {
        // Credits a partner's points in a points period: VIP, PP own points and with them VP personal volume, VR network points, VG (CDM) group volume.
        public void ActualizarPuntosComisiones(string documento, double vip, double puntosPropios, double puntosRed, double puntosCDM, double volumenPersonal, int idPeriodo)
        {
            Ejecutar("UPDATE PeriodoCliente SET VIP = VIP + @vip, PP = PP + @puntosPropios, VR = VR + @puntosRed, VG = VG + @puntosCDM, VP = VP + @puntosPropios + @volumenPersonal " +
                "WHERE numeroDoc = @documento AND idPeriodo = @idPeriodo", new { documento, vip, puntosPropios, puntosRed, puntosCDM, volumenPersonal, idPeriodo });
        }

        // Credits a partner's purchase points in a commission period (its general row).
        public bool ActualizarPuntosVIP(string documento, double puntos, int idPeriodoComision)
        {
            return Ejecutar("UPDATE PeriodoComisionCliente SET VIP = VIP + @puntos WHERE numeroDoc = @documento AND idPeriodoComision = @idPeriodoComision AND Pais = '01'",
                new { documento, puntos, idPeriodoComision }) > 0;
        }

        public void ActualizarCorazonesRed(int idPeriodoComision, string idCliente, double corazones)
        {
            Ejecutar("UPDATE PeriodoComisionCliente SET Corazones = Corazones + @corazones WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodoComision AND Pais = '01'",
                new { idCliente, corazones, idPeriodoComision });
        }

        // VPR: the own points (PP) of the partners whose commission factor the partner is, in the period.
        public bool ActualizarVPR(string documento, int idPeriodo)
        {
            return Ejecutar("UPDATE PeriodoCliente SET VPR = (SELECT IFNULL(SUM(d.PP), 0) FROM PeriodoCliente d WHERE d.factorComision = @documento AND d.idPeriodo = @idPeriodo) " +
                "WHERE numeroDoc = @documento AND idPeriodo = @idPeriodo", new { documento, idPeriodo }) > 0;
        }
    }
}
