/*
 * Order-side reads and writes for a CDR, each method opening its own connection through Conexion
 * and running SQL with Dapper. Stock is checked and decremented product by product inside one
 * transaction. Balances are computed in SQL as credited totals minus subtracted totals, with
 * COALESCE turning missing rows into zero. The sales reports first turn a CDR period into ISO date
 * bounds through Periodo, then filter approved orders or paid purchases by them. Registering a
 * LINEA CREDITO subtraction lowers what Get_Monto_SD_YW returns, and so changes what
 * ValidacionMontoPedidoYW reports.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    public partial class CdrLN
    {
        /// <summary>Takes each product's quantity out of the holder's stock; "1", or what is missing when the holder lacks any of them (then nothing is taken).</summary>
        public string DescontarStockCDR(List<StockProductosRegistro> productos, string documento)
        {
            // One connection and one transaction span the whole list, so the reads and updates for
            // each product see the changes already made for earlier products.
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                // An empty list runs no query, commits an empty transaction and returns "1".
                foreach (var p in productos)
                {
                    // cantidad is converted once and reused both for the check and as the
                    // @cantidad parameter of the update.
                    var valores = new { documento, p.idProductoPais, cantidad = Convert.ToInt32(p.cantidad) };
                    // The check sums every StockCDR row the holder has for that product. When
                    // there is no row the sum is NULL and is read as 0, so any positive quantity
                    // then fails.
                    int stock = cn.ExecuteScalar<int?>("SELECT SUM(Cantidad) FROM StockCDR WHERE DNICDR = @documento AND IDProductoXPais = @idProductoPais", valores, tx) ?? 0;
                    if (stock < valores.cantidad)
                    {
                        // Returning here leaves the transaction uncommitted, so disposing it rolls
                        // back the updates already made. Example: product A (2 units, 5 in stock)
                        // and then product B (3 units, 1 in stock): A is decremented, B fails, and
                        // A's decrement is undone.
                        return "Stock insuficiente del producto " + p.PS + ", disponible: " + stock;
                    }
                    // The whole quantity comes off the single row with the smallest IdStock, even
                    // when the sum checked above spans several rows.
                    cn.Execute("UPDATE StockCDR SET Cantidad = Cantidad - @cantidad WHERE IdStock = (SELECT MIN(IdStock) FROM StockCDR WHERE DNICDR = @documento AND IDProductoXPais = @idProductoPais)", valores, tx);
                }
                // Commit is reached only after every product has passed its check.
                tx.Commit();
                return "1";
            }
        }

        /// <summary>The CDR's available balance: its line of credit over the periods, less what it has spent from it.</summary>
        public double Get_Monto_SD_YW(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Example: credit lines of 500 and 300 across periods and 200 spent under LINEA
                // CREDITO give 600. Subtractions with any other Concepto do not count.
                return cn.ExecuteScalar<double>("SELECT COALESCE((SELECT SUM(LineaCredito) FROM ComisionLineaCDR WHERE DniCDR = @documento), 0) - " +
                    "COALESCE((SELECT SUM(Monto_General) FROM SustraccionComisionesLC WHERE DniCDR = @documento AND Concepto = 'LINEA CREDITO'), 0)", new { documento });
            }
        }

        /// <summary>1 when the order exceeds the CDR's available balance, else 0.</summary>
        public int ValidacionMontoPedidoYW(string documento, double monto)
        {
            // Spending the whole balance is allowed: with 600 available, an order of 600 gives 0
            // and one of 600.01 gives 1.
            return monto > Get_Monto_SD_YW(documento) ? 1 : 0;
        }

        /// <summary>
        /// True when the CDR has at least one PENDIENTE order of that payment type. tipoPago is
        /// passed as text, matching the text codes such as '10' that TipoPago is compared with
        /// elsewhere in this class.
        /// </summary>
        public bool CantidadPendientesCDR_TipoPago(string documento, int tipoPago)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<long>("SELECT COUNT(*) FROM SolicitudCDR WHERE DNICDR = @documento AND TipoPago = @tipoPago AND Estado = 'PENDIENTE'",
                    new { documento, tipoPago = tipoPago.ToString() }) > 0;
            }
        }

        /// <summary>The date (dd/MM/yyyy) of the CDR's last approved order, "" when it has none.</summary>
        public string GetUltimaFechaCompraCDR(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // With no approved order, MAX gives NULL, strftime keeps it NULL, and the ?? turns
                // it into "".
                return cn.ExecuteScalar<string>("SELECT strftime('%d/%m/%Y', MAX(Fecha)) FROM SolicitudCDR WHERE DNICDR = @documento AND Estado = 'APROBADO'", new { documento }) ?? "";
            }
        }

        /// <summary>
        /// Only IDDias is selected, in ascending order.
        /// </summary>
        public List<DiasActivosCDR> ListaDiasActivosLineaCreditoCDR()
        {
            return DiasActivos("LC");
        }

        public List<DiasActivosCDR> ListaDiasActivosEmergencia()
        {
            return DiasActivos("EMERGENCIA");
        }

        /// <summary>
        /// Shared by both lists above; the type string selects which rows are returned.
        /// </summary>
        private List<DiasActivosCDR> DiasActivos(string tipo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<DiasActivosCDR>("SELECT IDDias FROM DiasActivosCDR WHERE Tipo = @tipo ORDER BY IDDias", new { tipo }).ToList();
            }
        }

        public List<TipoCompraCDR> ListaTipoCompraCDR(string pais, string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Rows without DNICDR apply to every CDR of the country; rows with a DNICDR apply
                // only to that CDR.
                return cn.Query<TipoCompraCDR>("SELECT IDTipoCompra, Descripcion FROM TipoCompraCDR WHERE Pais = @pais AND (DNICDR IS NULL OR DNICDR = @documento) ORDER BY IDTipoCompra",
                    new { pais, documento }).ToList();
            }
        }

        public List<LimiteSD> ListaLimite_DNICDR(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns every limit row of the CDR, as written by RegistroLimiteSD, and an empty
                // list when there is none.
                return cn.Query<LimiteSD>("SELECT * FROM LimiteSD WHERE DNICDR = @documento", new { documento }).ToList();
            }
        }

        /// <summary>What the CDR has invested (initial investment and purchases) less what was subtracted from it.</summary>
        public double CalculoInversionCDR(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Example: investments of 1000 and 250 with 300 subtracted give 950.
                // RegistroInversionCDR writes the rows of the first sum. The subtraction table
                // keys the CDR by DNI_CDR.
                return cn.ExecuteScalar<double>("SELECT COALESCE((SELECT SUM(Monto) FROM InversionCDR WHERE DNICDR = @documento), 0) - " +
                    "COALESCE((SELECT SUM(Sustraccion) FROM SustraccionInversion WHERE DNI_CDR = @documento), 0)", new { documento });
            }
        }

        /// <summary>The amount of the CDR's additional orders (types 10, 13, 16) dated from inicio to fin (dd/MM/yyyy).</summary>
        public double CalculoAdicionalCDR_Fecha(string documento, string inicio, string fin)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Both bounds are parsed with Convert.ToDateTime, which throws on text it cannot
                // read. They are rewritten as yyyy-MM-dd so that BETWEEN, which includes both
                // ends, compares them as text with Fecha. With no matching order the result is 0.
                return cn.ExecuteScalar<double>("SELECT COALESCE(SUM(Monto), 0) FROM SolicitudCDR WHERE DNICDR = @documento AND TipoPago IN ('10', '13', '16') AND Fecha BETWEEN @desde AND @hasta",
                    new { documento, desde = Convert.ToDateTime(inicio).ToString("yyyy-MM-dd"), hasta = Convert.ToDateTime(fin).ToString("yyyy-MM-dd") });
            }
        }

        public List<DatosPersonalesCDR> ListaDatosPersonalesCDR(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The LEFT JOIN keeps the personal data when no Cliente row has the same document;
                // Direccion is then "" and IdPS is null.
                return cn.Query<DatosPersonalesCDR>("SELECT d.*, COALESCE(c.direccion, '') AS Direccion, c.IdPeruShop AS IdPS FROM DatosPersonalesCDR d " +
                    "LEFT JOIN Cliente c ON c.numeroDoc = d.DniCDR WHERE d.DniCDR = @documento", new { documento }).ToList();
            }
        }

        public List<DatosCompraPE_IDOP> ListaDatosCompra_YW(int idSolicitud)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // DocExtorno is the RUC when it is neither NULL nor empty (NULLIF turns '' into
                // NULL), otherwise the identity document. The inner join yields an empty list when
                // the order's CDR has no Cliente row.
                return cn.Query<DatosCompraPE_IDOP>("SELECT COALESCE(c.direccion, '') AS Direccion, c.IdPeruShop, strftime('%d/%m/%Y', s.Fecha) AS FechaPedido, " +
                    "COALESCE(NULLIF(c.ruc, ''), c.numeroDoc) AS DocExtorno, COALESCE(c.apodo, '') AS RazonExtorno, COALESCE(c.direccion, '') AS DirExtorno " +
                    "FROM SolicitudCDR s JOIN Cliente c ON c.numeroDoc = s.DNICDR WHERE s.IdSolicitud = @idSolicitud", new { idSolicitud }).ToList();
            }
        }

        public bool RegistrarSustraccionComisionesLC(SustraccionComisionesLC sustraccion)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A row with Concepto 'LINEA CREDITO' lowers the balance Get_Monto_SD_YW returns;
                // rows with other concepts leave it unchanged.
                return cn.Execute("INSERT INTO SustraccionComisionesLC (IdPeriodo, IdPedido, DniCDR, Fecha, Monto_General, Concepto, Descripcion) " +
                    "VALUES (@IdPeriodo, @IdPedido, @DniCDR, @Fecha, @Monto_General, @Concepto, @Descripcion)", sustraccion) > 0;
            }
        }

        public bool RegistroDatosPagoEfectivoCDR(DatosPagoEfectivoCDR datos)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // IdDatos is supplied by the caller. The payment-processing queries in this class
                // join it to SolicitudCDR.IdSolicitud, so it holds the order's id.
                return cn.Execute("INSERT INTO DatosPagoEfectivoCDR (IdDatos, DniCDR, FechaCreacion, FechaExpiracion, CIP, Monto, CodeStatus) " +
                    "VALUES (@IdDatos, @DniCDR, @FechaCreacion, @FechaExpiracion, @CIP, @Monto, @CodeStatus)", datos) > 0;
            }
        }

        public List<DatosPagoEfectivoCDR> ListaPedidosPE(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Newest first by IdDatos.
                return cn.Query<DatosPagoEfectivoCDR>("SELECT * FROM DatosPagoEfectivoCDR WHERE DniCDR = @documento ORDER BY IdDatos DESC", new { documento }).ToList();
            }
        }

        public List<DatosTupayCDR> ListaPedidosTupay_YW(string documento)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // This table keys the CDR as DNI_CDR, and the rows are sorted newest first by
                // FechaCreacion.
                return cn.Query<DatosTupayCDR>("SELECT * FROM DatosTupay_CDR WHERE DNI_CDR = @documento ORDER BY FechaCreacion DESC", new { documento }).ToList();
            }
        }

        /// <summary>The products of the Yachai Wasi's approved orders dated in the CDR period, most units first.</summary>
        public List<ProdMasVendidos_YW> ListaProdMasVendidos_YW(string documento, int idPeriodo)
        {
            // The period is resolved before the connection opens; an unknown id makes Periodo
            // throw.
            var periodo = Periodo(idPeriodo);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Rows are grouped by product across countries, so NombreProducto is just the
                // greatest of the country names. Monto prices each unit at the current precioCDR
                // in Producto, or 0 when there is none: 3 units at 20 give 60.
                return cn.Query<ProdMasVendidos_YW>("SELECT p.IDProducto, MAX(pp.Nombre) AS NombreProducto, SUM(p.Cantidad) AS Cantidad, " +
                    "SUM(p.Cantidad * COALESCE((SELECT precioCDR FROM Producto WHERE IdProducto = p.IDProducto), 0)) AS Monto " +
                    "FROM SolicitudProductoCDR p JOIN SolicitudCDR s ON s.IdSolicitud = p.IdSolicitud LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = p.IDProductoXPais " +
                    "WHERE s.DNICDR = @documento AND s.Estado = 'APROBADO' AND s.Fecha BETWEEN @desde AND @hasta GROUP BY p.IDProducto ORDER BY Cantidad DESC",
                    new { documento, desde = periodo.Item1, hasta = periodo.Item2 }).ToList();
            }
        }

        /// <summary>The 50 clients whose purchases dispatched by the Yachai Wasi's store in the CDR period amount to most.</summary>
        public List<Top50Clientes> ListaTOP50_YW(string documento, int idPeriodo)
        {
            var periodo = Periodo(idPeriodo);
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A purchase counts when its Despacho is any store id of the CDR, whether that id
                // sits on its Cliente row or on an Establecimiento row. date() drops the time of
                // day, so purchases paid on the last day are included.
                return cn.Query<Top50Clientes>("SELECT c.numeroDoc AS Documento, TRIM(COALESCE(c.nombre, '') || ' ' || COALESCE(c.apellidoPat, '') || ' ' || COALESCE(c.apellidoMat, '')) AS Nombres, " +
                    "COUNT(*) AS Pedidos, SUM(co.MontoAPagar) AS Monto FROM Compra co JOIN Cliente c ON c.idCliente = co.IdCliente " +
                    "WHERE co.Despacho IN (SELECT IdPeruShop FROM Cliente WHERE numeroDoc = @documento UNION SELECT IdPeruShop FROM Establecimiento WHERE numeroDoc = @documento) " +
                    "AND date(co.FechaPago) BETWEEN @desde AND @hasta GROUP BY c.numeroDoc ORDER BY Monto DESC LIMIT 50",
                    new { documento, desde = periodo.Item1, hasta = periodo.Item2 }).ToList();
            }
        }

        /// <summary>The bounds (yyyy-MM-dd) of a CDR period, whose dates are kept as d/M/yyyy.</summary>
        private Tuple<string, string> Periodo(int idPeriodo)
        {
            // Single throws when no period, or more than one, has the id. The whole period list is
            // read on every call.
            var periodo = ListaPeriodoCDR().Single(p => p.IdPeriodo == idPeriodo);
            // The bounds become yyyy-MM-dd so that the text comparisons in the report queries line
            // up with the stored dates.
            Func<string, string> iso = f => PeriodoLN.Fecha(f).ToString("yyyy-MM-dd");
            return Tuple.Create(iso(periodo.FechaInicio), iso(periodo.FechaFin));
        }
    }
}
