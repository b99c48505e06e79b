/*
 * Prices each cart line by purchase type, product line and client type, using package discounts
 * and values kept in the ASP.NET session, and checks and adjusts store stock for the cart.
 * AplicarDescuento reads the cart and its package lines from session and calls ObtenerSubTotalNeto
 * for every line, which sometimes hands off to ObtenerSubTotalNetoLineaGeneral for a package-table
 * lookup. The results are written back into the same session lists, and the total goes to
 * MontoAPagar. GuardarIDCombos stores the combo selections that the stock check and later pricing
 * read back from session, so it has to run before them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using Negocios;
using Modelos;
using System.Web.Services;
using System.Globalization;

namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Picks the net price by testing the purchase type first and the product line second, then
        /// applies either a fixed rate or a fraction read from packages or the session. For
        /// example, subTotal 100 on line "02" for client type "03" gives 80. Session keys
        /// PatrocinadorPackete, IdCliente, SubTotalPuntos, SubTotal and Discount are read here.
        /// </summary>
        private static double ObtenerSubTotalNeto(string tipoCompraSeleccionado, string packeteSocio, double subTotal, string tipCliente, string lineaDelProducto, double points, double subtractionPoints)
        {
            string patrocinadorPackete = Convert.ToString(HttpContext.Current.Session["PatrocinadorPackete"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // The session points are rounded to two decimals before the adjustment, so 120.456
            // becomes 120.46. With the 0, 0 passed by AplicarDescuento that stays 120.46, and this
            // value drives GetUserDiscounts below.
            double pointsPurchase = (Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2) - subtractionPoints) + points;
            // The session value must be a boxed double; a missing value or another numeric type
            // makes this cast throw.
            double MontoTotalSoloProductosNormales = (double)HttpContext.Current.Session["SubTotal"];
            // The date given to MontoPorcentajeVD is two hours behind the server clock.
            DateTime fechaActual = DateTime.Now.AddHours(-2);
            List<Packete> packeteList = PacketeNegocios.getInstance().ListarPacketes_Calculo("", "");
            double valorVD = CompraNegocios.getInstance().MontoPorcentajeVD(fechaActual, idCliente, MontoTotalSoloProductosNormales);
            string obtenerDescuentoConsultor = packeteList.Where(d => d._Packete == "Afiliación: Consultor MLM").Select(d => d.Descuento).SingleOrDefault();
            string obtenerDescuentoPacketeSocio = packeteList.Where(d => d.Codigo == patrocinadorPackete).Select(d => d.Descuento).SingleOrDefault();
            string currentPackage = packeteList.Where(d => d.Codigo == packeteSocio).Select(d => d.Descuento).SingleOrDefault();
            string ObtenerDescuentoBasico = packeteList.Where(d => d._Packete == "Afiliación: Básico").Select(d => d.Descuento).SingleOrDefault();
            string ObtenerDescuentoProfesional = packeteList.Where(d => d._Packete == "Afiliación: Profesional").Select(d => d.Descuento).SingleOrDefault();
            string ObtenerDescuentoEmpresarial = packeteList.Where(d => d._Packete == "Afiliación: Empresarial").Select(d => d.Descuento).SingleOrDefault();
            string ObtenerDescuentoMillonario = packeteList.Where(d => d._Packete == "Afiliación: Millonario").Select(d => d.Descuento).SingleOrDefault();
            string ObtenerDescuentoImperial = packeteList.Where(d => d._Packete == "Afiliación: Imperial").Select(d => d.Descuento).SingleOrDefault();
            // The discount computed from the purchase points is compared with the session discount
            // in the branches below.
            UserDiscount getUserDiscount = PacketeNegocios.getInstance().GetUserDiscounts(pointsPurchase, idCliente);
            string codigoPacketeNetsShop = "0";
            double SubTotalNeto = 0;

            if (tipoCompraSeleccionado == "07") //GUARANI SHOP
            {
                if ((lineaDelProducto == "02") | (lineaDelProducto == "06") | (lineaDelProducto == "07") | (lineaDelProducto == "08"))
                {
                    if (tipCliente == "03")// Elite = descuento del 20% 
                    {
                        // The package discount is saved in session as descuentoCI, but the net
                        // price here comes from the fixed 0.80 rate: 100 becomes 80.
                        var descuentoCI = Convert.ToDouble(obtenerDescuentoPacketeSocio, CultureInfo.InvariantCulture);
                        HttpContext.Current.Session["descuentoCI"] = descuentoCI;
                        SubTotalNeto = (subTotal) * 0.80;
                    }
                    else if (tipCliente == "05")// Consultor
                    {
                        var descuentoConsultor = Convert.ToDouble(obtenerDescuentoConsultor, CultureInfo.InvariantCulture);
                        // Descuento is parsed with the invariant culture, so it needs a dot as the
                        // decimal separator. For "0.25", 100 becomes 75.
                        SubTotalNeto = (subTotal) * (1 - descuentoConsultor);
                    }
                    else if (tipCliente == "11")// Anfitrione
                    {
                        // valorVD is used as a fraction, so 0.1 turns 100 into 90.
                        SubTotalNeto = (subTotal) * (1 - valorVD);
                    }
                    else
                    {
                        // When the stored discount differs from the computed one, the session
                        // takes the new value and RecalculatePrices is set. After that the session
                        // value always equals getUserDiscount.Discount, so that is the rate used.
                        if (Convert.ToDouble(HttpContext.Current.Session["Discount"]) != getUserDiscount.Discount)
                        {
                            HttpContext.Current.Session["Discount"] = getUserDiscount.Discount;
                            HttpContext.Current.Session["RecalculatePrices"] = true;
                        }
                        SubTotalNeto = (subTotal) * (1 - Convert.ToDouble(HttpContext.Current.Session["Discount"]));
                    }                        
                }
                else if ((lineaDelProducto == "03") | (lineaDelProducto == "05") | (lineaDelProducto == "09") | (lineaDelProducto == "10") | (lineaDelProducto == "11") | (lineaDelProducto == "12"))
                {
                    // Lines in this group keep their full price.
                    SubTotalNeto = subTotal;
                }
                else
                {
                    // Any other line gets a fixed rate by client type: 100 becomes 92.5, 90 or 85.
                    if (tipCliente == "03")// ELite 7.5%
                    {
                        SubTotalNeto = (subTotal) * 0.925;
                    }
                    else if (tipCliente == "05")// Consultor MLM 10%
                    {
                        SubTotalNeto = (subTotal) * 0.90;
                    }
                    else// Validador 15%
                    {
                        SubTotalNeto = (subTotal) * 0.85;
                    }
                }
            }
            else if ((tipoCompraSeleccionado == "01") || (tipoCompraSeleccionado == "02") || (tipoCompraSeleccionado == "03") || (tipoCompraSeleccionado == "04") || (tipoCompraSeleccionado == "05") || (tipoCompraSeleccionado == "06") || (tipoCompraSeleccionado == "23") || (tipoCompraSeleccionado == "29") || (tipoCompraSeleccionado == "30") || (tipoCompraSeleccionado == "41") || (tipoCompraSeleccionado == "42") || (tipoCompraSeleccionado == "43"))
            {                
                // Besides syncing the discount, this finds a package code to store as
                // sTipoCompraSelect. For "Consumo" it matches the package name; otherwise it takes
                // the first package whose parsed Descuento equals the discount exactly. The result
                // is null when nothing matches.
                if (Convert.ToDouble(HttpContext.Current.Session["Discount"]) != getUserDiscount.Discount)
                {
                    HttpContext.Current.Session["Discount"] = getUserDiscount.Discount;
                    HttpContext.Current.Session["RecalculatePrices"] = true;
                    List<Packete> newListPackages = PacketeNegocios.getInstance().NewListPackages();
                    string sPacketeSocio = getUserDiscount.TyePurchase == "Consumo" ?
                        newListPackages.Where(x => x._Packete == getUserDiscount.TyePurchase).Select(x => x.Codigo).FirstOrDefault() :
                        newListPackages.Where(x => Convert.ToDouble(x.Descuento, CultureInfo.InvariantCulture) == getUserDiscount.Discount).Select(x => x.Codigo).FirstOrDefault();
                    HttpContext.Current.Session["sTipoCompraSelect"] = sPacketeSocio;
                }

                if ((lineaDelProducto == "02") | (lineaDelProducto == "06") | (lineaDelProducto == "07") | (lineaDelProducto == "08"))
                {
                    // With a session Discount of 0.3, subTotal 200 becomes 140.
                    SubTotalNeto = (subTotal) * (1 - Convert.ToDouble(HttpContext.Current.Session["Discount"]));                        
                }
                else if ((lineaDelProducto == "03") | (lineaDelProducto == "05") | (lineaDelProducto == "09") | (lineaDelProducto == "10") | (lineaDelProducto == "11") | (lineaDelProducto == "12"))
                {
                    SubTotalNeto = subTotal;
                }
                else
                {
                    // Here the fixed rates depend on the purchase type, not on the client type.
                    if (tipoCompraSeleccionado == "06")// ELite 7.5%
                    {
                        SubTotalNeto = (subTotal) * 0.925;
                    }
                    else if (tipoCompraSeleccionado == "05")// Consultor MLM 10%
                    {
                        SubTotalNeto = (subTotal) * 0.90;
                    }
                    else// Validador 15%
                    {
                        SubTotalNeto = (subTotal) * 0.85;
                    }
                }
            }
            else if ((tipoCompraSeleccionado == "08") || (tipoCompraSeleccionado == "09") || (tipoCompraSeleccionado == "10") || (tipoCompraSeleccionado == "11") || (tipoCompraSeleccionado == "12")
                || (tipoCompraSeleccionado == "13") || (tipoCompraSeleccionado == "24") || (tipoCompraSeleccionado == "25") || (tipoCompraSeleccionado == "26") || (tipoCompraSeleccionado == "27") || 
                (tipoCompraSeleccionado == "31") || (tipoCompraSeleccionado == "32") || (tipoCompraSeleccionado == "33"))
            {
                // These lines look up the package whose code equals the purchase type.
                if ((lineaDelProducto == "02") | (lineaDelProducto == "06") | (lineaDelProducto == "07") | (lineaDelProducto == "08"))
                {
                    SubTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                }
                else if ((lineaDelProducto == "03") | (lineaDelProducto == "05") | (lineaDelProducto == "09") | (lineaDelProducto == "10"))
                {
                    SubTotalNeto = subTotal;
                }
                else
                {
                    SubTotalNeto = (subTotal) * 0.85;
                }               
            }
            else if ((lineaDelProducto == "02") | (lineaDelProducto == "06"))
            {
                SubTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
            }
            else if ((lineaDelProducto == "03") | (lineaDelProducto == "05") | (lineaDelProducto == "09") | (lineaDelProducto == "10") )
            {
                SubTotalNeto = subTotal;
            }
            else
            {
                SubTotalNeto = (subTotal) * 0.85;
            }

            return SubTotalNeto;
        }

        /// <summary>
        /// Loads packages filtered by packeteSocio and the session TipoCliente, then returns
        /// subTotal times one minus the Descuento of the first package whose code matches. When no
        /// code matches, subTotal comes back unchanged.
        /// </summary>
        private static double ObtenerSubTotalNetoLineaGeneral(string packeteSocio, double subTotal, string tipoCompraSeleccionado)
        {
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int preRegistro = Convert.ToInt32(HttpContext.Current.Session["PreRegistro"]);

            List<Packete> packeteList = PacketeNegocios.getInstance().ListarPacketes_Calculo(packeteSocio, tipoCliente);

            // Without a matching package the price has no discount.
            double SubTotalNeto = subTotal;


            if (tipoCompraSeleccionado == "07") //GUARANI SHOP
            {
                // In this branch the match is made on the member's package code rather than on the
                // purchase type.
                foreach (Packete item in packeteList)
                {
                    if (packeteSocio == item.Codigo)
                    {
                        double descuento = Convert.ToDouble(item.Descuento, CultureInfo.InvariantCulture);
                        // With Descuento "0.2", 150 becomes 120, and the loop ends at the first
                        // match.
                        return SubTotalNeto = subTotal * (1 - descuento);
                    }
                }
            }
            else if ((tipoCompraSeleccionado == "08") || (tipoCompraSeleccionado == "09") || (tipoCompraSeleccionado == "10") || (tipoCompraSeleccionado == "11") || (tipoCompraSeleccionado == "12")
                || (tipoCompraSeleccionado == "13") || (tipoCompraSeleccionado == "24") || (tipoCompraSeleccionado == "25") || (tipoCompraSeleccionado == "26") || (tipoCompraSeleccionado == "27") || (tipoCompraSeleccionado == "31") || (tipoCompraSeleccionado == "32") || (tipoCompraSeleccionado == "33"))
            {
                // The match is made on the purchase type code, the same as in the final branch.
                foreach (Packete item in packeteList)
                {
                    if (tipoCompraSeleccionado == item.Codigo)
                    {
                        double descuento = Convert.ToDouble(item.Descuento, CultureInfo.InvariantCulture);
                        return SubTotalNeto = subTotal * (1 - descuento);
                    }
                }
            }
            else
            {
                foreach (Packete item in packeteList)
                {
                    if (tipoCompraSeleccionado == item.Codigo)
                    {
                        double descuento = Convert.ToDouble(item.Descuento, CultureInfo.InvariantCulture);
                        return SubTotalNeto = subTotal * (1 - descuento);
                    }
                }
            }
            return SubTotalNeto;
        }

        /// <summary>
        /// Called from page script whenever a combo changes. comboS names the combo ("TCompra",
        /// "MPago", "TiendaS", "Pregis") and idComboS carries its new value. Every other key keeps
        /// its current session value, so all four keys must already be in session, or ToString
        /// throws.
        /// </summary>
        [WebMethod]
        public static Cliente.RetornarDatosCombo GuardarIDCombos(string comboS, string idComboS)
        {
            double MontoAPagar = 0;
            string IDPaquete = "";
            Cliente.RetornarDatosCombo rDC = null;

            HttpContext.Current.Session["sTipoCompraSelect"] = comboS == "TCompra" ? idComboS : HttpContext.Current.Session["sTipoCompraSelect"].ToString();
            HttpContext.Current.Session["TipoPago"] = comboS == "MPago" ? idComboS : HttpContext.Current.Session["TipoPago"].ToString();
            HttpContext.Current.Session["comboTiendaSelect"] = comboS == "TiendaS" ? idComboS : HttpContext.Current.Session["comboTiendaSelect"].ToString();
            HttpContext.Current.Session["CBOPreRegistro"] = comboS == "Pregis" ? idComboS : HttpContext.Current.Session["CBOPreRegistro"].ToString();

            if (comboS == "Pregis")
            {
                // For a real pre-registration choice, the package of the matching pre-registered
                // client, found through NumDocCliente, replaces the purchase type in session. It
                // becomes null if no client has that id.
                if (idComboS != "0" && idComboS != "" && idComboS != null)
                {
                    string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                    List<Cliente.ClientePreRegistro> lstPreregistro = ClienteLN.getInstance().ListarClientesPreRegistro(numDoc);
                    IDPaquete = lstPreregistro.Where(d => d.IdCliente == idComboS).Select(d => d.IdPaquete).FirstOrDefault();
                    HttpContext.Current.Session["sTipoCompraSelect"] = IDPaquete;
                }
            }

            // MontoPago is always 0 in what this method returns.
            rDC = new Cliente.RetornarDatosCombo() { MontoPago = MontoAPagar, IdPaquete = IDPaquete };

            return rDC;
        }

        /// <summary>
        /// Sets a net price on every cart product and rolls each one into the package line with the
        /// same idPaquete. The amount to pay is the sum of product nets only. For example, products
        /// netting 40 and 60 under package "P1" give P1 a net of 100 and a total of 100.
        /// </summary>
        private static double AplicarDescuento(string sTipoCom, double pointsPurchase)
        {
            List<ProductoCarrito> Carrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            List<ProductoCarrito> ListaPaquetes = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
            string PacketeSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            double MontoAPagar = 0;

            // Package nets are zeroed first because they are built with +=; without this, a second
            // call would double them. Both session lists must exist, or the loops throw.
            foreach (ProductoCarrito paquete in ListaPaquetes)
                paquete.SubTotalNeto = 0;

            foreach (ProductoCarrito producto in Carrito)
            {
                producto.SubTotalNeto = ObtenerSubTotalNeto(sTipoCom, PacketeSocio, producto.SubTotal, tipoCliente, producto.Linea, 0, 0);

                foreach (ProductoCarrito paquete in ListaPaquetes)
                {
                    // Products with idPaquete "0" never add into a package line.
                    if (producto.idPaquete != "0" && paquete.idPaquete == producto.idPaquete)
                    {
                        paquete.SubTotalNeto += producto.SubTotalNeto;
                    }
                    else if (paquete.idPaquete == "0" && producto.idPaquete == "0")
                    {
                        // For each standalone product, every standalone package line is priced
                        // again from its own subtotal, so the repeated result is the same.
                        paquete.SubTotalNeto = ObtenerSubTotalNeto(sTipoCom, PacketeSocio, paquete.SubTotal, tipoCliente, paquete.Linea, 0, 0);
                    }

                    // The same list objects that were read from session are stored back, so the
                    // session keeps the updated nets.
                    HttpContext.Current.Session["CarritoProductoPaquete2"] = ListaPaquetes;
                }

                HttpContext.Current.Session["CarritoProducto"] = Carrito;
                MontoAPagar += producto.SubTotalNeto;
            }

            HttpContext.Current.Session["MontoAPagar"] = MontoAPagar;


            return MontoAPagar;
        }

        /// <summary>
        /// Finds the DNICDR of the store whose trimmed CDRPS matches cdr and deducts cantidad for
        /// idProPais there. The result of DescontarStock is not checked, and when no store matches,
        /// null is passed.
        /// </summary>
        private static void DescontarStockProducto(string cdr, string idPS, int cantidad, string idProPais)
        {
            List<StockCDR> listaCDRStock = StockLN.getInstance().ListarCDRStock();
            string dniCDR = listaCDRStock.Where(c => c.CDRPS.Trim() == cdr.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();
            bool estado = StockLN.getInstance().DescontarStock(dniCDR, idProPais, cantidad);
        }

        /// <summary>The units of a cart whose purchase was not saved go back to the store's stock.</summary>
        private static void DevolverStock(string cdr, List<ProductoCarrito> carrito)
        {
            // The quantity is negated, so the deduction puts cantidadPeruShop back, using each
            // item's Codigo as the product-country id.
            foreach (ProductoCarrito item in carrito) DescontarStockProducto(cdr, item.IdProdPeruShop, -item.cantidadPeruShop, item.Codigo);
        }

        /// <summary>
        /// Finds the control point of the store chosen in session. When that product is
        /// stock-controlled, it compares the quantity already in the cart for IDPS with the stored
        /// stock: cart 3 and stock 5 gives Estado true and "5", while cart 6 gives false. An
        /// uncontrolled product is always available, with an empty CantidadExistente.
        /// </summary>
        private static ProductoV2.AgregarCarrito VerificarSiHayStock2(string IDPS, int cantidad, string idProdPais)
        {
            List<StockCDR> listaCDRStock = StockLN.getInstance().ListarCDRStock();
            List<ProductoCarrito> ListaCarrito = new List<ProductoCarrito>();
            ProductoV2.AgregarCarrito objRet = null;

            ListaCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            bool hayStock = false;
            string cantS = "";
            // The comboTiendaSelect key must be in session, so GuardarIDCombos or other code has
            // to have set it first.
            string tiendaSeleccionada = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            string puntoControl = listaCDRStock.Where(c => c.CDRPS.Trim() == tiendaSeleccionada.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();
            bool controlaStock = StockLN.getInstance().ObtenerControlStockXIDPP(idProdPais, puntoControl);

            if (controlaStock)
            {
                // FirstOrDefault gives 0 when IDPS is not in the cart, so the check then passes
                // for any non-negative stock.
                int cantidadOriginal = ListaCarrito.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Select(c => c.Cantidad).FirstOrDefault();
                int cantidadDB = StockLN.getInstance().CantidadStockCDR(puntoControl, IDPS, "01", idProdPais);
                cantS = cantidadDB.ToString();

                if (cantidadOriginal <= cantidadDB)
                {
                    hayStock = true;
                }
            }
            else
            {
                hayStock = true;
            }

            objRet = new ProductoV2.AgregarCarrito() { CantidadExistente = cantS, Estado = hayStock };


            return objRet;
        }
    }
}
