/*
 * Maintains the product catalogue: a Producto master row plus one ProductoPais row per country.
 * CodigoGenerado proposes the next master code. RegistroProducto inserts the master and its
 * country rows in one transaction. InsertarProductoPais fills in a country code when the row has
 * none, and writes that code back onto the object. EliminarProducto removes one country row and
 * its CDR stock. It deletes the master row once no country row is left.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Negocios
{
    public partial class ProductoLN
    {
        /// <summary>
        /// This column list is shared by the two joined listings. Each listing chooses its own Pais
        /// column.
        /// </summary>
        private const string ColumnasProducto = "p.IdProducto, p.Linea, p.UnidadMedida, p.Contenido, p.Descripcion, p.UnidadPresentacion, p.IdPresentacion, p.PrecioUnitario, p.Puntos, p.Paquete, " +
            "p.precioCDR, p.Promocion, p.PuntosPromocion, p.LineaCDR, p.Corazones, p.Canal";

        public string CodigoGenerado()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Takes the number after the leading P of each product code and finds the highest.
                // For example, P0041 as the highest gives 41. A table with no P codes gives 0.
                int ultimo = cn.ExecuteScalar<int>("SELECT IFNULL(MAX(CAST(SUBSTR(IdProducto, 2) AS INTEGER)), 0) FROM Producto WHERE IdProducto LIKE 'P%'");
                // 41 becomes P0042, and 0 becomes P0001. Past 9999 the format simply prints more
                // digits.
                return "P" + (ultimo + 1).ToString("0000");
            }
        }

        public bool RegistroProducto(ProductoV2 producto, List<ProductoPais> productosPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                // Dapper fills each @ name from the property of the same name on producto.
                cn.Execute("INSERT INTO Producto (IdProducto, Linea, UnidadMedida, Contenido, Descripcion, UnidadPresentacion, IdPresentacion, PrecioUnitario, Puntos, Paquete, precioCDR, Promocion, PuntosPromocion, LineaCDR, Corazones, Canal, Pais) " +
                    "VALUES (@IdProducto, @Linea, @UnidadMedida, @Contenido, @Descripcion, @UnidadPresentacion, @IdPresentacion, @PrecioUnitario, @Puntos, @Paquete, @precioCDR, @Promocion, @PuntosPromocion, @LineaCDR, @Corazones, @Canal, @Pais)", producto, tx);
                foreach (ProductoPais item in productosPais)
                {
                    // Every country row gets the new product's id before it is inserted, so all
                    // rows point to this product.
                    item.IdProducto = producto.IdProducto;
                    InsertarProductoPais(cn, tx, item);
                }
                // Nothing is kept until Commit. If an insert throws, the transaction is disposed
                // without commit and rolls back. Reaching this line always returns true.
                tx.Commit();
                return true;
            }
        }

        public bool RegistroProductoPais(List<ProductoPais> productosPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            using (var tx = cn.BeginTransaction())
            {
                foreach (ProductoPais item in productosPais)
                {
                    // The rows must already carry IdProducto, because this method does not set it.
                    InsertarProductoPais(cn, tx, item);
                }
                tx.Commit();
                return true;
            }
        }

        // El código de cada producto por país (PP + 5 cifras) lo da la base; se deja en el objeto para quien lo registra después en el stock.
        private static void InsertarProductoPais(IDbConnection cn, IDbTransaction tx, ProductoPais item)
        {
            if (string.IsNullOrWhiteSpace(item.IdProductoxPais))
            {
                // Runs inside the caller's transaction, so it sees rows inserted earlier in the
                // same loop. If the highest code is PP00006, two new rows without codes get
                // PP00007 and then PP00008.
                int ultimo = cn.ExecuteScalar<int>("SELECT IFNULL(MAX(CAST(SUBSTR(IdProductoxPais, 3) AS INTEGER)), 0) FROM ProductoPais WHERE IdProductoxPais LIKE 'PP%'", null, tx);
                item.IdProductoxPais = "PP" + (ultimo + 1).ToString("00000");
            }
            // A code the caller already supplied is inserted unchanged.
            cn.Execute("INSERT INTO ProductoPais (IdProductoxPais, IdProducto, Nombre, IdProductoPeruShop, Foto, Pais, Prod_Promo) " +
                "VALUES (@IdProductoxPais, @IdProducto, @Nombre, @IdProductoPeruShop, @Foto, @Pais, @Prod_Promo)", item, tx);
        }

        public List<ProductoPais> ListarProductoXIdProducto(string idProducto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists every country row of the product, sorted by country code.
                return cn.Query<ProductoPais>("SELECT * FROM ProductoPais WHERE IdProducto = @idProducto ORDER BY Pais", new { idProducto }).ToList();
            }
        }

        public List<ProductoV2> ListarProductosPaises()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Pais comes from the Producto row here, and rows are sorted by product and then
                // country.
                return cn.Query<ProductoV2>("SELECT " + ColumnasProducto + ", p.Pais, pp.Nombre AS NombreProducto, pp.IdProductoxPais AS ProductoPais " +
                    "FROM Producto p JOIN ProductoPais pp ON pp.IdProducto = p.IdProducto ORDER BY p.IdProducto, pp.Pais").ToList();
            }
        }

        public List<ProductoV2> ListaProductoReglasVD()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Pais comes from the ProductoPais row here, and rows are sorted by the country
                // name of the product.
                return cn.Query<ProductoV2>("SELECT " + ColumnasProducto + ", pp.Pais, pp.Nombre AS NombreProducto, pp.IdProductoxPais AS ProductoPais " +
                    "FROM Producto p JOIN ProductoPais pp ON pp.IdProducto = p.IdProducto ORDER BY pp.Nombre").ToList();
            }
        }

        public List<ProductoV2> ListaIdopXNombre()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Country rows without a name are left out.
                return cn.Query<ProductoV2>("SELECT IdProducto, Pais, Nombre AS NombreProducto, IdProductoxPais AS ProductoPais, IdProductoPeruShop FROM ProductoPais WHERE Nombre IS NOT NULL ORDER BY Nombre").ToList();
            }
        }

        public string ObtenerLineaIdProducto(string idProducto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns null when no product has that id.
                return cn.ExecuteScalar<string>("SELECT Linea FROM Producto WHERE IdProducto = @idProducto", new { idProducto });
            }
        }

        public bool ActualizarProducto(ProductoV2 producto)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Overwrites every column, Pais included, so the caller must pass a fully filled
                // product. The result is false when the id is not found.
                return cn.Execute("UPDATE Producto SET Linea = @Linea, UnidadMedida = @UnidadMedida, Contenido = @Contenido, Descripcion = @Descripcion, UnidadPresentacion = @UnidadPresentacion, " +
                    "IdPresentacion = @IdPresentacion, PrecioUnitario = @PrecioUnitario, Puntos = @Puntos, Paquete = @Paquete, precioCDR = @precioCDR, Promocion = @Promocion, " +
                    "PuntosPromocion = @PuntosPromocion, LineaCDR = @LineaCDR, Corazones = @Corazones, Canal = @Canal, Pais = @Pais WHERE IdProducto = @IdProducto", producto) > 0;
            }
        }

        public bool ActualizarProductoXPais(List<ProductoPais> productosPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Dapper runs the update once per list item and adds up the rows changed. The
                // result is true if any item matched, and false for an empty list.
                return cn.Execute("UPDATE ProductoPais SET Nombre = @Nombre, IdProductoPeruShop = @IdProductoPeruShop, Foto = @Foto, Pais = @Pais, Prod_Promo = @Prod_Promo " +
                    "WHERE IdProductoxPais = @IdProductoxPais", productosPais) > 0;
            }
        }

        // Quita la fila del producto en ese país con el stock de los CDR para ese código; el producto se va con su última fila.
        public bool EliminarProducto(string idProducto, string productoPais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Only this delete's count decides the result. The country code is trimmed the
                // same way in both deletes.
                int filas = cn.Execute("DELETE FROM ProductoPais WHERE IdProducto = @idProducto AND IdProductoxPais = @productoPais", new { idProducto, productoPais = productoPais.Trim() });
                cn.Execute("DELETE FROM StockCDR WHERE IDProducto = @idProducto AND IDProductoXPais = @productoPais", new { idProducto, productoPais = productoPais.Trim() });
                // Must run after the ProductoPais delete, so the master row goes only when its
                // last country row has gone.
                cn.Execute("DELETE FROM Producto WHERE IdProducto = @idProducto AND NOT EXISTS (SELECT 1 FROM ProductoPais WHERE IdProducto = @idProducto)", new { idProducto });
                return filas > 0;
            }
        }

        public List<CombosProducto> ListaComboLinea()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists product lines for a selection list, sorted by id.
                return cn.Query<CombosProducto>("SELECT idLinea, nombreLinea FROM LineaProducto ORDER BY idLinea").ToList();
            }
        }

        public List<CombosProducto> ListaComboPresentacion()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists presentations for a selection list, sorted by id.
                return cn.Query<CombosProducto>("SELECT idPresentacion, nombrePresentacion FROM Presentacion ORDER BY idPresentacion").ToList();
            }
        }

        public List<PaqueteNatura> ListaComboPaquete()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Lists only the id and name of each bundle, sorted by id.
                return cn.Query<PaqueteNatura>("SELECT idPaquete, nombrePaquete FROM PaqueteNatura ORDER BY idPaquete").ToList();
            }
        }
    }
}
