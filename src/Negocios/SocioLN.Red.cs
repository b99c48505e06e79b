using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class SocioLN
    {
        // The rank after the given one (its id: an SQL expression); the highest rank has no next one and gets itself.
        internal static string RangoSiguiente(string idRango)
        {
            return "(SELECT IFNULL(MIN(IdRango), (SELECT MAX(IdRango) FROM DatosRango)) FROM DatosRango WHERE IdRango > " + idRango + ")";
        }

        // The partners a sponsor sponsors; "0": all partners (CDR and administrators aside).
        public List<DatosSocios> ListarUpline(string patrocinador)
        {
            return PuntosNegocios.Lista<DatosSocios>("SELECT c.numeroDoc AS Documento, " + ElementosTreeGridLN.NombreCliente + " AS Nombre, c.tipoCliente AS TipoCliente FROM Cliente c " +
                "WHERE c.tipoCliente NOT IN ('07', '09', '10') AND (@patrocinador = '0' OR c.patrocinador = @patrocinador) ORDER BY Nombre", new { patrocinador });
        }

        // The partner's directs and network by customer type in a commission period (points of the points period that
        // starts with it): how many, how many active (40 PP or more), how many new (their first period).
        public List<DatosSocios> ListarCantidadDirectos(string documento, int idPeriodoComision)
        {
            int idPuntos = PuntosNegocios.Uno<int>("SELECT IFNULL(MIN(p.idPeriodo), 0) FROM Periodo p JOIN PeriodoComision pc ON pc.fechaInicio = p.fechaInicio " +
                "WHERE pc.idPeriodoComision = @idPeriodoComision", new { idPeriodoComision });
            string nuevo = "((SELECT MIN(a.idPeriodo) FROM PeriodoCliente a WHERE a.numeroDoc = c.numeroDoc) = @idp)";
            return PuntosNegocios.Lista<DatosSocios>(ElementosTreeGridLN.Red("PeriodoCliente", "idPeriodo") +
                "SELECT c.tipoCliente AS TipoCliente, SUM(Red.Nivel = 1) AS Total, SUM(Red.Nivel = 1 AND pc.PP >= 40) AS Activos, SUM(Red.Nivel = 1 AND " + nuevo + ") AS Nuevos, " +
                "COUNT(*) AS TotalRed, SUM(pc.PP >= 40) AS ActivosRed, SUM(" + nuevo + ") AS NuevosRed FROM Red JOIN PeriodoCliente pc ON pc.numeroDoc = Red.numeroDoc " +
                "AND pc.idPeriodo = @idp JOIN Cliente c ON c.numeroDoc = Red.numeroDoc WHERE Red.Nivel > 0 GROUP BY c.tipoCliente ORDER BY c.tipoCliente",
                new { doc = documento.Trim(), idp = idPuntos });
        }

        // The retention of the partner's commissions in a commission period.
        public List<DatosSocios> ListarRetencionGenerada(string documento, int idPeriodoComision)
        {
            return PuntosNegocios.Lista<DatosSocios>("SELECT numeroDoc AS Documento, idPeriodoComision, Retencion FROM RetencionSocio WHERE numeroDoc = @documento AND idPeriodoComision = @idPeriodoComision",
                new { documento, idPeriodoComision });
        }

        // What the rank after idRango asks for; above EMPRENDEDOR, two active directs.
        public List<DatosSocios.RangoProximo> Datos_Rango_Proximo(int idRango)
        {
            return PuntosNegocios.Lista<DatosSocios.RangoProximo>("SELECT Nombre AS Rango, CAST(PP AS TEXT) AS PuntosPersonales, CASE WHEN IdRango > 1 THEN '2' ELSE '0' END AS ActivosDirectos, " +
                "CAST(Num_Calificada AS TEXT) AS LineaCalificada, CAST(PuntajeRango AS TEXT) AS VQ_Proximo FROM DatosRango WHERE IdRango = " + RangoSiguiente("@idRango"), new { idRango });
        }

        // The qualified lines the rank after idRango asks for, and those the partner has: directs with a rank in the period.
        public List<DatosSocios.TablaCalificada> Datos_Tabla_Calificada_Vista(int idRango, int idPeriodo, string documento)
        {
            var tabla = PuntosNegocios.Lista<DatosSocios.TablaCalificada>("SELECT Num_Calificada AS Eval_Calificada, (SELECT COUNT(*) FROM PeriodoCliente WHERE patrocinador = @documento " +
                "AND idPeriodo = @idPeriodo AND idRango >= 1) AS Eval_Obtenida FROM DatosRango WHERE IdRango = " + RangoSiguiente("@idRango"), new { idRango, idPeriodo, documento });
            tabla.ForEach(t => t.Respuesta = t.Eval_Obtenida + " de " + t.Eval_Calificada);
            return tabla;
        }
    }
}
