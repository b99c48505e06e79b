/*
 * Marks paid orders approved and reads what CDRs must restock. The PE and Tupay paths both end in
 * one UPDATE through Ejecutar, which opens and disposes a connection for each statement.
 * Restocking is read in two steps: first the list of CDRs, then each CDR's negative rows through
 * ListaProductos_Reposicion.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class StockLN
    {
        /// <summary>
        /// Returns the affected-row count, which the callers here discard, so an IdSolicitud that
        /// matches no row passes without notice.
        /// </summary>
        private static int Ejecutar(string sql, object parametros)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute(sql, parametros);
            }
        }

        // A paid order got its order number.
        public void ActualizarEstadoSolicitudPE(int idSolicitud, string idop)
        {
            Ejecutar("UPDATE SolicitudCDR SET Estado = 'APROBADO', IDOP = @idop WHERE IdSolicitud = @idSolicitud", new { idSolicitud, idop });
        }

        public void ActualizarEstadoSolicitudTupay(int idSolicitud, string idop)
        {
            ActualizarEstadoSolicitudPE(idSolicitud, idop);
        }

        // The CDR with products below zero in stock (those with a stock limit, LimiteSD: the warehouses have none), and those products with their CDR price.
        public List<StockCDR> ListaCDR_Reposicion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only DNICDR is filled in each returned StockCDR, and DISTINCT gives one object
                // per CDR.
                return cn.Query<StockCDR>("SELECT DISTINCT DNICDR FROM StockCDR WHERE Cantidad < 0 AND DNICDR IN (SELECT DNICDR FROM LimiteSD) ORDER BY DNICDR").ToList();
            }
        }

        public List<StockCDR.Reposicion> ListaProductos_Reposicion(string dniCDR)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A stock row whose product is missing from Producto drops out of the inner join,
                // and a product with no precioCDR gets 0.
                return cn.Query<StockCDR.Reposicion>("SELECT s.IDProducto AS IdProducto, s.IDPS, s.IDProductoXPais AS IdProductoXPais, s.Cantidad AS cantidad, IFNULL(p.precioCDR, 0) AS precioCDR " +
                    "FROM StockCDR s JOIN Producto p ON p.IdProducto = s.IDProducto WHERE s.DNICDR = @dniCDR AND s.Cantidad < 0 ORDER BY s.IdStock", new { dniCDR }).ToList();
            }
        }
    }
}
