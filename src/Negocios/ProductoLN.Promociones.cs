/*
 * Stores three kinds of promotion in SQLite through Dapper, and each public method opens its own
 * connection from Conexion. ReglasProductoVD rules and PromoUnica_TC promotions are header rows
 * whose products sit in a link table. PromoUnica_Paquete rows name a single product and keep
 * separate lists of customer types and purchase types. Registering or updating a rule or a
 * PromoUnica_TC promotion runs in one transaction: the header is written first, then
 * EnlazarProductos turns the comma-separated codes from Codigos into one link row per code.
 * Package promotions are written in separate calls: the header returns its id, and the type rows
 * are then added with that id.
 */
using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static Modelos.ProductoV2;

namespace Negocios
{
    public partial class ProductoLN
    {
        // idProductoXPais llega como uno o varios códigos separados por comas.
        private static IEnumerable<string> Codigos(string idProductoXPais)
        {
            // Null becomes an empty list. RemoveEmptyEntries drops only zero-length pieces, so the
            // Trim and the filter are needed to drop blank ones. For example, " 101 , ,202,"
            // yields "101" and "202". Duplicates are kept, so "5,5" yields two links.
            return (idProductoXPais ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim()).Where(c => c != "");
        }

        /// <summary>
        /// Both callers pass fixed table and column names, while the id and each code go in as
        /// parameters. The insert uses the caller's transaction, so the links commit or roll back
        /// together with the header.
        /// </summary>
        private static void EnlazarProductos(IDbConnection cn, IDbTransaction tx, string tabla, string columna, int id, string idProductoXPais)
        {
            // An empty or null code list inserts nothing and leaves the header without products.
            foreach (string codigo in Codigos(idProductoXPais))
            {
                cn.Execute("INSERT INTO " + tabla + " (" + columna + ", IdProductoXPais) VALUES (@id, @codigo)", new { id, codigo }, tx);
            }
        }

        // Reglas de venta por producto
        public List<Regla_X_Producto> Lista_Reglas_X_Productos()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The inner join with Regla_X_Producto gives one row per linked product and leaves
                // out rules that have no links. The left join keeps a link whose code has no
                // ProductoPais row, with NombreProducto null.
                return cn.Query<Regla_X_Producto>("SELECT r.IdRegla, x.IdProductoXPais, pp.Nombre AS NombreProducto, r.Pais FROM ReglasProductoVD r " +
                    "JOIN Regla_X_Producto x ON x.IdRegla = r.IdRegla LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = x.IdProductoXPais ORDER BY r.IdRegla").ToList();
            }
        }

        public List<ReglasProductoVD> Lista_Datos_Regla_VD(int idRegla)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The left join still returns one row, with IdProductoXPais null, for a rule that
                // has no links. An unknown id returns an empty list.
                return cn.Query<ReglasProductoVD>("SELECT r.*, x.IdProductoXPais FROM ReglasProductoVD r LEFT JOIN Regla_X_Producto x ON x.IdRegla = r.IdRegla WHERE r.IdRegla = @idRegla", new { idRegla }).ToList();
            }
        }

        public void RegistroReglasProductosVD(ReglasProductoVD regla, string idProductoXPais, string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                // Pais is written onto the caller's object so Dapper can bind it as @Pais.
                regla.Pais = pais;
                // Both statements run in one command. last_insert_rowid() returns the key SQLite
                // just generated, and that key becomes the id of the link rows.
                int id = cn.ExecuteScalar<int>("INSERT INTO ReglasProductoVD (Pais, UnidadesConsultor, PeriodoConsultor, AntiguedadConsultor, UnidadesPatrocinador, PeriodoPatrocinador, AntiguedadPatrocinador) " +
                    "VALUES (@Pais, @UnidadesConsultor, @PeriodoConsultor, @AntiguedadConsultor, @UnidadesPatrocinador, @PeriodoPatrocinador, @AntiguedadPatrocinador); SELECT last_insert_rowid();", regla, tx);
                EnlazarProductos(cn, tx, "Regla_X_Producto", "IdRegla", id, idProductoXPais);
                // If any step throws before this line, the transaction is disposed without a
                // commit, so neither the rule nor its links are kept.
                tx.Commit();
            }
        }

        public void ActualizarReglasProductosVD(ReglasProductoVD regla, string idProductoXPais, int idRegla, string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                // Setting IdRegla and Pais on the object lets the UPDATE bind @IdRegla and @Pais
                // from it.
                regla.IdRegla = idRegla;
                regla.Pais = pais;
                cn.Execute("UPDATE ReglasProductoVD SET Pais = @Pais, UnidadesConsultor = @UnidadesConsultor, PeriodoConsultor = @PeriodoConsultor, AntiguedadConsultor = @AntiguedadConsultor, " +
                    "UnidadesPatrocinador = @UnidadesPatrocinador, PeriodoPatrocinador = @PeriodoPatrocinador, AntiguedadPatrocinador = @AntiguedadPatrocinador WHERE IdRegla = @IdRegla", regla, tx);
                // The links are replaced rather than merged: every old link is deleted and the
                // current list is inserted again. After an update with an empty list, the rule no
                // longer appears in Lista_Reglas_X_Productos.
                cn.Execute("DELETE FROM Regla_X_Producto WHERE IdRegla = @idRegla", new { idRegla }, tx);
                EnlazarProductos(cn, tx, "Regla_X_Producto", "IdRegla", idRegla, idProductoXPais);
                tx.Commit();
            }
        }

        public void EliminarReglasProductosVD(int idRegla)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The links are deleted before the rule, in one command and without a transaction.
                // An unknown id deletes nothing and raises no error.
                cn.Execute("DELETE FROM Regla_X_Producto WHERE IdRegla = @idRegla; DELETE FROM ReglasProductoVD WHERE IdRegla = @idRegla", new { idRegla });
            }
        }

        // Promociones únicas por tipo de compra
        public List<PromoUnica_TC_X_Producto> Lista_Promo_Unica_TC_X_Productos()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // This works like Lista_Reglas_X_Productos: one row per linked product, and
                // promotions with no links are left out.
                return cn.Query<PromoUnica_TC_X_Producto>("SELECT t.IdPromo, x.IdProductoXPais, pp.Nombre AS NombreProducto, t.Pais, t.Maximo_uni, t.Estado FROM PromoUnica_TC t " +
                    "JOIN PromoUnica_TC_X_Producto x ON x.IdPromo = t.IdPromo LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = x.IdProductoXPais ORDER BY t.IdPromo").ToList();
            }
        }

        public List<PromoUnica_TC> Lista_Datos_Promo_Unica_TC(int idPromo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // A promotion with no links returns a single row with IdProductoXPais null.
                return cn.Query<PromoUnica_TC>("SELECT t.*, x.IdProductoXPais FROM PromoUnica_TC t LEFT JOIN PromoUnica_TC_X_Producto x ON x.IdPromo = t.IdPromo WHERE t.IdPromo = @idPromo", new { idPromo }).ToList();
            }
        }

        public void RegistroPromo_Unica_TC(PromoUnica_TC promo, string idProductoXPais, string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                promo.Pais = pais;
                // The new key comes from last_insert_rowid() within the same transaction as the
                // links written next.
                int id = cn.ExecuteScalar<int>("INSERT INTO PromoUnica_TC (Pais, Maximo_uni, Estado) VALUES (@Pais, @Maximo_uni, @Estado); SELECT last_insert_rowid();", promo, tx);
                EnlazarProductos(cn, tx, "PromoUnica_TC_X_Producto", "IdPromo", id, idProductoXPais);
                tx.Commit();
            }
        }

        public void ActualizarPromo_Unica_TC(PromoUnica_TC promo, string idProductoXPais, int idPromo, string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                promo.IdPromo = idPromo;
                promo.Pais = pais;
                // Pais and IdPromo were set on the object just above, so the UPDATE can bind them.
                cn.Execute("UPDATE PromoUnica_TC SET Pais = @Pais, Maximo_uni = @Maximo_uni, Estado = @Estado WHERE IdPromo = @IdPromo", promo, tx);
                // As with rules, every old product link is deleted before the current list is
                // inserted.
                cn.Execute("DELETE FROM PromoUnica_TC_X_Producto WHERE IdPromo = @idPromo", new { idPromo }, tx);
                EnlazarProductos(cn, tx, "PromoUnica_TC_X_Producto", "IdPromo", idPromo, idProductoXPais);
                tx.Commit();
            }
        }

        public void EliminarPromo_Unica_TC(int idPromo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The links are deleted first and the header second.
                cn.Execute("DELETE FROM PromoUnica_TC_X_Producto WHERE IdPromo = @idPromo; DELETE FROM PromoUnica_TC WHERE IdPromo = @idPromo", new { idPromo });
            }
        }

        // Promociones únicas de paquetes, por tipo de cliente y tipo de compra
        private const string ColumnasPromoPaquete = "p.IdPromoU, p.IdProductoXPais, pp.Nombre AS NombreProducto, p.Pais, p.Maximo_uni, p.Obligatorio, p.Estado";

        public List<PromoUnica_Paquete> Lista_PromoUnica_Paquetes()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists only the package headers, without their type lists. A product code with no
                // ProductoPais row leaves NombreProducto null.
                return cn.Query<PromoUnica_Paquete>("SELECT " + ColumnasPromoPaquete + " FROM PromoUnica_Paquete p LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = p.IdProductoXPais ORDER BY p.IdPromoU").ToList();
            }
        }

        public List<PromoUnica_Paquete> Lista_Detalle_PromoU_Paquetes(int idPromoU)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Both type tables are left-joined, so the rows multiply: 2 customer types and 3
                // purchase types give 6 rows. A promotion with neither gives one row with both
                // columns null.
                return cn.Query<PromoUnica_Paquete>("SELECT " + ColumnasPromoPaquete + ", c.TipoCliente, t.TipoCompra FROM PromoUnica_Paquete p " +
                    "LEFT JOIN ProductoPais pp ON pp.IdProductoxPais = p.IdProductoXPais LEFT JOIN PromoUnica_by_TCliente c ON c.IdPromoU = p.IdPromoU " +
                    "LEFT JOIN PromoUnica_by_TCompra t ON t.IdPromoU = p.IdPromoU WHERE p.IdPromoU = @idPromoU", new { idPromoU }).ToList();
            }
        }

        public int RegistroPromo_Unica_Paquete(PromoUnica_Paquete promo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The returned key is the IdPromoU that RegistroPromo_TipoCliente and
                // RegistroPromo_TipoCompra need for the type rows.
                return cn.ExecuteScalar<int>("INSERT INTO PromoUnica_Paquete (IdProductoXPais, Pais, Maximo_uni, Obligatorio, Estado) VALUES (@IdProductoXPais, @Pais, @Maximo_uni, @Obligatorio, @Estado); SELECT last_insert_rowid();", promo);
            }
        }

        // Los tipos de cliente y de compra que la página vuelve a registrar reemplazan a los anteriores.
        public int ActualizarPromo_Unica_Paquete(PromoUnica_Paquete promo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Rows matched by IdPromoU are counted here.
                int filas = cn.Execute("UPDATE PromoUnica_Paquete SET IdProductoXPais = @IdProductoXPais, Pais = @Pais, Maximo_uni = @Maximo_uni, Obligatorio = @Obligatorio, Estado = @Estado WHERE IdPromoU = @IdPromoU", promo);
                // When no row matches, the method returns 0 and leaves the existing type rows in
                // place.
                if (filas == 0)
                {
                    return 0;
                }
                // Every type row of the promotion is cleared, and the method returns IdPromoU so
                // the type lists can be inserted again.
                cn.Execute("DELETE FROM PromoUnica_by_TCliente WHERE IdPromoU = @IdPromoU; DELETE FROM PromoUnica_by_TCompra WHERE IdPromoU = @IdPromoU", promo);
                return promo.IdPromoU;
            }
        }

        public bool RegistroPromo_TipoCliente(PromoUnica_by_TCliente tipo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns true when a row was inserted. Nothing here checks that IdPromoU exists,
                // or prevents the same type from being added twice.
                return cn.Execute("INSERT INTO PromoUnica_by_TCliente (IdPromoU, TipoCliente) VALUES (@IdPromoU, @TipoCliente)", tipo) > 0;
            }
        }

        public bool RegistroPromo_TipoCompra(PromoUnica_by_TCompra tipo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Execute("INSERT INTO PromoUnica_by_TCompra (IdPromoU, TipoCompra) VALUES (@IdPromoU, @TipoCompra)", tipo) > 0;
            }
        }
    }
}
