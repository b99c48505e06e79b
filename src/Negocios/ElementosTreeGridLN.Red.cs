using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // The network trees: a partner's network in a points period (below it through the commission factor) and its
    // sponsorship tree (patrocinador), with each one's points and rank in that period.
    public partial class ElementosTreeGridLN
    {
        internal const string NombreCliente = "TRIM(IFNULL(c.nombre, '') || ' ' || IFNULL(c.apellidoPat, '') || ' ' || IFNULL(c.apellidoMat, ''))";

        // The network of a partner (raiz: @doc, or an expression giving its document) in period @idp of a table (rows h):
        // the partner at Nivel 0, then each row whose link (enlace, by default the commission factor) names one above.
        internal static string Red(string tabla, string periodo, string raiz = "@doc", string enlace = "h.factorComision")
        {
            return "WITH RECURSIVE Red(numeroDoc, Padre, Nivel) AS (SELECT " + raiz + ", '', 0 UNION ALL " +
                "SELECT h.numeroDoc, Red.numeroDoc, Red.Nivel + 1 FROM " + tabla + " h JOIN Red ON " + enlace + " = Red.numeroDoc " +
                "WHERE h." + periodo + " = @idp AND h.numeroDoc <> " + raiz + " AND Red.Nivel < 50) ";
        }

        private const string Columnas = "c.idCliente, c.numeroDoc AS Documento, pc.idRango AS IDRANGO, " + NombreCliente + " AS LastName, " +
            "c.tipoCliente AS TipoCliente, pc.PP, pc.VIP, pc.VP, pc.VR, pc.VG, pc.VQ, pc.rango AS Rango, pc.MaximoRango AS MAXIMORANGO, " +
            "c.FechaRegistro AS Fecha, c.celular AS Telefono, p.Nombre AS Pais";

        private static List<ElementosTreeGrid> Arbol(string documento, int idPeriodo, string tipoCliente)
        {
            return PuntosNegocios.Lista<ElementosTreeGrid>(Red("PeriodoCliente", "idPeriodo") +
                "SELECT " + Columnas + ", Red.Padre, Red.Nivel FROM Red JOIN PeriodoCliente pc ON pc.numeroDoc = Red.numeroDoc AND pc.idPeriodo = @idp " +
                "JOIN Cliente c ON c.numeroDoc = Red.numeroDoc LEFT JOIN Pais p ON p.Codigo = c.pais " +
                "WHERE @tipo IS NULL OR (Red.Nivel > 0 AND c.tipoCliente = @tipo) ORDER BY Red.Nivel, Documento",
                new { doc = documento.Trim(), idp = idPeriodo, tipo = tipoCliente });
        }

        public List<ElementosTreeGrid> ListaTreeGrid(string documento)
        {
            return Arbol(documento, PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(), null);
        }

        // Estadisticas: the partners of one customer type in the network: socios 01, consultores 05, CCI 03.
        public List<ElementosTreeGrid> ListaTreeGridSocio(string documento)
        {
            return Arbol(documento, PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(), "01");
        }

        public List<ElementosTreeGrid> ListaTreeGridConsultor(string documento)
        {
            return Arbol(documento, PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(), "05");
        }

        public List<ElementosTreeGrid> ListaTreeGridCCI(string documento)
        {
            return Arbol(documento, PuntosNegocios.getInstance().MostrarIdPeriodoPuntosActivo(), "03");
        }

        // The sponsorship tree a level at a time: flag 0, the partner and its directs; flag 1, the directs of the partner.
        private static List<ElementosTreeGrid> Patrocinados(string tabla, string idCliente, int flag, int idPeriodo)
        {
            return PuntosNegocios.Lista<ElementosTreeGrid>("SELECT " + Columnas + ", pc.patrocinador AS Padre, CASE WHEN pc.idCliente = @idCliente THEN 0 ELSE 1 END AS Nivel " +
                "FROM " + tabla + " pc JOIN Cliente c ON c.idCliente = pc.idCliente LEFT JOIN Pais p ON p.Codigo = c.pais WHERE pc.idPeriodo = @idPeriodo AND " +
                "(pc.patrocinador = (SELECT numeroDoc FROM Cliente WHERE idCliente = @idCliente) OR (@flag = 0 AND pc.idCliente = @idCliente)) " +
                "ORDER BY Nivel, Documento", new { idCliente, flag, idPeriodo });
        }

        public List<ElementosTreeGrid> ListaTreeTable_Patrocinador(string idCliente, int flag, int idPeriodo)
        {
            return Patrocinados("PeriodoCliente", idCliente, flag, idPeriodo);
        }

        public List<ElementosTreeGrid> ListaTreeTableHistorico_Patrocinador(string idCliente, int flag, int idPeriodo)
        {
            return Patrocinados("PeriodoClienteHistorico", idCliente, flag, idPeriodo);
        }
    }
}
