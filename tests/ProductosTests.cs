/*
 * Checks the product admin page and three pages built on its products: sales rules, single
 * promotions, and purchase-type or package promotions. CrearProducto makes each test's product
 * through the page itself and returns its code and Peru row code as p[0] and p[1]. Every later
 * call keys on those two values. Each page is driven by the admin it accepts (admin1, admin2 or
 * admin3). The same calls are repeated through Ajeno as refused callers. Direct SQL or a later
 * listing then shows that those calls left the data unchanged.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace Tests
{
    [Collection("Sitio")]
    public class ProductosTests
    {
        /// <summary>
        /// Page path ending in a slash, so a page method name can be appended directly.
        /// </summary>
        private const string Productos = "GestionarProductos.aspx/";

        // Registers a product with one Peru row through the page, as its script does; answers its code and its Peru row's code.
        private static string[] CrearProducto(string nombre, string linea = "01", string precio = "45.50")
        {
            // admin1 is the admin the product page accepts; admin2 is refused in the test below.
            var admin = Sitio.Administrador("admin1");
            // The page is asked for a fresh code before registering, as the page's script does, so
            // each call creates a distinct product.
            string codigo = (string)Sitio.Metodo(admin, Productos + "CodigoGenerado", new { });
            Assert.True((bool)Sitio.Metodo(admin, Productos + "RegistrarProducto", Registro(codigo, nombre, linea, precio)));
            // Single() holds because a newly registered product has just the one Peru row from
            // Registro; element 0 is the product code and element 1 is that row's IdProductoxPais.
            return new[] { codigo, (string)Sitio.Metodo(admin, Productos + "ListarProductoXIdProducto", new { idProductoSend = codigo }).Single()["IdProductoxPais"] };
        }

        /// <summary>
        /// Property names must match the RegistrarProducto parameter names exactly, because the
        /// object is sent as the method's named arguments. Numbers travel as strings. PPais carries
        /// one Peru row (Pais "01"). linea defaults to "01"; the Beauty Plus test passes "04".
        /// </summary>
        private static object Registro(string codigo, string nombre, string linea = "01", string precio = "45.50")
        {
            return new
            {
                codigoPro = codigo, lineaPro = linea, unidadPro = "GR", contenidoPro = "500", presentacionPro = "1", codigoPresentacionPro = "03",
                precioPro = precio, puntosPro = "20.5", PPais = new[] { new { Nombre = nombre, IdProductoPeruShop = "7001", Foto = "a.png", Pais = "01", Prod_Promo = false } },
                idpaquetePro = "00", preciocdrPro = "30.25", promocionPro = "false", puntoPro = "1.5", LineaCDRPro = "01", corazonesPro = "2", canalPro = "1", paisPro = "01"
            };
        }

        // A page method called by someone that the page's Page_Load sends away (anonymous when no user is named).
        private static JToken Ajeno(string ruta, object parametros, string usuario = null)
        {
            // A null user means an anonymous client; otherwise the named admin is used, one that
            // the target page does not accept.
            return Sitio.Metodo(usuario == null ? Sitio.Cliente() : Sitio.Administrador(usuario), ruta, parametros);
        }

        [Fact]
        public void RegistraProductoConStockCeroPorCDRActualizaYSoloBorranLosDocumentosNombrados()
        {
            // With this CDR registered, each new product is expected to get a stock row for it.
            Sitio.CDR("70000941");
            var admin = Sitio.Administrador("admin1");
            // Line "04" must be offered, since LaLineaBeautyPlusNoEntraAlStock registers a product
            // in it.
            Assert.Contains(Sitio.Metodo(admin, Productos + "GetLinea", new { }), l => (string)l["idLinea"] == "04");
            Assert.NotEmpty(Sitio.Metodo(admin, Productos + "GetPresentacion", new { }));
            Assert.NotEmpty(Sitio.Metodo(admin, Productos + "GetPaquetes", new { }));

            // Tried both anonymously and as admin2; the count below shows neither attempt wrote a
            // product row.
            Assert.False((bool)Ajeno(Productos + "RegistrarProducto", Registro("PAJENO1", "Producto Ajeno")));
            Assert.False((bool)Ajeno(Productos + "RegistrarProducto", Registro("PAJENO1", "Producto Ajeno"), "admin2"));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM Producto WHERE IdProducto = 'PAJENO1'"));
            // A refused listing answers JSON null instead of a list.
            Assert.Equal(JTokenType.Null, Ajeno(Productos + "ListaProductos", new { }).Type);

            string[] p = CrearProducto("Colageno Test");
            Assert.Equal(JTokenType.Null, Ajeno(Productos + "ListarProductoXIdProducto", new { idProductoSend = p[0] }).Type);
            // Uses country "02" and a distinct name, so the count below can only find a row
            // written by this refused call.
            Assert.False((bool)Ajeno(Productos + "RegistrarProductoPais", new
            {
                PPais = new[] { new { IdProducto = p[0], Nombre = "Colageno Ajeno", IdProductoPeruShop = "8002", Foto = "b.png", Pais = "02", Prod_Promo = false } },
                lineaPro = "01", idProdu = p[0]
            }));
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM ProductoPais WHERE Nombre = 'Colageno Ajeno'"));
            // Once a product exists, the generated code moves on, so the next registration gets
            // another code.
            Assert.NotEqual(p[0], (string)Sitio.Metodo(admin, Productos + "CodigoGenerado", new { }));
            var fila = Sitio.Metodo(admin, Productos + "ListaProductos", new { }).Single(x => (string)x["IdProducto"] == p[0]);
            // The string "45.50" sent at registration is read back as the decimal 45.5.
            Assert.Equal(45.5m, (decimal)fila["PrecioUnitario"]);
            Assert.Equal("Colageno Test", (string)fila["NombreProducto"]);
            // New products start with zero stock for the CDR; 0L means the query answers a long.
            Assert.Equal(0L, Sitio.Sql("SELECT Cantidad FROM StockCDR WHERE DNICDR = '70000941' AND IDProductoXPais = '" + p[1] + "'"));
            // The trailing space in the LIKE pattern keeps a code such as P1 from also matching
            // the audit entry of P10.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM Modificaciones WHERE Accion = 'Crear Producto' AND Detalle LIKE 'CodigoP: " + p[0] + " %'"));

            // a new country row gets its own code and its zero stock row
            Assert.True((bool)Sitio.Metodo(admin, Productos + "RegistrarProductoPais", new
            {
                PPais = new[] { new { IdProducto = p[0], Nombre = "Colageno Test BO", IdProductoPeruShop = "8001", Foto = "b.png", Pais = "02", Prod_Promo = false } },
                lineaPro = "01", idProdu = p[0]
            }));
            // The product now has its Peru row and this Bolivian row; the Bolivian one is picked
            // by Pais "02".
            var paises = Sitio.Metodo(admin, Productos + "ListarProductoXIdProducto", new { idProductoSend = p[0] });
            string boliviano = (string)paises.Single(x => (string)x["Pais"] == "02")["IdProductoxPais"];
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM StockCDR WHERE DNICDR = '70000941' AND IDProductoXPais = '" + boliviano + "' AND Cantidad = 0"));

            // The update payload uses other names than Registro (medidaPro, unidadesPPro),
            // matching ActualizarProducto's parameters. PPais names the existing Peru row by p[1],
            // so that row is updated in place with a new photo and Prod_Promo set to true.
            object Cambio(string codigo, string precio) => new
            {
                codigoPro = codigo, medidaPro = "GR", contenidoPro = "500", codigoPresentacionPro = "03", unidadesPPro = "1", lineaPro = "01", precioPro = precio, canalPro = "1",
                puntosPro = "20.5", idpaquetePro = "00", preciocdrPro = "30.25", promocionPro = "false", puntoPro = "1.5",
                PPais = new[] { new { IdProductoxPais = p[1], IdProducto = p[0], Nombre = "Colageno Test", IdProductoPeruShop = "7001", Foto = "c.png", Pais = "01", Prod_Promo = true } },
                LineaCDRPro = "01", corazonesPro = "2", paisPro = "01"
            };
            Assert.True((bool)Sitio.Metodo(admin, Productos + "ActualizarProducto", Cambio(p[0], "49.90")));
            // The refused update tries price 1.00; the check below still reads 49.9, so it changed
            // nothing.
            Assert.False((bool)Ajeno(Productos + "ActualizarProducto", Cambio(p[0], "1.00")));
            // A product code that does not exist makes the update answer false.
            Assert.False((bool)Sitio.Metodo(admin, Productos + "ActualizarProducto", Cambio("PNOEXISTE", "1.00")));
            Assert.Equal(49.9m, (decimal)Sitio.Metodo(admin, Productos + "ListaProductos", new { }).First(x => (string)x["IdProducto"] == p[0])["PrecioUnitario"]);
            // The new photo of the Peru row is copied into the CDR's stock row.
            Assert.Equal("c.png", Sitio.Sql("SELECT Imagen FROM StockCDR WHERE DNICDR = '70000941' AND IDProductoXPais = '" + p[1] + "'"));

            // Neither admin2 nor an anonymous client can delete; the count of 2 shows both country
            // rows survived.
            Assert.False((bool)Sitio.Metodo(Sitio.Administrador("admin2"), Productos + "EliminarFilaProducto", new { idProducto = p[0], productoPais = p[1] }));
            Assert.False((bool)Ajeno(Productos + "EliminarFilaProducto", new { idProducto = p[0], productoPais = p[1] }));
            Assert.Equal(2, Sitio.Metodo(admin, Productos + "ListarProductoXIdProducto", new { idProductoSend = p[0] }).Count());
            Assert.True((bool)Sitio.Metodo(admin, Productos + "EliminarFilaProducto", new { idProducto = p[0], productoPais = p[1] }));
            // Deleting the Peru row leaves the Bolivian row as the only one.
            Assert.Equal(boliviano, (string)Sitio.Metodo(admin, Productos + "ListarProductoXIdProducto", new { idProductoSend = p[0] }).Single()["IdProductoxPais"]);

            // a product image is deleted by the page's admins only
            string imagen = System.IO.Path.Combine(Sitio.raiz, "site", "products", "prueba-ajena.png");
            // The file is written under the site's products folder; the page method receives only
            // the file name.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(imagen));
            System.IO.File.WriteAllText(imagen, "x");
            Assert.False((bool)Ajeno(Productos + "EliminarImagen", new { imagen = "prueba-ajena.png" }));
            // The file still being there proves the refused call deleted nothing.
            Assert.True(System.IO.File.Exists(imagen));
            Assert.True((bool)Sitio.Metodo(admin, Productos + "EliminarImagen", new { imagen = "prueba-ajena.png" }));
            Assert.False(System.IO.File.Exists(imagen));
        }

        [Fact]
        public void ElProductoBorradoSeLlevaSuStockYElSiguienteTieneUnaFilaPorCDR()
        {
            // A CDR of its own, so the stock counts below are not mixed up with the other tests'
            // CDRs.
            Sitio.CDR("70000942");
            var admin = Sitio.Administrador("admin1");
            string[] p = CrearProducto("Producto Borrado Test");
            Assert.True((bool)Sitio.Metodo(admin, Productos + "EliminarFilaProducto", new { idProducto = p[0], productoPais = p[1] }));
            // Counted across all CDRs: deleting the row removes every stock row of it, not just
            // this CDR's.
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM StockCDR WHERE IDProductoXPais = '" + p[1] + "'"));
            string[] nuevo = CrearProducto("Producto Nuevo Test");
            // The next product still gets exactly one stock row for the CDR after a delete.
            Assert.Equal(1L, Sitio.Sql("SELECT COUNT(*) FROM StockCDR WHERE DNICDR = '70000942' AND IDProductoXPais = '" + nuevo[1] + "'"));
        }

        [Fact]
        public void LaLineaBeautyPlusNoEntraAlStock()
        {
            Sitio.CDR("70000941");
            // Registered in line "04"; the count below spans all CDRs and expects no stock row for
            // the product at all.
            string[] p = CrearProducto("Crema Beauty Test", "04");
            Assert.Equal(0L, Sitio.Sql("SELECT COUNT(*) FROM StockCDR WHERE IDProducto = '" + p[0] + "'"));
        }

        [Fact]
        public void ReglasDeVentaPorProducto()
        {
            string[] p = CrearProducto("Producto Regla Test");
            // Periods are inserted straight into the table with day/month/year dates, one long
            // past and one far ahead, to check the date filter below.
            Sitio.Sql("INSERT INTO PeriodoComision (nombre, fechaInicio, fechaFin) VALUES ('PASADO', '1/1/2020', '31/1/2020'), ('FUTURO', '1/1/2090', '31/1/2090')");
            var admin = Sitio.Administrador("admin1");
            const string Pagina = "ReglasProductosVD.aspx/";
            // Exactly two countries, in this order.
            Assert.Equal(new[] { "01", "02" }, Sitio.Metodo(admin, Pagina + "GetPais", new { }).Select(x => (string)x["Codigo"]));
            Assert.Contains(Sitio.Metodo(admin, Pagina + "ListaProductoReglasVD", new { Pais = "01" }), x => (string)x["ProductoPais"] == p[1]);
            // Only periods that have not ended are listed: FUTURO is in and PASADO is out.
            var periodos = Sitio.Metodo(admin, Pagina + "ListarPeriodoComisionMayorIgualActual", new { }).Select(x => (string)x["nombre"]).ToList();
            Assert.Contains("FUTURO", periodos);
            Assert.DoesNotContain("PASADO", periodos);

            var regla = new { UnidadesConsultor = 2, PeriodoConsultor = 1, AntiguedadConsultor = 3, UnidadesPatrocinador = 4, PeriodoPatrocinador = 1, AntiguedadPatrocinador = 6 };
            // The answers of the refused calls are ignored; Single() at the next lookup would
            // throw if either had added a rule.
            Ajeno(Pagina + "RegistroReglasProductosVD", new { objReglas_X_Producto = regla, idProductoXPais = p[1], Pais = "01" });
            Ajeno(Pagina + "RegistroReglasProductosVD", new { objReglas_X_Producto = regla, idProductoXPais = p[1], Pais = "01" }, "admin2");
            Assert.Equal(JTokenType.Null, Ajeno(Pagina + "Lista_Reglas_X_Productos", new { }).Type);
            Sitio.Metodo(admin, Pagina + "RegistroReglasProductosVD", new { objReglas_X_Producto = regla, idProductoXPais = p[1], Pais = "01" });
            int id = (int)Sitio.Metodo(admin, Pagina + "Lista_Reglas_X_Productos", new { }).Single(x => (string)x["IdProductoXPais"] == p[1])["IdRegla"];
            // Only UnidadesConsultor is sent; the value 5 read back below shows that this update
            // took effect.
            Sitio.Metodo(admin, Pagina + "ActualizarReglasProductosVD", new { objReglasVD = new { UnidadesConsultor = 5 }, idProductoXPais = p[1], idRegla = id, Pais = "01" });
            // The refused update (9) and delete are checked together by the read below, which
            // still finds one rule with 5.
            Ajeno(Pagina + "ActualizarReglasProductosVD", new { objReglasVD = new { UnidadesConsultor = 9 }, idProductoXPais = p[1], idRegla = id, Pais = "01" });
            Ajeno(Pagina + "EliminarReglasProductosVD", new { idRegla = id });
            Assert.Equal(5, (int)Sitio.Metodo(admin, Pagina + "Lista_Datos_Regla_VD", new { IdRegla = id }).Single()["UnidadesConsultor"]);
            Sitio.Metodo(admin, Pagina + "EliminarReglasProductosVD", new { idRegla = id });
            Assert.Empty(Sitio.Metodo(admin, Pagina + "Lista_Datos_Regla_VD", new { IdRegla = id }));
            // After the delete the rule is gone from both its detail query and the full list.
            Assert.DoesNotContain(Sitio.Metodo(admin, Pagina + "Lista_Reglas_X_Productos", new { }), x => (int)x["IdRegla"] == id);
        }

        [Fact]
        public void PromocionUnicaPorNombreDeProducto()
        {
            string[] p = CrearProducto("Producto Promo Test");
            // This page is driven as admin2; admin1 is one of its refused callers.
            var admin = Sitio.Administrador("admin2");
            const string Pagina = "PromocionUnica.aspx/";
            Assert.False((bool)Ajeno(Pagina + "RegistrarPromoUnica", new { nom_promoSend = "Producto Promo Test", fecInicioSend = "01/01/2027", fecFinSend = "31/01/2027", estado_genSend = "true", cantidadSend = "9" }));
            Assert.Equal(JTokenType.Null, Ajeno(Pagina + "ListaPromocion", new { }, "admin1").Type);
            // The name carries a trailing space yet still links to the product, because the
            // promotion is then found by p[1].
            Assert.True((bool)Sitio.Metodo(admin, Pagina + "RegistrarPromoUnica", new { nom_promoSend = "Producto Promo Test ", fecInicioSend = "01/01/2027", fecFinSend = "31/01/2027", estado_genSend = "true", cantidadSend = "2" }));
            var promo = Sitio.Metodo(admin, Pagina + "ListaPromocion", new { }).Single(x => (string)x["ProductoPais"] == p[1]);
            int id = (int)promo["IdPromo"];
            Assert.Equal(2, (int)promo["Cantidad"]);
            // At least one, not exactly one, since other tests may have left promotions behind.
            Assert.True((int)Sitio.Metodo(admin, Pagina + "ListaCantPromoUnica", new { }) >= 1);
            // The active promotion code comes back as a string, hence id.ToString().
            Assert.Equal(id.ToString(), (string)Sitio.Metodo(admin, Pagina + "ListaCodigoPromoActiva", new { }));

            // The end date becomes 28/02/2027, the state false and the quantity 3.
            Assert.True((bool)Sitio.Metodo(admin, Pagina + "ActualizarPromocionUnica", new { id_promoSend = id.ToString(), nom_promoSend = "Producto Promo Test", fecInicioSend = "01/01/2027", fecFinSend = "28/02/2027", estado_genSend = "false", cantidadSend = "3" }));
            // The refused update would have moved the end date to 31/12/2027; the read below still
            // sees 28/02/2027.
            Assert.False((bool)Ajeno(Pagina + "ActualizarPromocionUnica", new { id_promoSend = id.ToString(), nom_promoSend = "Producto Promo Test", fecInicioSend = "01/01/2027", fecFinSend = "31/12/2027", estado_genSend = "true", cantidadSend = "9" }));
            // An id that matches no promotion makes the update answer false.
            Assert.False((bool)Sitio.Metodo(admin, Pagina + "ActualizarPromocionUnica", new { id_promoSend = "999999", nom_promoSend = "Producto Promo Test", fecInicioSend = "01/01/2027", fecFinSend = "31/12/2027", estado_genSend = "true", cantidadSend = "9" }));
            promo = Sitio.Metodo(admin, Pagina + "ListaPromocion", new { }).Single(x => (int)x["IdPromo"] == id);
            Assert.Equal("28/02/2027", (string)promo["FechaFin"]);
            Assert.False((bool)promo["Estado"]);
            // With its state now false, the promotion is no longer the one given as active.
            Assert.NotEqual(id.ToString(), (string)Sitio.Metodo(admin, Pagina + "ListaCodigoPromoActiva", new { }));
        }

        [Fact]
        public void PromocionUnicaPorTipoDeCompraYPorPaquete()
        {
            string[] p = CrearProducto("Producto TC Test");
            // This page is driven as admin3; anonymous clients and admin1 are refused.
            var admin = Sitio.Administrador("admin3");
            const string Pagina = "PromocionUnica_TipoCompra.aspx/";
            Assert.Contains(Sitio.Metodo(admin, Pagina + "ListaProducto", new { Pais = "01" }), x => (string)x["ProductoPais"] == p[1]);

            Ajeno(Pagina + "RegistroPromo_Unica_TC", new { objPromo_X_Producto = new { Maximo_uni = 3, Estado = true }, idProductoXPais = p[1], Pais = "01" });
            Ajeno(Pagina + "RegistroPromo_Unica_TC", new { objPromo_X_Producto = new { Maximo_uni = 3, Estado = true }, idProductoXPais = p[1], Pais = "01" }, "admin1");
            Assert.Equal(JTokenType.Null, Ajeno(Pagina + "Lista_Promo_Unica_TC_X_Productos", new { }).Type);
            Sitio.Metodo(admin, Pagina + "RegistroPromo_Unica_TC", new { objPromo_X_Producto = new { Maximo_uni = 3, Estado = true }, idProductoXPais = p[1], Pais = "01" });
            // Single() also proves that the two refused registrations added no promotion for the
            // product.
            var promo = Sitio.Metodo(admin, Pagina + "Lista_Promo_Unica_TC_X_Productos", new { }).Single(x => (string)x["IdProductoXPais"] == p[1]);
            int id = (int)promo["IdPromo"];
            Assert.Equal(3, (int)promo["Maximo_uni"]);
            // The maximum becomes 5 and the state false; the refused update and delete that follow
            // are checked by the read below.
            Sitio.Metodo(admin, Pagina + "ActualizarPromo_Unica_TC", new { objPromo = new { Maximo_uni = 5, Estado = false }, idProductoXPais = p[1], idPromo = id, Pais = "01" });
            Ajeno(Pagina + "ActualizarPromo_Unica_TC", new { objPromo = new { Maximo_uni = 9, Estado = true }, idProductoXPais = p[1], idPromo = id, Pais = "01" });
            Ajeno(Pagina + "EliminarPromo_Unica_TC", new { idPromo = id });
            var datos = Sitio.Metodo(admin, Pagina + "Lista_Datos_Promo_Unica_TC", new { IdPromo = id }).Single();
            Assert.Equal(5, (int)datos["Maximo_uni"]);
            Assert.False((bool)datos["Estado"]);
            Sitio.Metodo(admin, Pagina + "EliminarPromo_Unica_TC", new { idPromo = id });
            // After the delete, the promotion is no longer listed.
            Assert.DoesNotContain(Sitio.Metodo(admin, Pagina + "Lista_Promo_Unica_TC_X_Productos", new { }), x => (int)x["IdPromo"] == id);

            // package promotion: the first "00" item means no restriction of that kind; an update replaces the kinds
            Ajeno(Pagina + "RegistroPromo_Paquete", new
            {
                objPromo = new { IdProductoXPais = p[1], Pais = "01", Maximo_uni = 2, Obligatorio = true, Estado = true },
                lstTCliente = new[] { new { TipoCliente = "05" } }, lstTCompra = new[] { new { TipoCompra = "00" } }
            });
            // Two client types are given and the purchase type is "00", so each detail row should
            // have a client type and a null purchase type.
            Sitio.Metodo(admin, Pagina + "RegistroPromo_Paquete", new
            {
                objPromo = new { IdProductoXPais = p[1], Pais = "01", Maximo_uni = 2, Obligatorio = true, Estado = true },
                lstTCliente = new[] { new { TipoCliente = "05" }, new { TipoCliente = "06" } }, lstTCompra = new[] { new { TipoCompra = "00" } }
            });
            // Single() holds only if the refused package registration just above created nothing.
            int idU = (int)Sitio.Metodo(admin, Pagina + "Lista_PromoUnica_Paquetes", new { }).Single(x => (string)x["IdProductoXPais"] == p[1])["IdPromoU"];
            var detalle = Sitio.Metodo(admin, Pagina + "Lista_Detalle_PromoU_Paquetes", new { idPromoU = idU });
            // Ordered before comparing, because the test does not depend on the order in which
            // detail rows are listed.
            Assert.Equal(new[] { "05", "06" }, detalle.Select(x => (string)x["TipoCliente"]).OrderBy(x => x));
            Assert.All(detalle, x => Assert.Equal(JTokenType.Null, x["TipoCompra"].Type));

            // Client type "00" and purchase type "02" replace the earlier kinds, leaving a single
            // detail row with a null client type.
            Sitio.Metodo(admin, Pagina + "ActualizarPromo_Paquete", new
            {
                objPromo = new { IdPromoU = idU, IdProductoXPais = p[1], Pais = "01", Maximo_uni = 4, Obligatorio = false, Estado = true },
                lstTCliente = new[] { new { TipoCliente = "00" } }, lstTCompra = new[] { new { TipoCompra = "02" } }
            });
            Ajeno(Pagina + "ActualizarPromo_Paquete", new
            {
                objPromo = new { IdPromoU = idU, IdProductoXPais = p[1], Pais = "01", Maximo_uni = 9, Obligatorio = false, Estado = true },
                lstTCliente = new[] { new { TipoCliente = "00" } }, lstTCompra = new[] { new { TipoCompra = "03" } }
            });
            // Refused callers get JSON null from the detail listing.
            Assert.Equal(JTokenType.Null, Ajeno(Pagina + "Lista_Detalle_PromoU_Paquetes", new { idPromoU = idU }).Type);
            var nuevo = Sitio.Metodo(admin, Pagina + "Lista_Detalle_PromoU_Paquetes", new { idPromoU = idU }).Single();
            Assert.Equal(4, (int)nuevo["Maximo_uni"]);
            // Still "02" rather than the "03" sent by the refused update, so that update changed
            // nothing.
            Assert.Equal("02", (string)nuevo["TipoCompra"]);
            Assert.Equal(JTokenType.Null, nuevo["TipoCliente"].Type);
        }
    }
}
