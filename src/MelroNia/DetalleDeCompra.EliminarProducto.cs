/*
 * Removes one product, or the whole package it belongs to, from the cart kept in session and
 * returns the refreshed cart totals through a page web method. It first adds up the subtotals of
 * the rows that will go and subtracts them from the running totals stored in session. It then
 * deletes those rows from both the main cart list and the package list and writes both lists back.
 * The reduced cart is then checked against a series of promotion codes with point-based or
 * unit-based limits. Finally it calls AplicarDescuento, reprices delivery from the remaining
 * weight and the stored location, and packs everything into a RetornarDatosCarrito.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Modelos;
using static Modelos.ProductoV2;
using Negocios;
using System.Web;
using System.Web.Services;
using System.Linq;

namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>The codes limited to one unit under promotion 114 (the aromatherapy kits).</summary>
        private static readonly string[] CodigosPromocion114 = { "PP01221", "PP01222", "PP01223", "PP01224", "PP01225", "PP01226", "PP01227", "PP01228", "PP01229" };

        /// <summary>
        /// Exposed as a static web method, so it has no page instance and reads and writes all its
        /// state through HttpContext.Current.Session. The argument is a country-level product code,
        /// the same value stored in ProductoCarrito.Codigo.
        /// </summary>
        [WebMethod]
        public static RetornarDatosCarrito EliminarProducto(string idProdPais)
        {

            // These five sums hold exactly what is subtracted from the session totals further
            // down; a removed package contributes all of its rows, an unpackaged product
            // contributes one row.
            double sumCodigoSubtotal = 0;
            double sumCodigoSubtotalPuntosCorazones = 0;
            double sumCodigoSubtotalPuntos = 0;
            double sumSubTotalPuntosPromocion = 0;
            double sumCodigoSubtotalNeto = 0;
            // These are replaced at once by the session lists, so the new empty lists never reach
            // the session.
            var productosEnCarrito = new List<ProductoCarrito>();
            var productosEnCarritoEnPaquete = new List<ProductoCarrito>();
            // All three stay empty unless a promotion check below fires; an empty AccionPromocion
            // in the response means no quantity change is requested. A later check that fires
            // overwrites an earlier one, so only the last one survives.
            var productoAccion = "";
            var CantidadMaximaAccion = "";
            var productoProblema = "";
            RetornarDatosCarrito obj = null;

            // Translates the country product code into the base product id; that id selects the
            // product row here and matches CodigoValidar when package entries are removed.
            string idProducto = ProductoLN.getInstance().ObtenerIdProductoXIdProductoPais(idProdPais);
            List<Producto> lstProducto_ = ProductoNegocios.getInstance().ListarProductosByCodigo(idProducto);
            // Only the first listed product decides the package. "0" means the product is sold
            // alone, and any other value is a package id shared by several cart rows. An empty
            // list throws here, before the session is touched.
            string idPaqueteU = lstProducto_[0].idPaquete;

            // These are the same list objects held in session; RemoveAll below changes them in
            // place, and they are stored back under the same keys afterwards.
            productosEnCarrito = (List<ProductoCarrito>)(HttpContext.Current.Session["CarritoProducto"]);
            productosEnCarritoEnPaquete = (List<ProductoCarrito>)(HttpContext.Current.Session["CarritoProductoPaquete2"]);



            // Client id passed to every promotion lookup below.
            string id = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            foreach (var item in productosEnCarrito)
            {
                // Packaged case: every cart row with the same package id is added up, whatever its
                // code. For example, package rows with SubTotal 30 and 20 give sumCodigoSubtotal
                // 50.
                if (idPaqueteU != "0" && item.idPaquete == idPaqueteU)
                {
                    //Guardando los subtotales de cada codigo
                    sumCodigoSubtotal += item.SubTotal;
                    // The points, hearts and promotion points of each package row are collected
                    // the same way, so all five totals shrink consistently.
                    sumCodigoSubtotalPuntosCorazones += item.SubTotalCorazones;
                    sumCodigoSubtotalPuntos += item.SubTotalPuntos;
                    sumSubTotalPuntosPromocion += item.SubTotalPuntosPromocion;
                    // SubTotalNeto is summed separately because it is subtracted from MontoAPagar,
                    // not from SubTotal.
                    sumCodigoSubtotalNeto += item.SubTotalNeto;
                }
                else if(item.Codigo == idProdPais && item.idPaquete=="0")
                {
                    //Guardando los subtotales de cada codigo
                    sumCodigoSubtotal = item.SubTotal;
                    // Unpackaged case uses plain assignment, not +=, so if several unpackaged rows
                    // share the code, only the last one's values count.
                    sumCodigoSubtotalPuntosCorazones = item.SubTotalCorazones;
                    sumCodigoSubtotalPuntos = item.SubTotalPuntos;
                    sumSubTotalPuntosPromocion = item.SubTotalPuntosPromocion;
                    // The net subtotal of that single row will be taken off MontoAPagar.
                    sumCodigoSubtotalNeto = item.SubTotalNeto;
                }
            }

            // The stored subtotal and amount to pay are rounded to 2 decimals before the removed
            // amounts are subtracted. The difference itself is stored unrounded.
            double SubTotalDatabase = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotal"]), 2);
            double ImporteTotalDatabase = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2);

            double SubTotalPuntosDatabase = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
            // Stores a double in session; the promotion checks below cast
            // Session["SubTotalPuntos"] straight to double and rely on this assignment having run
            // first. For example, 150.456 rounds to 150.46, and removing 40 points leaves 110.46.
            HttpContext.Current.Session["SubTotalPuntos"] = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2) - sumCodigoSubtotalPuntos;
            // Hearts and promotion points follow the same round-then-subtract rule as points.
            HttpContext.Current.Session["SubTotalCorazones"] = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalCorazones"]), 2) - sumCodigoSubtotalPuntosCorazones;
            HttpContext.Current.Session["SubTotalPuntosPromocion"] = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2) - sumSubTotalPuntosPromocion;
            // Example: a stored SubTotal of 120.5 with a removed subtotal of 50 leaves 70.5.
            HttpContext.Current.Session["SubTotal"] = SubTotalDatabase - sumCodigoSubtotal;

            // The amount to pay is reduced by the net subtotal, not by the gross one used for
            // SubTotal.
            HttpContext.Current.Session["MontoAPagar"] = ImporteTotalDatabase - sumCodigoSubtotalNeto;

            //Eliminando del Session y del carrito::
            if (idPaqueteU == "0") {
                // Unpackaged removal deletes every package-list entry with this code, but only the
                // cart rows with this code that carry no package, so package rows holding the same
                // code stay.
                productosEnCarritoEnPaquete.RemoveAll(x => x.Codigo == idProdPais);
                productosEnCarrito.RemoveAll(x => x.Codigo == idProdPais && x.idPaquete == "0");
            } else {
                // Packaged removal deletes package-list entries whose CodigoValidar is the base
                // product id, and then every cart row of that package.
                productosEnCarritoEnPaquete.RemoveAll(x => x.CodigoValidar == idProducto);
                // Removes the rows whose subtotals were summed in the packaged branch above, so
                // the totals and the list stay in step.
                productosEnCarrito.RemoveAll(x => x.idPaquete == idPaqueteU);
            }

            // Writing the lists back keeps the session keys pointing at the updated lists that the
            // response count reads at the end.
            HttpContext.Current.Session["CarritoProducto"] = productosEnCarrito;
            HttpContext.Current.Session["CarritoProductoPaquete2"] = productosEnCarritoEnPaquete;


            // The point-based checks run on the cart after removal, using the already-reduced
            // points total, so removing a product can shrink what a promotion item is allowed.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01140"))
            {
                // Points left in the cart after the subtraction above.
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01140";
                var idpromocion = 118;
                // Points the data layer returns for this client under promotion 118; they are
                // added to the cart points.
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                // Quantity of the first cart row with this code; with no such row FirstOrDefault
                // gives the default value.
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // One unit is allowed per 60 combined points, rounded down by the int cast and
                // capped at 10000. Example: 100 cart points plus 30 stored gives 130/60 = 2.16, so
                // the allowance is 2.
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 60,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                // Under 60 combined points the allowance is 0 and the item is flagged for removal.
                if (alExceder==0)
                {
                    productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                    // Example: with an allowance of 2 and 3 units in the cart, the response asks
                    // for the quantity to be set to 2.
                    productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }
            

            // Tiered promotion 119: the allowance comes from point bands instead of a divisor, and
            // units already recorded in the data layer are subtracted from it.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01307"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01307";
                var idpromocion = 119;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
                // Units of this code already recorded for the client under the promotion; they use
                // up the allowance.
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();                 
                var alExceder = 0; 
                // Bands on combined points: below 50 gives 0, 50 to 79.99 gives 1, 80 to 109.99
                // gives 2, and 110 or more gives 3.
                if(((PuntosCarrito+puntos)< 50)){alExceder= 0;} 
                else if(((PuntosCarrito+puntos)< 80)){alExceder= 1;} 
                else if(((PuntosCarrito+puntos)< 110)){alExceder= 2;} 
                else {alExceder= 3;}
                // Example: 90 combined points gives 2; with 1 unit recorded, 1 unit remains, so 2
                // units in the cart turn into "Actualizar" with a maximum of 1.
                var unidadesMaximasCrearBD = alExceder - unidadesDisponiblesBD;
                // Zero or less (more units recorded than the allowance) produces "Eliminar".
                if (unidadesMaximasCrearBD<=0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (unidadesMaximasCrearBD < unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = unidadesMaximasCrearBD.ToString();
                }              
            }            

            // Same promotion id as the tier check above, but this code uses a divisor of 30 points
            // per unit instead of bands.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01313"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01313";
                var idpromocion = 119;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // Example: 75 combined points / 30 = 2.5, so the allowance is 2. Below 30 points
                // it is 0, which flags removal.
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 30,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                    productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                    productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }            
            // Promotion 120 repeats the divisor-60 rule for this code.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01308"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01308";
                var idpromocion = 120;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // One unit per 60 combined points, rounded down and capped at 10000.
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 60,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                    productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                    productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }
            

            // This code shares promotion 120 but uses the divisor-30 rule.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01314"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01314";
                var idpromocion = 120;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // Example: 29 combined points gives 0, so the item is flagged for removal.
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 30,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                    productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                    productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }              
            // Promotion 121 uses the banded allowance minus units already recorded, as in the 119
            // tier check.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01309"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01309";
                var idpromocion = 121;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();                 
                var alExceder = 0; 
                if(((PuntosCarrito+puntos)< 50)){alExceder= 0;} 
                else if(((PuntosCarrito+puntos)< 80)){alExceder= 1;} 
                else if(((PuntosCarrito+puntos)< 110)){alExceder= 2;} 
                else {alExceder= 3;}
                // Example: 120 combined points gives 3; with 3 units recorded the result is 0,
                // which leads to "Eliminar".
                var unidadesMaximasCrearBD = alExceder - unidadesDisponiblesBD;
                if (unidadesMaximasCrearBD<=0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (unidadesMaximasCrearBD < unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = unidadesMaximasCrearBD.ToString();
                }              
            }            

            // Promotion 122 uses the divisor-60 rule for this code.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01142"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01142";
                var idpromocion = 122;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // Example: 59.99 combined points rounds down to an allowance of 0.
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 60,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }            

            // Promotion 122 again, with the divisor-30 rule for this code.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01315"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01315";
                var idpromocion = 122;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 30,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }            

            // Promotion 123 uses the banded rule minus recorded units.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01310"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01310";
                var idpromocion = 123;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();                 
                var alExceder = 0; 
                if(((PuntosCarrito+puntos)< 50)){alExceder= 0;} 
                else if(((PuntosCarrito+puntos)< 80)){alExceder= 1;} 
                else if(((PuntosCarrito+puntos)< 110)){alExceder= 2;} 
                else {alExceder= 3;}
                // Example: 60 combined points gives 1; with nothing recorded, 1 remains, so 2 cart
                // units are cut to 1.
                var unidadesMaximasCrearBD = alExceder - unidadesDisponiblesBD;
                if (unidadesMaximasCrearBD<=0)
                {
                    productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (unidadesMaximasCrearBD < unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = unidadesMaximasCrearBD.ToString();
                }              
            }            

            // Promotion 123 with the divisor-30 rule for this code.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01316"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01316";
                var idpromocion = 123;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 30,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }            

            // Promotion 124 uses the divisor-60 rule.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01311"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01311";
                var idpromocion = 124;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                var alExceder = (int) Math.Min((PuntosCarrito + puntos) / 60,10000);
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }            

            // Promotion 125 uses the banded rule minus recorded units.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01312"))
            {
                var PuntosCarrito = (double)(HttpContext.Current.Session["SubTotalPuntos"]);
                string ProductoxPais_Promo = "PP01312";
                var idpromocion = 125;
                var puntos = CompraNegocios.getInstance().PuntosDisponiblesBD2(id, idpromocion);
               
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();                 
                var alExceder = 0; 
                if(((PuntosCarrito+puntos)< 50)){alExceder= 0;} 
                else if(((PuntosCarrito+puntos)< 80)){alExceder= 1;} 
                else if(((PuntosCarrito+puntos)< 110)){alExceder= 2;} 
                else {alExceder= 3;}
                // A negative result, such as allowance 1 with 2 recorded, also falls into the
                // removal branch.
                var unidadesMaximasCrearBD = alExceder - unidadesDisponiblesBD;
                if (unidadesMaximasCrearBD<=0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (unidadesMaximasCrearBD < unidadesCarrito)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = unidadesMaximasCrearBD.ToString();
                }              
            }            


            // Because this check and the next one run last, their outcome takes the place of any
            // point-based result set above. Here the limit is a fixed 3 units under promotion 114.
            if (productosEnCarrito.Select(x => x.Linea).Contains("11") || productosEnCarrito.Select(x => x.Linea).Contains("12"))
            {
                // The code checked is the first cart row on line 11 or 12.
                var ProductoxPais_Promo = productosEnCarrito.Where(x => x.Linea == "11" || x.Linea == "12").Select(x => x.Codigo).FirstOrDefault();
                var idpromocion = 114;
              
                // Units already recorded for this client count against the fixed limit together
                // with the cart quantity.
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // Fixed at 3, so the first branch below is not taken and only the "Actualizar"
                // path can fire.
                var alExceder = 3;
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito + unidadesDisponiblesBD)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }
            // Any one of these codes triggers a limit of 1 unit under promotion 114, checked on
            // the first cart row holding one of them.
            if (productosEnCarrito.Select(x => x.Codigo).Contains("PP01221") || productosEnCarrito.Select(x => x.Codigo).Contains("PP01222")
                || productosEnCarrito.Select(x => x.Codigo).Contains("PP01223") || productosEnCarrito.Select(x => x.Codigo).Contains("PP01224")
                || productosEnCarrito.Select(x => x.Codigo).Contains("PP01225") || productosEnCarrito.Select(x => x.Codigo).Contains("PP01226")
                || productosEnCarrito.Select(x => x.Codigo).Contains("PP01227") || productosEnCarrito.Select(x => x.Codigo).Contains("PP01228")
                || productosEnCarrito.Select(x => x.Codigo).Contains("PP01229"))
            {
                // Picks the first cart code, in cart order, that appears in CodigosPromocion114;
                // the condition above ensures there is one.
                var ProductoxPais_Promo = productosEnCarrito.Select(x => x.Codigo).FirstOrDefault(c => CodigosPromocion114.Contains(c));
                var idpromocion = 114;
              
                // Recorded units of that single code count toward a limit of 1.
                var unidadesDisponiblesBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(id, ProductoxPais_Promo, idpromocion);
                var unidadesCarrito = productosEnCarrito.Where(x => x.Codigo == ProductoxPais_Promo).Select(x=>x.Cantidad).FirstOrDefault();
                // Fixed at 1, so any recorded unit plus one in the cart, or 2 cart units, triggers
                // "Actualizar" with a maximum of 1.
                var alExceder = 1;
                var tipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
                if (alExceder==0)
                {
                   productoAccion = "Eliminar";
                    productoProblema = ProductoxPais_Promo;
                }
                else if (alExceder< unidadesCarrito + unidadesDisponiblesBD)
                {
                   productoAccion = "Actualizar";
                    productoProblema = ProductoxPais_Promo;
                    CantidadMaximaAccion = alExceder.ToString();
                }
           
                
            }     

            // Called with the selected purchase type after the rows are removed and the totals
            // reduced, so it works on the reduced cart; the response below reads the totals from
            // session after this call.
            AplicarDescuento(HttpContext.Current.Session["sTipoCompraSelect"].ToString(),0);
            
            // Cleared in session before the response is built.
            HttpContext.Current.Session["RecalculatePrices"] = false;
            // The delivery location saved in session; a missing entry makes the property reads
            // below throw.
            var DataDelivery = (DataDelivery)HttpContext.Current.Session["DataDelivery"];
            Cliente.Data_For_Delivery_Calculation delivery = new Cliente.Data_For_Delivery_Calculation();
            // Weight is the sum of unit weight times quantity over the remaining rows. Example:
            // 0.5×2 + 1.2×1 = 2.2.
            delivery.peso = productosEnCarrito.Sum(x=>x.Peso*x.Cantidad);
            delivery.departamento = DataDelivery.DepartamentoId;
            delivery.provincia = DataDelivery.ProvinciaId;
            delivery.distrito = DataDelivery.DistritoId;
            // The delivery price is recomputed for the reduced weight at the stored department,
            // province and district, saved in session and read back into the response.
            var deliveryprecio = CompraNegocios.getInstance().GetPriceDeliveryVD(delivery);
            HttpContext.Current.Session["PrecioDelivery"] = deliveryprecio;

            // Mensaje carries the number of remaining cart rows as a string, Total is the
            // unrounded session subtotal as text, and the numeric fields are rounded to 2
            // decimals. The promotion fields take whatever the last firing check set, or empty
            // strings.
            obj = new RetornarDatosCarrito()
            {
                
                Mensaje = ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"]).Count().ToString(),
                Total = HttpContext.Current.Session["SubTotal"].ToString(),
                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                PrecioDelivery = Math.Round(Convert.ToDouble(HttpContext.Current.Session["PrecioDelivery"]), 2),
                
                AccionPromocion = productoAccion,
                ProductoAccion = productoProblema,
                CantidadMaximaAccion = CantidadMaximaAccion,
                EditTypePurchase = false

            };

            // EditTypePurchase is always false from this method.
            return obj;

        }

       

    }

}
