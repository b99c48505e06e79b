/*
 * Writes the commission batches' results to PeriodoComisionCliente, finds the paid purchases that
 * count as affiliations, and removes a client through ClienteLN. Each method opens its own
 * connection. The updates match only rows with Pais = '01', so a partner without such a row is
 * left unchanged.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    // Bonuses credited by the batches on the partner's row ('01') of a commission period, and the removal of partners who never bought.
    public partial class CompraNegocios
    {
        /// <summary>
        /// The level name is spliced into the SQL as a column name, so only these five names are
        /// accepted.
        /// </summary>
        private static readonly HashSet<string> NivelesUnilevel = new HashSet<string> { "NIVEL1", "NIVEL2", "NIVEL3", "NIVEL4", "NIVEL5" };

        public void ActualizarComUni_Espejo(string idCliente, int idPeriodo, string nivel, double monto)
        {
            // Any other name throws before a connection is opened.
            if (!NivelesUnilevel.Contains(nivel)) throw new ArgumentException(nivel);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Overwrites the level column instead of adding to it, so running the batch twice
                // leaves the same value.
                cn.Execute("UPDATE PeriodoComisionCliente SET " + nivel + " = @monto WHERE idCliente = @idCliente AND idPeriodoComision = @idPeriodo AND Pais = '01'",
                    new { idCliente, idPeriodo, monto });
            }
        }

        public bool ActualizarComisionAfiliacion(string documento, double monto, int IDP, double nivel1, double nivel2, double nivel3, double nivel4, double nivel5)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Adds to COMAFI and AFI1 to AFI5, so repeated calls accumulate. It answers false
                // when no row matched the document and period.
                return cn.Execute("UPDATE PeriodoComisionCliente SET COMAFI = COMAFI + @monto, AFI1 = AFI1 + @nivel1, AFI2 = AFI2 + @nivel2, " +
                    "AFI3 = AFI3 + @nivel3, AFI4 = AFI4 + @nivel4, AFI5 = AFI5 + @nivel5 " +
                    "WHERE numeroDoc = @documento AND idPeriodoComision = @IDP AND Pais = '01'",
                    new { documento, monto, IDP, nivel1, nivel2, nivel3, nivel4, nivel5 }) > 0;
            }
        }

        // A newcomer's affiliation: its first paid purchase (Estado 2), paid between the two dates (d/M/yyyy), with a commission.
        public List<Compra> ListaCompraAfiliacion(string fechaInicio, string fechaFin)
        {
            DateTime inicio = PeriodoLN.Fecha(fechaInicio);
            // Adding a day makes the end exclusive at the midnight after fechaFin, so a payment
            // late on the last day still falls inside the range.
            DateTime fin = PeriodoLN.Fecha(fechaFin).AddDays(1);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The NOT EXISTS keeps a purchase only when the client has no earlier paid
                // purchase, whether or not that earlier one had a commission. Two purchases paid
                // at the same FechaPago both pass, and a client whose first purchase falls before
                // the range yields none.
                return cn.Query<Compra>("SELECT k.*, c.numeroDoc AS DNICliente FROM Compra k JOIN Cliente c ON c.idCliente = k.IdCliente " +
                    "WHERE k.Estado = 2 AND k.montoComision > 0 AND k.FechaPago >= @inicio AND k.FechaPago < @fin AND NOT EXISTS " +
                    "(SELECT 1 FROM Compra a WHERE a.IdCliente = k.IdCliente AND a.Estado = 2 AND a.FechaPago < k.FechaPago)", new { inicio, fin }).ToList();
            }
        }

        public bool EliminarClienteSinCompras(string idCliente)
        {
            return ClienteLN.getInstance().EliminarCliente(idCliente, 0);
        }
    }
}
