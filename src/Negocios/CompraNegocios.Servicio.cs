using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class CompraNegocios
    {
        // The purchases of a country's buyers that wait for their bank collection (TipoPago '01', Estado 1).
        public List<Recaudo> ListaPendientesRecaudo(string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Recaudo>("SELECT c.Ticket AS ticket, TRIM(IFNULL(cl.nombre, '') || ' ' || IFNULL(cl.apellidoPat, '') || ' ' || IFNULL(cl.apellidoMat, '')) AS nombres " +
                    "FROM Compra c JOIN Cliente cl ON cl.idCliente = c.IdCliente WHERE c.TipoPago = '01' AND c.Estado = 1 AND cl.paisTienda = @pais ORDER BY c.Ticket",
                    new { pais }).ToList();
            }
        }

        // The id the order web service gave to a document's invoicing holder ("" when it has none yet), and its record.
        public string ConsultaIdRUC(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<string>("SELECT IdRuc FROM IdRuc WHERE Documento = @documento", new { documento }) ?? "";
            }
        }

        public bool RegistroIdRuc(string documento, string idRuc, DateTime fecha)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT OR REPLACE INTO IdRuc (Documento, IdRuc, Fecha) VALUES (@documento, @idRuc, @fecha)", new { documento, idRuc, fecha }) > 0;
            }
        }

        // A paid purchase's commission amount, recorded for its commission period with the buyer's factor and sponsor.
        public bool RegistroComisionCompra(string documento, string factorComision, string patrocinador, string paquete, double monto, string idTipoCompra,
            string tipoCliente, int idPeriodoComision, int idPeriodo, DateTime fechaPago)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO ComisionCompra (Documento, FactorComision, Patrocinador, Paquete, Monto, IdTipoCompra, TipoCliente, IdPeriodoComision, IdPeriodo, FechaPago) " +
                    "VALUES (@documento, @factorComision, @patrocinador, @paquete, @monto, @idTipoCompra, @tipoCliente, @idPeriodoComision, @idPeriodo, @fechaPago)",
                    new { documento, factorComision, patrocinador, paquete, monto, idTipoCompra, tipoCliente, idPeriodoComision, idPeriodo, fechaPago }) > 0;
            }
        }
    }
}
