using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        private static int PeriodoPuntos()
        {
            return PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo();
        }

        // The partner's rank in the open points period (NO ACTIVO without a row) and the next rank with the VQ it asks for.
        public List<Cliente> ListarDatosRangoProximo(string documento)
        {
            return PuntosNegocios.Lista<Cliente>("SELECT c.idCliente, c.numeroDoc, IFNULL(pc.rango, 'NO ACTIVO') AS rango, IFNULL(pc.idRango, 0) AS idRango, " +
                "r.Nombre AS rangoProximo, r.PuntajeRango AS VQProximo FROM Cliente c LEFT JOIN PeriodoCliente pc ON pc.numeroDoc = c.numeroDoc AND pc.idPeriodo = @idp " +
                "JOIN DatosRango r ON r.IdRango = " + SocioLN.RangoSiguiente("IFNULL(pc.idRango, 0)") + " " +
                "WHERE c.numeroDoc = @documento", new { documento, idp = PeriodoPuntos() });
        }

        // The partner's points and rank in the open points period.
        public List<Cliente> ListarDatosIndex(string documento)
        {
            return PuntosNegocios.Lista<Cliente>("SELECT c.idCliente, c.numeroDoc, c.nombre, c.apellidoPat, c.apellidoMat, IFNULL(pc.PP, 0.0) AS PP, IFNULL(pc.VP, 0.0) AS VP, " +
                "IFNULL(pc.VPR, 0.0) AS VPR, IFNULL(pc.VQ, 0.0) AS VQ, IFNULL(pc.rango, 'NO ACTIVO') AS rango, IFNULL(pc.idRango, 0) AS idRango FROM Cliente c " +
                "LEFT JOIN PeriodoCliente pc ON pc.numeroDoc = c.numeroDoc AND pc.idPeriodo = @idp WHERE c.numeroDoc = @documento", new { documento, idp = PeriodoPuntos() });
        }

        // MapaRed's GenerarVQ: the partner and its network in the open points period, with their points.
        public List<Cliente> ListarClienteRedVQ(string documento)
        {
            return PuntosNegocios.Lista<Cliente>(ElementosTreeGridLN.Red("PeriodoCliente", "idPeriodo") +
                "SELECT c.idCliente, c.numeroDoc, pc.PP, pc.VP, pc.VPR, pc.VQ FROM Red JOIN PeriodoCliente pc ON pc.numeroDoc = Red.numeroDoc AND pc.idPeriodo = @idp " +
                "JOIN Cliente c ON c.numeroDoc = Red.numeroDoc ORDER BY Red.Nivel DESC", new { doc = documento.Trim(), idp = PeriodoPuntos() });
        }

        // The partner's commissions so far in the open commission period (its general row); null when it has none.
        public MomentaneoComi ComisionMomentanea(string documento)
        {
            int idp = PuntosNegocios.getInstance().MostrarIdPeriodoComisionActivo();
            var fila = PuntosNegocios.Lista<PeriodoComision>("SELECT pc.*, p.nombre FROM PeriodoComisionCliente pc JOIN PeriodoComision p ON p.idPeriodoComision = pc.idPeriodoComision " +
                "WHERE pc.numeroDoc = @documento AND pc.idPeriodoComision = @idp AND pc.Pais = '01'", new { documento, idp }).FirstOrDefault();
            if (fila == null)
            {
                return null;
            }
            double bonos = PuntosNegocios.Uno<double>("SELECT IFNULL(SUM(Monto), 0.0) FROM ComisionBono WHERE idCliente = @idCliente AND idPeriodoComision = @idp", new { fila.idCliente, idp });
            double retencion = PuntosNegocios.Uno<double>("SELECT IFNULL(SUM(Retencion), 0.0) FROM RetencionSocio WHERE numeroDoc = @documento AND idPeriodoComision = @idp", new { documento, idp });
            double subTotal = fila.COMUNI + fila.COMAFI + fila.COMBRONCE + fila.COMMERCADEO + fila.COMESCOLARIDAD + bonos;
            return new MomentaneoComi(documento, fila.nombre, fila.COMUNI, fila.COMAFI, fila.COMBRONCE, fila.COMMERCADEO, fila.COMESCOLARIDAD, bonos, subTotal, retencion, subTotal - retencion);
        }

        // ResumenVentas: the network of the partner (by id) in a points period, with the points of each one.
        private static List<T> ResumenRed<T>(string idCliente, int idPeriodo, string consulta)
        {
            return PuntosNegocios.Lista<T>(ElementosTreeGridLN.Red("PeriodoCliente", "idPeriodo", "(SELECT numeroDoc FROM Cliente WHERE idCliente = @idCliente)") + consulta, new { idCliente, idp = idPeriodo });
        }

        private const string MiembrosRed = "FROM Red JOIN PeriodoCliente pc ON pc.numeroDoc = Red.numeroDoc AND pc.idPeriodo = @idp JOIN Cliente c ON c.numeroDoc = Red.numeroDoc WHERE Red.Nivel > 0 ";

        // Those who sponsor the most active directs in the period.
        public List<TopPatrocinio> Lista_TopPatrocinio(string idCliente, int idPeriodo)
        {
            return ResumenRed<TopPatrocinio>(idCliente, idPeriodo, "SELECT * FROM (SELECT c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, " +
                "(SELECT COUNT(*) FROM PeriodoCliente d WHERE d.patrocinador = c.numeroDoc AND d.idPeriodo = @idp AND d.PP >= 40) AS Patrocinados " +
                MiembrosRed + ") WHERE Patrocinados > 0 ORDER BY Patrocinados DESC, Nombre LIMIT 10");
        }

        // The highest ranks of the network in the period.
        public List<TopEmperador> Lista_TopEmperador(string idCliente, int idPeriodo)
        {
            return ResumenRed<TopEmperador>(idCliente, idPeriodo, "SELECT c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, pc.rango AS Rango, " +
                "pc.idRango AS IdRango, pc.VQ " + MiembrosRed + "AND pc.idRango > 0 ORDER BY pc.idRango DESC, pc.VQ DESC LIMIT 10");
        }

        // Those under 40 PP in the period, with the last period (up to it) in which they had 40 or more (0: never).
        public List<TopInactivos> Lista_TopInactivos(string idCliente, int idPeriodo)
        {
            return ResumenRed<TopInactivos>(idCliente, idPeriodo, "SELECT c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, c.celular AS Telefono, " +
                "(SELECT IFNULL(MAX(a.idPeriodo), 0) FROM PeriodoCliente a WHERE a.numeroDoc = c.numeroDoc AND a.idPeriodo <= @idp AND a.PP >= 40) AS Periodo_Inactivo " +
                MiembrosRed + "AND pc.PP < 40 ORDER BY Periodo_Inactivo DESC, Nombre");
        }

        // The network's size, active and inactive partners, newcomers (first row in this period) and volume in the period.
        public DataExtraResumen Datos_Extra_Resumen(string idCliente, int idPeriodo)
        {
            return ResumenRed<DataExtraResumen>(idCliente, idPeriodo, "SELECT COUNT(*) AS TotalRed, IFNULL(SUM(pc.PP >= 40), 0) AS Activos, IFNULL(SUM(pc.PP < 40), 0) AS Inactivos, " +
                "IFNULL(SUM((SELECT MIN(a.idPeriodo) FROM PeriodoCliente a WHERE a.numeroDoc = c.numeroDoc) = @idp), 0) AS Nuevos, IFNULL(SUM(pc.VP), 0.0) AS VolumenRed " + MiembrosRed).Single();
        }
    }
}
