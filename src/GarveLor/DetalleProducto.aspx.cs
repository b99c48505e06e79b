/*
 * Backs a product-detail page whose shopping cart lives entirely in session state. On load,
 * Page_Load fills three dropdowns (purchase type, payment type and store) from business-layer
 * lists and shows the running amount and points held in session. Static page methods called from
 * the browser handle the rest: they record each dropdown choice and add products to the cart.
 * AgregarProducto reads those choices back from session, checks stock per store through
 * VerificarSiHayStock2/3, prices each line through ObtenerSubTotalNeto, and updates two session
 * lists, CarritoProducto and CarritoProductoPaquete2, along with the running totals.
 * GuardarIDCombos must have stored all three combo keys before AgregarProducto runs, because they
 * are read with ToString and no null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Http;
using System.Net.Http;
using Modelos;
using Negocios;
using System.Security.Policy;
using System.Web.Services;
using GarveLor;
using System.Globalization;

namespace GarveLor
{
    /// <summary>
    /// The page itself only populates controls during rendering. Every cart change happens in
    /// static WebMethods that reach the session through HttpContext.Current, so no instance field
    /// is shared between rendering and those calls.
    /// </summary>
    public class DetalleProducto : System.Web.UI.Page
    {
        /// <summary>
        /// These are server-side handles to the page's select elements. After binding, each gets a
        /// "Seleccione" entry with value "0" at index 0, except cboTiendaS when a store is
        /// preselected.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlSelect cboTCompra;
        protected System.Web.UI.HtmlControls.HtmlSelect cboTiendaS;
        protected System.Web.UI.HtmlControls.HtmlSelect cboMPago;
        /// <summary>
        /// These labels show the unrounded session totals MontoAPagar, SubTotalPuntos and
        /// SubTotalPuntosPromocion as they stand when the page loads.
        /// </summary>
        protected System.Web.UI.WebControls.Label txtMonto;
        protected System.Web.UI.WebControls.Label txtPuntos;
        protected System.Web.UI.WebControls.Label txtPuntosPromo;

        /// <summary>
        /// Runs on every request, postbacks included, so all three dropdowns are rebound and
        /// reselected from session each time. Response.Redirect with a single argument ends the
        /// request, so each later check runs only when the earlier ones have passed.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["IdCliente"] == null)
            {
                Response.Redirect("Login.aspx");
            }

            // Convert.ToString turns a missing TipoCliente into an empty string, so a session with
            // IdCliente but no client type also goes to Index.aspx.
            if (Convert.ToString(Session["TipoCliente"]) == "")
            {
                Response.Redirect("Index.aspx");
            }

            // Client type "10" is sent to Principal.aspx and never sees the cart page.
            if (Convert.ToString(Session["TipoCliente"]) == "10")
            {
                Response.Redirect("Principal.aspx");
            }

            // LlenarPackete reads sTipoCompraSelect with ToString, so that key must already exist
            // in session. The other two loaders use Convert.ToString and tolerate a missing key.
            ListaTipoPago();
            ListaTienda();
            LlenarPackete();

            // All three totals must already be in session or ToString throws. The amount gets the
            // S/. prefix; the point figures are shown as bare numbers with no rounding.
            txtMonto.Text = "S/." + Session["MontoAPagar"].ToString();
            txtPuntos.Text = Session["SubTotalPuntos"].ToString();
            txtPuntosPromo.Text = Session["SubTotalPuntosPromocion"].ToString();

            // This is written on every load that passes the three redirects, after the controls
            // are filled.
            Session["PaginaAnterior"] = "Carrito";
        }


        /// <summary>
        /// Binds the purchase-type list from ListarPackete, filtered by the member's package and
        /// client type, showing _Packete and posting Codigo. It then reselects the code stored in
        /// sTipoCompraSelect. The placeholder is inserted after DataBind, so it sits at index 0 in
        /// front of the bound packages.
        /// </summary>
        private void LlenarPackete()
        {
            string tipoCliente = Convert.ToString(Session["TipoCliente"]);
            string packeteSocio = Convert.ToString(Session["PacketeSocio"]);
            string tipocompras = Session["sTipoCompraSelect"].ToString();

            List<Packete> listPaquete = PacketeNegocios.getInstance().ListarPackete(packeteSocio, tipoCliente, "", 0);
            cboTCompra.DataSource = listPaquete;
            cboTCompra.DataTextField = "_Packete";
            cboTCompra.DataValueField = "Codigo";
            cboTCompra.DataBind();
            cboTCompra.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));

            // An empty stored code leaves the first item, the "Seleccione" placeholder with value
            // "0", as the selection.
            if (tipocompras != "")
            {
                cboTCompra.Value = tipocompras;
            }
        }

        /// <summary>
        /// Binds payment types, showing descripcion and posting idPago, then restores the choice
        /// kept in TipoPago. A missing key becomes an empty string through Convert.ToString, so no
        /// selection is forced in that case.
        /// </summary>
        private void ListaTipoPago()
        {
            List<TipoPago> resul = CompraNegocios.getInstance().ListaTipoPago();

            cboMPago.DataSource = resul;
            cboMPago.DataTextField = "descripcion";
            cboMPago.DataValueField = "idPago";
            cboMPago.DataBind();
            cboMPago.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));

            string tipopago = Convert.ToString(Session["TipoPago"]);

            if (tipopago != "")
            {
                cboMPago.Value = tipopago;
            }
        }

        /// <summary>
        /// Binds stores from ListaEstable, showing apodo and posting IdPeruShop. For purchase type
        /// "07" with an Establecimiento in session, the store whose numeroDoc equals
        /// Establecimiento is preselected. Otherwise the stored combo choice is restored, and the
        /// "Seleccione" placeholder is added only when neither applies.
        /// </summary>
        private void ListaTienda()
        {
            string tipocompra = Convert.ToString(Session["sTipoCompraSelect"]);
            List<Cliente> resul2 = ClienteLN.getInstance().ListaEstable();

            cboTiendaS.DataSource = resul2;
            cboTiendaS.DataTextField = "apodo";
            cboTiendaS.DataValueField = "IdPeruShop";
            cboTiendaS.DataBind();

            string combosel = Convert.ToString(Session["comboTiendaSelect"]);
            string establecimiento = Convert.ToString(Session["Establecimiento"]);

            // Trim is applied to numeroDoc but not to the session value, so Establecimiento must
            // match without padding. FirstOrDefault yields null when no store matches. The lookup
            // runs on every call even when its result is not used.
            var idPeruTienda = resul2.Where(c => c.numeroDoc.Trim() == establecimiento)
                                   .Select(c => c.IdPeruShop.Trim())
                                   .FirstOrDefault();

            // Example: Establecimiento "X" with sTipoCompraSelect "07" selects the store whose
            // numeroDoc is "X". The same Establecimiento with sTipoCompraSelect "01" falls through
            // to comboTiendaSelect instead.
            if (establecimiento != "" && tipocompra == "07")
            {
                cboTiendaS.Value = idPeruTienda;
            }
            else
            {
                if (combosel != "")
                {
                    cboTiendaS.Value = combosel;
                }
                else
                {
                    // In both preselecting branches no placeholder is added, so the list then
                    // holds only real stores.
                    cboTiendaS.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Seleccione", "0"));
                }
            }
        }

        /// <summary>
        /// Page method that returns every product matching idProductoS from
        /// ListarProductosByCodigo. The query selects each item unchanged, and ToList returns them
        /// in a new list.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static List<Producto> DatosProducto(string idProductoS)
        {
            List<Producto> packete = ProductoNegocios.getInstance().ListarProductosByCodigo(idProductoS);

            var query = from item in packete
                        select item;

            return query.ToList();
        }

        /// <summary>
        /// Called from the page when a dropdown changes. comboS names which dropdown ("TCompra",
        /// "MPago" or "TiendaS") and idComboS carries its new value. The two other keys are written
        /// back as their own string form, so all three keys must already exist in session or
        /// ToString throws; afterwards each one holds a string.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static void GuardarIDCombos(string comboS, string idComboS)
        {
            // Example: comboS "MPago" with idComboS "04" sets TipoPago to "04" and rewrites
            // sTipoCompraSelect and comboTiendaSelect with their unchanged values. An unrecognised
            // comboS leaves all three values as they were.
            HttpContext.Current.Session["sTipoCompraSelect"] = comboS == "TCompra" ? idComboS : HttpContext.Current.Session["sTipoCompraSelect"].ToString();
            HttpContext.Current.Session["TipoPago"] = comboS == "MPago" ? idComboS : HttpContext.Current.Session["TipoPago"].ToString();
            HttpContext.Current.Session["comboTiendaSelect"] = comboS == "TiendaS" ? idComboS : HttpContext.Current.Session["comboTiendaSelect"].ToString();
        }

        /// <summary>
        /// Builds the message shown when stock is short but units are still held by a purchase that
        /// has not finished. It returns "0" when there is no such purchase or the hold has lapsed.
        /// Otherwise it returns a sentence with the total held units, the hours and minutes left,
        /// and the units that would be freed. Callers compare the result against "0" to choose the
        /// plain out-of-stock message instead.
        /// </summary>
        private static string HorasRestantes(string IDPPS)
        {
            string tiempo = "";

            // TipoPago must exist in session. "04" selects limit list 2 and every other payment
            // type selects list 1.
            string tipoPago = HttpContext.Current.Session["TipoPago"].ToString();

            int idPago = tipoPago == "04" ? 2 : 1;

            // Both lists must contain at least one element. Only the first entry of each is used.
            List<HoraCantidad> objHoraCompra = CompraNegocios.getInstance().ObtenerHoraCompraStock(IDPPS);
            List<LimiteDias> listaLimite = FechasLimiteLN.getInstance().ListaLimite(idPago);

            int numeroDias = listaLimite[0].numeroDias;

            // A fecha equal to "0" goes straight to the "0" result without asking for the stock
            // total.
            if (objHoraCompra[0].fecha != "0")
            {
                string cantidadTotal = CompraNegocios.getInstance().cantidadTotalStock(IDPPS);
                // fecha is parsed with the server's current culture. numeroDias is added as hours,
                // and the current time is shifted back two hours before the difference is taken.
                // Example: numeroDias 5, fecha 10:00 and now 13:30 give fecha2 15:00, horaActual
                // 11:30 and a difference of 3h30m.
                DateTime objFecha = Convert.ToDateTime(objHoraCompra[0].fecha);
                DateTime fecha2 = objFecha.AddHours(numeroDias);
                DateTime horaActual = DateTime.Now.AddHours(-2);
                TimeSpan diferencia = fecha2 - horaActual;

                // The test reads the Minutes component of the span, which runs from -59 to 59. A
                // difference of minus twenty minutes has Minutes -20 and yields "0".
                if (diferencia.Minutes < 0)
                {
                    tiempo = "0";
                }
                else
                {
                    // Hours and Minutes are the components of the span. The 3h30m example above
                    // becomes "3h. y 30 m."
                    tiempo = "Stock total separado (" + cantidadTotal + " unds). En caso de no finalizarse la compra, en " + Convert.ToString(diferencia.Hours) + "h. y " + Convert.ToString(diferencia.Minutes) + " m. se podrán habilitar " + objHoraCompra[0].cantidad + " unds";
                }
            }
            else
            {
                tiempo = "0";
            }

            return tiempo;
        }

        /// <summary>
        /// Checks whether cantidad more units of product IDPS fit in the stock of the store chosen
        /// in comboTiendaSelect. The returned Estado is true when they fit, and CantidadExistente
        /// carries the stock figure as text. When stock control is off for idProdPais at that
        /// establishment, the result is always true with an empty CantidadExistente.
        /// </summary>
        private static Modelos.ProductoV2.AgregarCarrito VerificarSiHayStock2(string IDPS, int cantidad, string idProdPais)
        {
            List<StockCDR> ListCDRCuponera = StockLN.getInstance().ListarCDRStock();

            List<Modelos.ProductoCarrito> productos = new List<Modelos.ProductoCarrito>();

            Modelos.ProductoV2.AgregarCarrito objCarrito = null;
            // CarritoProducto is read only when stock control is on. It must be non-null at that
            // point, or the Where call throws.
            productos = (List<Modelos.ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];


            bool estado = false;
            //por si la cantidad me supera un stock x real
            string sCantidad = "";
            // comboTiendaSelect must exist in session, since ToString is called on it.
            string tiendaSeleccionada = HttpContext.Current.Session["comboTiendaSelect"].ToString();

            // The chosen store code is matched against CDRPS in ListarCDRStock to get the DNICDR
            // value that the stock calls expect. FirstOrDefault gives null when the store is not
            // listed, and that null is passed on to both stock calls.
            string establecimientoACarar = ListCDRCuponera.Where(c => c.CDRPS.Trim() == tiendaSeleccionada.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();

            bool controlStock = StockLN.getInstance().ObtenerControlStockXIDPP(idProdPais, establecimientoACarar);

            if (controlStock)
            {
                // The requested units are added to everything already in the cart for IDPS, across
                // all lines including package components. Example: 3 in the cart and 2 requested
                // against a stock of 5 passes because 5 ≤ 5. A stock of 4 fails and reports "4".
                int totalCantidadProducto = productos.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Sum(c => c.Cantidad);
                int nCantidad = StockLN.getInstance().CantidadStockCDR(establecimientoACarar, IDPS, "01", idProdPais);
                sCantidad = nCantidad.ToString();

                if (cantidad + totalCantidadProducto <= nCantidad)
                {
                    estado = true;
                }
            }
            else
            {
                estado = true;
            }

            objCarrito = new Modelos.ProductoV2.AgregarCarrito()
            {
                CantidadExistente = sCantidad,
                Estado = estado
            };

            return objCarrito;
        }

        /// <summary>
        /// Same check as VerificarSiHayStock2, with the product-country id named IDPP.
        /// AgregarProducto uses it for each component of a package, where cantidad has already been
        /// multiplied by the component's per-package count.
        /// </summary>
        private static Modelos.ProductoV2.AgregarCarrito VerificarSiHayStock3(string IDPS, int cantidad, string IDPP)
        {
            List<StockCDR> ListCDRCuponera = StockLN.getInstance().ListarCDRStock();

            List<Modelos.ProductoCarrito> productos = new List<Modelos.ProductoCarrito>();

            Modelos.ProductoV2.AgregarCarrito objCarrito = null;
            productos = (List<Modelos.ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];

            bool estado = false;
            //por si la cantidad me supera un stock x real
            string sCantidad = "";
            string tiendaSeleccionada = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            string establecimientoACarar = ListCDRCuponera.Where(c => c.CDRPS.Trim() == tiendaSeleccionada.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();

            // With control off, the check passes and leaves sCantidad empty, exactly as in
            // VerificarSiHayStock2.
            bool controlStock = StockLN.getInstance().ObtenerControlStockXIDPP(IDPP, establecimientoACarar);

            if (controlStock)
            {

                int totalCantidadProducto = productos.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Sum(c => c.Cantidad);

                int nCantidad = StockLN.getInstance().CantidadStockCDR(establecimientoACarar, IDPS, "01", IDPP);

                sCantidad = nCantidad.ToString();
                // Example: 10 units already in the cart, 6 requested and a stock of 15 gives 16 >
                // 15, so Estado stays false and CantidadExistente is "15".
                if (cantidad + totalCantidadProducto <= nCantidad)
                {
                    estado = true;
                }
            }
            else
            {
                estado = true;
            }

            objCarrito = new Modelos.ProductoV2.AgregarCarrito()
            {
                CantidadExistente = sCantidad,
                Estado = estado
            };

            return objCarrito;
        }

        /// <summary>
        /// Turns a gross line subtotal into the net amount to charge, choosing a discount by
        /// purchase type, product line and client type. Each Descuento is a string holding a
        /// fraction, parsed with the invariant culture. For example, "0.2" turns 100 into 80. Lines
        /// "03" and "05" are never discounted. Lines "02" and "06" use package rates, and every
        /// other line uses the fixed factors 0.925, 0.90 or 0.85.
        /// </summary>
        private static double ObtenerSubTotalNeto(string tipoCompraSeleccionado, string packeteSocio, double subTotal, string tipCliente
            , string lineaDelProducto
            )
        {
            // PatrocinadorPackete may be absent; Convert.ToString then gives an empty string,
            // which matches no package Codigo unless one has an empty code.
            string patrocinadorPackete = Convert.ToString(HttpContext.Current.Session["PatrocinadorPackete"]);

            List<Packete> listPaquete = PacketeNegocios.getInstance().ListarPackete("", "", "", 0);

            string consultor = listPaquete.Where(d => d._Packete == "Afiliación: Consultor").Select(d => d.Descuento.ToString()).SingleOrDefault();

            string descPacketePatrocinador = listPaquete.Where(d => d.Codigo == patrocinadorPackete).Select(d => d.Descuento).SingleOrDefault();

            string descuentoPacketeSocio = listPaquete.Where(d => d.Codigo == packeteSocio).Select(d => d.Descuento).SingleOrDefault();

            string basico = listPaquete.Where(d => d._Packete == "Afiliación: Básico").Select(d => d.Descuento).SingleOrDefault();

            string prof = listPaquete.Where(d => d._Packete == "Afiliación: Profesional").Select(d => d.Descuento).SingleOrDefault();

            string empresarial = listPaquete.Where(d => d._Packete == "Afiliación: Empresarial").Select(d => d.Descuento).SingleOrDefault();

            string millonario = listPaquete.Where(d => d._Packete == "Afiliación: Millonario").Select(d => d.Descuento).SingleOrDefault();

            string imperial = listPaquete.Where(d => d._Packete == "Afiliación: Imperial").Select(d => d.Descuento).SingleOrDefault();


            double floatsubTotalNeto = 0;


            // Purchase type "07" branches on client type. Every other code is handled by the
            // purchase-code groups below.
            if (tipoCompraSeleccionado == "07")
            {
                // The single `|` evaluates both comparisons, which gives the same result as `||`
                // for plain string tests.
                if (lineaDelProducto == "02" | lineaDelProducto == "06")
                {
                    // Client type "03" takes half the sponsor package's rate and stores the full
                    // rate in descuentoCI. Example: a rate of 0.30 on a subtotal of 200 gives 200
                    // × (1 − 0.15) = 170.
                    if (tipCliente == "03")
                    {
                        double nDescuento = Convert.ToDouble(descPacketePatrocinador, CultureInfo.InvariantCulture);
                        HttpContext.Current.Session["descuentoCI"] = nDescuento;
                        floatsubTotalNeto = subTotal * (1 - nDescuento / 2);
                    }
                    else if (tipCliente == "05")
                    {
                        // Client type "05" takes the full rate of the package named "Afiliación:
                        // Consultor". A rate of 0.25 on 200 gives 150.
                        double dconsultor = Convert.ToDouble(consultor, CultureInfo.InvariantCulture);
                        floatsubTotalNeto = subTotal * (1 - dconsultor);
                    }
                    else
                    {
                        // Any other client type uses the full rate of the member's own package,
                        // looked up through ObtenerSubTotalNetoLineaGeneral.
                        floatsubTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                    }
                }
                else if (lineaDelProducto == "03" | lineaDelProducto == "05")
                {
                    floatsubTotalNeto = subTotal;
                }
                else
                {
                    // On other lines the factor depends on client type. A subtotal of 200 becomes
                    // 185 for "03", 180 for "05" and 170 for everyone else.
                    if (tipCliente == "03")
                    {
                        floatsubTotalNeto = subTotal * 0.925; //se relaciono a 7.5%
                    }
                    else if (tipCliente == "05")
                    {
                        floatsubTotalNeto = subTotal * 0.90;//se relaciono a 10%
                    }
                    else
                    {
                        floatsubTotalNeto = subTotal * 0.85;
                    }
                }
            }
            else
            {
                if (tipoCompraSeleccionado == "01" || tipoCompraSeleccionado == "02" || tipoCompraSeleccionado == "03" || tipoCompraSeleccionado == "04" || tipoCompraSeleccionado == "05" || tipoCompraSeleccionado == "06" || tipoCompraSeleccionado == "23")
                {
                    if (lineaDelProducto == "02" | lineaDelProducto == "06")
                    {

                        // Code "06" has no branch of its own in this chain, so it is the one code
                        // of the group that reaches the final else.
                        if (tipoCompraSeleccionado == "01")
                        {
                            double dBasico = Convert.ToDouble(basico, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dBasico);
                        }
                        else if (tipoCompraSeleccionado == "02")
                        {
                            double dProf = Convert.ToDouble(prof, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dProf);
                        }
                        else if (tipoCompraSeleccionado == "03")
                        {
                            double dEmpresarial = Convert.ToDouble(empresarial, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dEmpresarial);
                        }
                        else if (tipoCompraSeleccionado == "04")
                        {
                            double dMillonario = Convert.ToDouble(millonario, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dMillonario);
                        }
                        else if (tipoCompraSeleccionado == "05")
                        {
                            double dconsultor = Convert.ToDouble(consultor, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dconsultor);
                        }
                        else if (tipoCompraSeleccionado == "23")
                        {
                            double dimperial = Convert.ToDouble(imperial, CultureInfo.InvariantCulture);
                            floatsubTotalNeto = subTotal * (1 - dimperial);
                        }
                        else
                        {
                            // Here code "06" takes half the rate of the member's own package
                            // (packeteSocio) and stores the full rate in descuentoCI. Example: a
                            // rate of 0.2 on 100 gives 100 × 0.9 = 90.
                            double dDescuento = Convert.ToDouble(descuentoPacketeSocio, CultureInfo.InvariantCulture);
                            HttpContext.Current.Session["descuentoCI"] = dDescuento;
                            floatsubTotalNeto = subTotal * (1 - dDescuento / 2);
                        }
                    }
                    else if (lineaDelProducto == "03" | lineaDelProducto == "05")
                    {
                        floatsubTotalNeto = subTotal;
                    }
                    else
                    {
                        // In this group the fixed factor is chosen by purchase code rather than
                        // client type: "06" gives 0.925, "05" gives 0.90 and the rest give 0.85.
                        if (tipoCompraSeleccionado == "06")
                        {
                            floatsubTotalNeto = subTotal * 0.925; //se relaciono a 7.5%
                        }
                        else if (tipoCompraSeleccionado == "05")
                        {
                            floatsubTotalNeto = subTotal * 0.90;//se relaciono a 10%
                        }
                        else
                        {
                            floatsubTotalNeto = subTotal * 0.85;
                        }
                    }
                }
                else if (tipoCompraSeleccionado == "08" || tipoCompraSeleccionado == "09" || tipoCompraSeleccionado == "10" || tipoCompraSeleccionado == "11"
                    || tipoCompraSeleccionado == "12" || tipoCompraSeleccionado == "13" || tipoCompraSeleccionado == "24" || tipoCompraSeleccionado == "25"
                    || tipoCompraSeleccionado == "26" || tipoCompraSeleccionado == "27")
                {
                    if (lineaDelProducto == "02" | lineaDelProducto == "06")
                    {
                        floatsubTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                    }
                    else if (lineaDelProducto == "03" | lineaDelProducto == "05")
                    {
                        floatsubTotalNeto = subTotal;
                    }
                    else
                    {
                        floatsubTotalNeto = subTotal * 0.85;
                    }

                }
                else
                {
                    if (lineaDelProducto == "02" | lineaDelProducto == "06")
                    {
                        floatsubTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                    }
                    else if (lineaDelProducto == "03" | lineaDelProducto == "05")
                    {
                        floatsubTotalNeto = subTotal;
                    }
                    else
                    {
                        floatsubTotalNeto = subTotal * 0.85;
                    }

                }

            }

            return floatsubTotalNeto;

        }

        /// <summary>
        /// Applies the full rate of one package from the list that ListarPackete returns for
        /// packeteSocio and the session TipoCliente. For purchase type "07" it matches the member's
        /// own package (packeteSocio). For every other code it matches the package whose Codigo
        /// equals the purchase code. The first match returns immediately. With no match the method
        /// returns 0, not the gross subtotal.
        /// </summary>
        private static double ObtenerSubTotalNetoLineaGeneral(string packeteSocio, double subTotal, string tipoCompraSeleccionado)
        {
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);

            List<Packete> listPaquete = PacketeNegocios.getInstance().ListarPackete(packeteSocio, tipoCliente, "", 0);

            double floatsubTotalNeto = 0;

            if (tipoCompraSeleccionado == "07")
            {
                foreach (Packete obj in listPaquete)
                {
                    if (packeteSocio == obj.Codigo)
                    {
                        double dDescuento = Convert.ToDouble(obj.Descuento, CultureInfo.InvariantCulture);
                        // Example: Descuento "0.25" on a subtotal of 120 returns 90.
                        return floatsubTotalNeto = subTotal * (1 - dDescuento);
                    }
                }
            }
            else if (tipoCompraSeleccionado == "08" || tipoCompraSeleccionado == "09" || tipoCompraSeleccionado == "10" || tipoCompraSeleccionado == "11"
                || tipoCompraSeleccionado == "12" || tipoCompraSeleccionado == "13" || tipoCompraSeleccionado == "24" || tipoCompraSeleccionado == "25"
                || tipoCompraSeleccionado == "26" || tipoCompraSeleccionado == "27")
            {
                foreach (Packete obj in listPaquete)
                {
                    // Example: purchase code "10" with a listed package coded "10" at "0.4" turns
                    // 50 into 30.
                    if (tipoCompraSeleccionado == obj.Codigo)
                    {
                        double dDescuento = Convert.ToDouble(obj.Descuento, CultureInfo.InvariantCulture);
                        return floatsubTotalNeto = subTotal * (1 - dDescuento);
                    }
                }
            }
            else
            {
                foreach (Packete obj in listPaquete)
                {
                    if (tipoCompraSeleccionado == obj.Codigo)
                    {
                        double dDescuento = Convert.ToDouble(obj.Descuento, CultureInfo.InvariantCulture);
                        return floatsubTotalNeto = subTotal * (1 - dDescuento);
                    }
                }
            }

            return floatsubTotalNeto;
        }


        /// <summary>
        /// Page method that adds cantidadProductos units of codProductoCarrito to the session cart
        /// and returns a message with rounded totals. It first rejects non-positive quantities and
        /// an exceeded single-use promotion. A package (idPaquete not "0") is then stock-checked
        /// per component and stored as component lines plus one summary line. A single product is
        /// stock-checked, with some ids mapped to another id and a multiplied quantity, and stored
        /// as one line in each list. On any shortfall the cart is left untouched.
        /// </summary>
        [System.Web.Services.WebMethod]
        public static Modelos.ProductoV2.RetornarDatosCarrito AgregarProducto(string codProductoCarrito, string cantidadProductos
            )
        {
            Modelos.ProductoV2.RetornarDatosCarrito objRetornoProductoCarrito = new Modelos.ProductoV2.RetornarDatosCarrito();

            List<Cliente> ListEstablecimiento = ClienteLN.getInstance().ListaEstable();

            Modelos.ProductoV2.AgregarCarrito objStock = null;

            Modelos.ProductoV2.RetornarDatosCarrito objCarrito = null;

            // The store, payment and purchase-type choices left by GuardarIDCombos are read here.
            // Each key must exist, since ToString is called without a null check.
            string idCDR = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            // The chosen store's apodo is looked up only for messages and saved as TiendaAyuda. It
            // is null when the store is not in ListaEstable.
            string establecimiento = ListEstablecimiento.Where(c => c.IdPeruShop.Trim() == idCDR).Select(c => c.apodo.Trim()).FirstOrDefault();
            string tipoPago = HttpContext.Current.Session["TipoPago"].ToString();
            string tipoCompraSeleccionado = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
            string cantidadExistente = "";

            HttpContext.Current.Session["TiendaAyuda"] = establecimiento;
            HttpContext.Current.Session["TipoPago"] = tipoPago;
            // TiendaRetorna is reset to 0 on every call, including calls that later return an
            // error.
            HttpContext.Current.Session["TiendaRetorna"] = 0;

            // objResponse collects the outcome of all stock checks. Stock starts true, and any
            // failing check sets it false and records the product's name.
            ResponseStock objResponse = new ResponseStock();
            objResponse.Productos = new List<string>();
            objResponse.Stock = true;

            // pro[0] is used below without a length check, so the code must match at least one
            // product.
            List<Producto> pro = ProductoNegocios.getInstance().ListarProductosByCodigo(codProductoCarrito);
            List<Modelos.ProductoV2> productoCatalogo = ProductoLN.getInstance().ListaIdopXNombre();

            List<Modelos.ProductoCarrito> productos = new List<Modelos.ProductoCarrito>();
            List<Modelos.ProductoCarrito> productosPaquetes = new List<Modelos.ProductoCarrito>();
            List<Modelos.PaqueteNatura> listaProductosPaquetes = new List<Modelos.PaqueteNatura>();

            // Both cart lists are taken from session and changed in place. CarritoProducto holds
            // every priced line, package components included. CarritoProductoPaquete2 holds one
            // line per package or single product as the customer added it.
            productos = (List<Modelos.ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            productosPaquetes = (List<Modelos.ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];

            string packeteSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            string tipCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

            // packPromocion 1.00 and incremento 0.00 leave the unit price unchanged in the
            // single-product path.
            double packPromocion = 1.00;
            double incremento = 0.00;
            //promoUnica
            Modelos.PromocionUnicaModel objPromoUnica = PromocionUnicaLN.getInstance().DatosPromoUnica();
            // sevalidaMasCantidadMaxima stays 0 in this method, so only sePasaPromoUnica can block
            // the add.
            int sevalidaMasCantidadMaxima = 0;
            int sePasaPromoUnica = 0;
            int cantPromoUnica = PromocionUnicaLN.getInstance().ListaCantPromoUnica();
            string idProductoPromocion = PromocionUnicaLN.getInstance().ListaIdProductoPromoUnica();
            //promoUnica

            string idPP = pro[0].IdProdPeruShop;
            string codeMercaderia = pro[0].Codigo;
            string nombreProducto = pro[0].NombreProducto;
            string idPaquete = pro[0].idPaquete;
            int cantidadAdelantadaPromocion = 0;
            // Convert.ToInt32 throws on non-numeric text. A value of 0 or less returns the message
            // below without touching the cart.
            int intCantidad = Convert.ToInt32(cantidadProductos);
            int cantidadFinal = 0;

            if (intCantidad <= 0)
            {
                objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad debe ser mayor a cero",

                };

                return objCarrito;
            }
            //INICIO PROMO UNICA

            if (cantPromoUnica >= 1 & codProductoCarrito == idProductoPromocion)
            {
                string IdPPxPromo = objPromoUnica.ProductoPais;
                int cantPermitida = objPromoUnica.Cantidad;

                // The cart quantity comes from the first line whose Codigo matches the promotion's
                // ProductoPais, or 0 when there is none.
                int cantidadAnterior = productos.Where(c => c.Codigo.Trim() == IdPPxPromo.Trim()).Select(c => c.Cantidad).FirstOrDefault();

                // Units the client already took under the promotion are counted only for purchase
                // types outside 01 to 06 and 13.
                if (tipoCompraSeleccionado != "01" & tipoCompraSeleccionado != "02" & tipoCompraSeleccionado != "03" & tipoCompraSeleccionado != "04"
                   & tipoCompraSeleccionado != "05" & tipoCompraSeleccionado != "06" & tipoCompraSeleccionado != "13")
                {
                    cantidadAdelantadaPromocion = PromocionUnicaLN.getInstance().ListaEvaluarCantProductosPromocionUnica(idCliente);
                }

                // Example: 2 in the cart, 1 requested and 1 already counted gives 4. Against a
                // permitted 3, that sets sePasaPromoUnica and the add is refused.
                int sumCantidadTotal = cantidadAnterior + Convert.ToInt32(cantidadProductos) + cantidadAdelantadaPromocion;

                if (sumCantidadTotal > cantPermitida)
                {
                    sePasaPromoUnica = 1;
                }
            }

            int cantidadMaxima = (sevalidaMasCantidadMaxima + sePasaPromoUnica);

            // cantidadMaxima is 0 when the promotion limit was not exceeded. Any other value
            // reaches the final refusal message.
            if (cantidadMaxima == 0)
            {
                // For a package, each component from ListaPaqueteByCodigoPeru is mapped through
                // the catalog to its IdProductoPeruShop and ProductoPais. It is then checked for
                // intCantidad × cantidadGeneral units. Example: ordering 2 packages with a
                // component counted 3 checks 6 units of that component.
                if (idPaquete != "0")
                {
                    listaProductosPaquetes = PaqueteLN.getInstance().ListaPaqueteByCodigoPeru(idPaquete);
                    foreach (PaqueteNatura obj in listaProductosPaquetes)
                    {
                        string IDPS = productoCatalogo.Where(c => c.IdProducto.Trim() == obj.idProductoGeneral.Trim()).Select(c => c.IdProductoPeruShop.Trim()).FirstOrDefault();
                        string IDPP = productoCatalogo.Where(c => c.IdProducto.Trim() == obj.idProductoGeneral.Trim()).Select(c => c.ProductoPais.Trim()).FirstOrDefault();

                        int nCantidad = intCantidad * obj.cantidadGeneral;

                        objStock = VerificarSiHayStock3(IDPS, nCantidad, IDPP);
                        // CantidadExistente is copied only while every earlier component has
                        // passed. After a shortfall it therefore keeps the stock figure of the
                        // first failing component.
                        if (objResponse.Stock)
                        {
                            cantidadExistente = objStock.CantidadExistente;
                        }
                        bool estado = objStock.Estado;

                        if (estado)
                        {
                            objResponse.Stock = objResponse.Stock && estado;
                        }
                        else
                        {
                            // The missing product's name is taken from lines already in the cart,
                            // so it is null when that component is not in the cart yet.
                            string nombreProductoFaltante = productos.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Select(c => c.NombreProducto).FirstOrDefault();
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProductoFaltante);
                        }
                    }
                    if (objResponse.Stock)
                    {
                        // A package that is already in CarritoProductoPaquete2 is increased
                        // instead of added again. Each matching component line grows by its
                        // per-package units and is repriced. The summary line grows by intCantidad
                        // once the last component has been processed.
                        if (productosPaquetes.Any(x => x.idPaquete == idPaquete))
                        {
                            int contDatoPaquete = 0;
                            double subTotalCarritoPaquete = 0;
                            double subTotalCarritoPaquetePuntos = 0;
                            double subTotalCarritoPaquetePuntosPromo = 0;

                            foreach (PaqueteNatura obj in listaProductosPaquetes)
                            {
                                double floatSubTotal = 0;
                                double floatSubTotalCorazones = 0;
                                double floatSubTotalPuntos = 0;
                                double floatSubTotalPuntosPromo = 0;
                                double floatSubTotalNeto = 0;

                                int nCantidad = intCantidad * obj.cantidadGeneral;
                                contDatoPaquete += 1;

                                // The inner loop also sums every cart line, not just the matching
                                // ones. After each component pass the session totals reflect the
                                // whole cart, and the values written after the final component are
                                // the ones that remain.
                                foreach (Modelos.ProductoCarrito cont in productos)
                                {
                                    if (cont.CodigoValidar == obj.idProductoGeneral & cont.idPaquete == idPaquete)
                                    {
                                        cont.Cantidad = cont.Cantidad + nCantidad;
                                        cont.cantidadPeruShop = cont.cantidadPeruShop + nCantidad;
                                        // SubTotal is rebuilt from the new quantity rather than
                                        // incremented. It is then priced again, so the discount
                                        // follows the purchase type currently selected.
                                        cont.SubTotal = cont.Cantidad * cont.PrecioUnitario;
                                        cont.SubTotalNeto = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, cont.SubTotal, tipCliente, cont.Linea);
                                        subTotalCarritoPaquete += cont.SubTotalNeto;
                                        cont.SubTotalPuntos = cont.Cantidad * cont.Puntos;
                                        subTotalCarritoPaquetePuntos += cont.SubTotalPuntos;
                                        cont.SubTotalPuntosPromocion = cont.Cantidad * cont.PuntosPromocion;
                                        subTotalCarritoPaquetePuntosPromo += cont.SubTotalPuntosPromocion;
                                        HttpContext.Current.Session["CarritoProducto"] = productos;
                                    }

                                    floatSubTotalCorazones += cont.SubTotalCorazones;
                                    floatSubTotalPuntos += cont.SubTotalPuntos;
                                    floatSubTotalPuntosPromo += cont.SubTotalPuntosPromocion;
                                    floatSubTotal += cont.SubTotal;
                                    floatSubTotalNeto += cont.SubTotalNeto;
                                }
                                // The summary line is updated only after the last component. Its
                                // SubTotalNeto and point figures are the sums over the component
                                // lines of this package.
                                if (contDatoPaquete == listaProductosPaquetes.Count)
                                {
                                    foreach (Modelos.ProductoCarrito cont in productosPaquetes)
                                    {
                                        if (cont.CodigoValidar == codProductoCarrito & cont.idPaquete == idPaquete)
                                        {
                                            cont.Cantidad = cont.Cantidad + intCantidad;
                                            cont.cantidadPeruShop = cont.cantidadPeruShop + intCantidad;
                                            cont.SubTotal = cont.Cantidad * cont.PrecioUnitario;
                                            cont.SubTotalNeto = subTotalCarritoPaquete;
                                            cont.SubTotalPuntos = subTotalCarritoPaquetePuntos;
                                            cont.SubTotalPuntosPromocion = subTotalCarritoPaquetePuntosPromo;
                                            HttpContext.Current.Session["CarritoProductoPaquete2"] = productosPaquetes;
                                        }
                                    }
                                }
                                HttpContext.Current.Session["SubTotalPuntos"] = floatSubTotalPuntos;
                                HttpContext.Current.Session["SubTotalCorazones"] = floatSubTotalCorazones;
                                HttpContext.Current.Session["SubTotalPuntosPromocion"] = floatSubTotalPuntosPromo;
                                HttpContext.Current.Session["SubTotal"] = floatSubTotal;
                                HttpContext.Current.Session["MontoAPagar"] = floatSubTotalNeto;
                            }

                            // The returned figures are rounded to two decimals, while session
                            // keeps the unrounded doubles.
                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2)
                            };

                            return objCarrito;
                        }
                        else
                        {
                            // For a new package, every component is loaded, priced and appended to
                            // CarritoProducto as its own line tagged with idPaquete, and the
                            // session totals are incremented for it. After the last component, one
                            // summary line is appended to CarritoProductoPaquete2.
                            int contDatoPaquete = 0;

                            double subTotalCarritoPaquete = 0;
                            double subTotalCarritoPaquetePuntos = 0;
                            double subTotalCarritoPaquetePuntosPromo = 0;
                            double subTotalCarritoPaquetePuntosCorazones = 0;
                            double subTotalCarritoPercioNeto = 0;
                            double subTotalCarritoMontoSend = 0;

                            foreach (PaqueteNatura obj in listaProductosPaquetes)
                            {
                                contDatoPaquete += 1;

                                // Each component's first matching product supplies price, points
                                // and line. The loop reassigns idPP, so after it idPP holds the
                                // last component's id.
                                List<Producto> paquetes = ProductoNegocios.getInstance().ListarProductosByCodigo(obj.idProductoGeneral.Trim());

                                double nPuntos = paquetes[0].Puntos;
                                double nCorazones = paquetes[0].Corazones;
                                double nPuntosPromocion = paquetes[0].PuntosPromocion;
                                double nPrecioProducto = paquetes[0].PrecioUnitario;
                                int nCantidad = intCantidad * obj.cantidadGeneral;

                                string nFoto = paquetes[0].Foto;
                                string nCodigo = paquetes[0].Codigo;
                                string nNombreProducto = paquetes[0].NombreProducto;
                                double nPrecioUnitario = paquetes[0].PrecioUnitario;
                                string nLinea = paquetes[0].Linea;
                                idPP = paquetes[0].IdProdPeruShop;

                                //final de las variables definidas                   

                                //iniciamos a guadar los datos y mostrarlos en la session

                                HttpContext.Current.Session["Foto"] = nFoto;
                                HttpContext.Current.Session["IdProducto"] = nCodigo;
                                HttpContext.Current.Session["Producto"] = nNombreProducto;
                                HttpContext.Current.Session["PrecioUnitario"] = nPrecioUnitario;
                                HttpContext.Current.Session["Cantidad"] = nCantidad;

                                // subTotal is the Corazones total, subTotal2 the points, subTotal3
                                // the promotion points and floatSubTotal the gross price. Example:
                                // a price of 10 for 6 units gives a floatSubTotal of 60.
                                double subTotal = nCorazones * nCantidad;
                                double subTotal2 = nPuntos * nCantidad;
                                double subTotal3 = nPuntosPromocion * nCantidad;
                                double cantidad = nCantidad;
                                double floatSubTotal = nPrecioProducto * nCantidad;

                                // intCorazones is the price of one unit. Its net value becomes
                                // precioStr and montoSend, the discounted price of a single unit.
                                double intCorazones = (nPrecioProducto * double.Parse("1"));
                                double floatSubTotalNeto = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, floatSubTotal, tipCliente, nLinea);
                                double intSubTotalNetoCorazones = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, intCorazones, tipCliente, nLinea);
                                string montoSend = Convert.ToString(intSubTotalNetoCorazones);


                                // The summary line receives the gross sum in SubTotal and the net
                                // sum in SubTotalNeto.
                                subTotalCarritoPaquete += floatSubTotal;
                                subTotalCarritoPercioNeto += floatSubTotalNeto;
                                subTotalCarritoMontoSend += intSubTotalNetoCorazones;
                                subTotalCarritoPaquetePuntos += subTotal2;
                                subTotalCarritoPaquetePuntosPromo += subTotal3;
                                subTotalCarritoPaquetePuntosCorazones += subTotal;

                                //final de las variables definidas   
                                //ACTUALIZANDO CARRITO

                                Modelos.ProductoCarrito list = new Modelos.ProductoCarrito();
                                list.Codigo = nCodigo;
                                list.CodigoValidar = obj.idProductoGeneral.Trim();
                                list.IdProdPeruShop = idPP;
                                list.NombreProducto = nNombreProducto;
                                list.PrecioUnitario = nPrecioUnitario;
                                list.Foto = nFoto;
                                list.Corazones = nCorazones;
                                list.Puntos = nPuntos;
                                list.PuntosPromocion = nPuntosPromocion;
                                list.Cantidad = nCantidad;
                                list.cantidadPeruShop = nCantidad;
                                list.SubTotal = floatSubTotal;
                                list.Linea = nLinea;
                                list.precioStr = montoSend;
                                list.SubTotalNeto = floatSubTotalNeto;
                                list.montoSend = intSubTotalNetoCorazones;
                                list.SubTotalCorazones = subTotal;
                                list.SubTotalPuntos = subTotal2;
                                list.SubTotalPuntosPromocion = subTotal3;
                                list.idPaquete = idPaquete;

                                //agregando a los datos

                                productos.Add(list);
                                HttpContext.Current.Session["CarritoProducto"] = productos;
                                productos = (List<Modelos.ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];

                                //ACTUALIZANDO A SESSION PUNTOS CORAZONES ETC

                                HttpContext.Current.Session["SubTotalCorazones"] = (double)HttpContext.Current.Session["SubTotalCorazones"] + subTotal;
                                HttpContext.Current.Session["SubTotalPuntos"] = (double)HttpContext.Current.Session["SubTotalPuntos"] + subTotal2;
                                HttpContext.Current.Session["SubTotalPuntosPromocion"] = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"] + subTotal3;
                                HttpContext.Current.Session["SubTotal"] = (double)HttpContext.Current.Session["SubTotal"] + floatSubTotal;
                                HttpContext.Current.Session["MontoAPagar"] = (double)HttpContext.Current.Session["MontoAPagar"] + floatSubTotalNeto;

                                double dSubTotalCorazones = (double)HttpContext.Current.Session["SubTotalCorazones"];
                                double dPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                                double dPuntosPromo = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"];
                                double dSubTotal = (double)HttpContext.Current.Session["SubTotal"];
                                double dMontoPagar = (double)HttpContext.Current.Session["MontoAPagar"];

                                //ACTUALIZANDO CARRITO PAQUETE
                                if (contDatoPaquete == listaProductosPaquetes.Count())
                                {
                                    paquetes = ProductoNegocios.getInstance().ListarProductosByCodigo(codProductoCarrito);
                                    Modelos.ProductoCarrito listpaquete = new Modelos.ProductoCarrito();
                                    listpaquete.Codigo = paquetes[0].Codigo;
                                    listpaquete.CodigoValidar = codProductoCarrito;
                                    listpaquete.IdProdPeruShop = paquetes[0].IdProdPeruShop;
                                    listpaquete.NombreProducto = paquetes[0].NombreProducto;
                                    listpaquete.PrecioUnitario = paquetes[0].PrecioUnitario;
                                    listpaquete.Foto = paquetes[0].Foto;
                                    listpaquete.Puntos = paquetes[0].Puntos;
                                    listpaquete.PuntosPromocion = paquetes[0].PuntosPromocion;
                                    listpaquete.Cantidad = intCantidad;
                                    listpaquete.cantidadPeruShop = intCantidad;
                                    listpaquete.SubTotal = subTotalCarritoPaquete;
                                    listpaquete.Linea = nLinea;
                                    listpaquete.precioStr = montoSend;
                                    listpaquete.SubTotalNeto = subTotalCarritoPercioNeto;
                                    listpaquete.montoSend = subTotalCarritoMontoSend;
                                    listpaquete.SubTotalCorazones = subTotalCarritoPaquetePuntosCorazones;
                                    listpaquete.SubTotalPuntos = subTotalCarritoPaquetePuntos;
                                    listpaquete.SubTotalPuntosPromocion = subTotalCarritoPaquetePuntosPromo;
                                    listpaquete.idPaquete = idPaquete;
                                    productosPaquetes.Add(listpaquete);
                                    HttpContext.Current.Session["CarritoProductoPaquete2"] = productosPaquetes;
                                }
                            }
                            // The response is built from session after all components have been
                            // added, so it shows the whole cart's totals.
                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2)
                            };
                            return objCarrito;

                        }

                    }
                    else
                    {
                        // On a shortfall, HorasRestantes is asked about idPP, which here is still
                        // the package's own id because the stock loop does not change it.
                        string nombreEstablecimiento = objResponse.Establecimiento;
                        string objHoraCompra = HorasRestantes(idPP);
                        if (objHoraCompra == "0")
                        {
                            // A negative stock figure is reported as 0. A failing check always ran
                            // with stock control on, so the figure here is a number.
                            if (Convert.ToDouble(cantidadExistente) < 0)
                            {
                                cantidadExistente = "0";
                            }

                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "Stock insuficiente en el Establecimiento " + nombreEstablecimiento + ". Actualmente contamos con " + cantidadExistente,

                            };
                            return objCarrito;
                        }
                        else
                        {
                            // A non-"0" result from HorasRestantes is itself the message to
                            // return.
                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = objHoraCompra,

                            };
                            return objCarrito;
                        }
                    }
                }
                else
                {
                    // Some product ids are checked against another id with a multiplied quantity.
                    // "110038" needs intCantidad units of "2069" and then twice that of "108683".
                    // "110101" needs 6 times its quantity, "0001" 12 times, and "0002" and "0003"
                    // 50 times of their mapped ids. Example: 3 units of "0001" check 36 units of
                    // "110107".
                    if (idPP == "110038")
                    {
                        idPP = "2069";
                        // The mapped id is passed as IDPS, while codeMercaderia (the product's
                        // Codigo) is passed as the product-country id for the stock-control
                        // lookup.
                        objStock = VerificarSiHayStock2(idPP, intCantidad, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;

                        // The second check runs only when the first passes. Either failure reports
                        // the original product name.
                        if (estado == true)
                        {
                            idPP = "108683";
                            cantidadFinal = intCantidad * 2;

                            objStock = VerificarSiHayStock2(idPP, cantidadFinal, codeMercaderia);
                            cantidadExistente = objStock.CantidadExistente;
                            estado = objStock.Estado;
                            if (estado == true)
                            {
                                objResponse.Stock = true;
                            }
                            else
                            {
                                objResponse.Stock = false;
                                objResponse.Establecimiento = establecimiento;
                                objResponse.Productos.Add(nombreProducto);
                            }
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    else if (idPP == "110101")
                    {
                        idPP = "110100";
                        cantidadFinal = intCantidad * 6;

                        objStock = VerificarSiHayStock2(idPP, cantidadFinal, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;
                        if (estado == true)
                        {
                            objResponse.Stock = true;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    else if (idPP == "0001")
                    {
                        idPP = "110107";
                        cantidadFinal = intCantidad * 12;

                        objStock = VerificarSiHayStock2(idPP, cantidadFinal, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;
                        if (estado == true)
                        {
                            objResponse.Stock = true;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    else if (idPP == "0002")
                    {
                        idPP = "109949";
                        cantidadFinal = intCantidad * 50;

                        objStock = VerificarSiHayStock2(idPP, cantidadFinal, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;
                        if (estado == true)
                        {
                            objResponse.Stock = true;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    else if (idPP == "0003")
                    {
                        idPP = "109948";
                        cantidadFinal = intCantidad * 50;

                        objStock = VerificarSiHayStock2(idPP, cantidadFinal, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;
                        if (estado == true)
                        {
                            objResponse.Stock = true;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    else
                    {
                        // Every other product is checked under its own id for exactly the
                        // requested quantity.
                        objStock = VerificarSiHayStock2(idPP, intCantidad, codeMercaderia);
                        cantidadExistente = objStock.CantidadExistente;
                        bool estado = objStock.Estado;
                        if (estado == true)
                        {
                            objResponse.Stock = true;
                        }
                        else
                        {
                            objResponse.Stock = false;
                            objResponse.Establecimiento = establecimiento;
                            objResponse.Productos.Add(nombreProducto);
                        }
                    }
                    if (objResponse.Stock)
                    {
                        // A single product already added (matched by CodigoValidar in
                        // CarritoProductoPaquete2) is increased in both lists. Only lines with
                        // idPaquete "0" are touched, so the same product inside a package is left
                        // alone.
                        if (productosPaquetes.Any(x => x.CodigoValidar == codProductoCarrito))
                        {
                            double subTotalCarritoPaquetePuntos = 0;
                            double subTotalCarritoPaquetePuntosPromo = 0;
                            double subTotalCarritoPaquetePuntosCorazones = 0;
                            double subTotalCarritoPaquete = 0;
                            double subTotalCarritoPercioNeto = 0;

                            // This loop sums every line of CarritoProducto, and those sums replace
                            // the session totals. In this branch the totals are recomputed from
                            // the cart rather than incremented.
                            foreach (Modelos.ProductoCarrito cont in productos)
                            {
                                if (cont.CodigoValidar == codProductoCarrito & cont.idPaquete == "0")
                                {
                                    cont.Cantidad = cont.Cantidad + Convert.ToInt32(cantidadProductos);
                                    cont.cantidadPeruShop = cont.cantidadPeruShop + Convert.ToInt32(cantidadProductos);
                                    cont.SubTotal = cont.Cantidad * cont.PrecioUnitario;
                                    // SubTotalNeto is recomputed from the new gross subtotal.
                                    // Example: 2 units at 50 plus 1 more gives a SubTotal of 150,
                                    // which is then discounted for the current purchase type.
                                    cont.SubTotalNeto = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, cont.SubTotal, tipCliente, cont.Linea);
                                    cont.SubTotalPuntos = cont.Cantidad * cont.Puntos;
                                    cont.SubTotalCorazones = cont.Cantidad * cont.Corazones;
                                    cont.SubTotalPuntosPromocion = cont.Cantidad * cont.PuntosPromocion;
                                    HttpContext.Current.Session["CarritoProducto"] = productos;
                                }
                                subTotalCarritoPaquetePuntosCorazones += cont.SubTotalCorazones;
                                subTotalCarritoPaquetePuntos += cont.SubTotalPuntos;
                                subTotalCarritoPaquetePuntosPromo += cont.SubTotalPuntosPromocion;
                                subTotalCarritoPaquete += cont.SubTotal;
                                subTotalCarritoPercioNeto += cont.SubTotalNeto;
                            }

                            // The matching line in CarritoProductoPaquete2 gets the same update,
                            // so both lists carry the same figures.
                            foreach (Modelos.ProductoCarrito cont in productosPaquetes)
                            {
                                if (cont.CodigoValidar == codProductoCarrito & cont.idPaquete == "0")
                                {
                                    cont.Cantidad = cont.Cantidad + Convert.ToInt32(cantidadProductos);
                                    cont.cantidadPeruShop = cont.cantidadPeruShop + Convert.ToInt32(cantidadProductos);
                                    cont.SubTotal = cont.Cantidad * cont.PrecioUnitario;
                                    cont.SubTotalNeto = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, cont.SubTotal, tipCliente, cont.Linea);
                                    cont.SubTotalPuntos = cont.Cantidad * cont.Puntos;
                                    cont.SubTotalCorazones = cont.Cantidad * cont.Corazones;
                                    cont.SubTotalPuntosPromocion = cont.Cantidad * cont.PuntosPromocion;
                                    HttpContext.Current.Session["CarritoProductoPaquete2"] = productosPaquetes;
                                }
                            }
                            HttpContext.Current.Session["SubTotalCorazones"] = subTotalCarritoPaquetePuntosCorazones;
                            HttpContext.Current.Session["SubTotalPuntos"] = subTotalCarritoPaquetePuntos;
                            HttpContext.Current.Session["SubTotalPuntosPromocion"] = subTotalCarritoPaquetePuntosPromo;
                            HttpContext.Current.Session["SubTotal"] = subTotalCarritoPaquete;
                            HttpContext.Current.Session["MontoAPagar"] = subTotalCarritoPercioNeto;

                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2)

                            };
                            return objCarrito;
                        }

                        else
                        {
                            // For a new single product, one line is built for each list with
                            // identical values. They are two separate objects, and the increase
                            // branch above updates each list's object on its own.
                            double nPuntos = pro[0].Puntos;
                            double nCorazones = pro[0].Corazones;
                            double nPuntosPromocion = pro[0].PuntosPromocion;
                            double dRetornaPrecio = (pro[0].PrecioUnitario + incremento);
                            double nPrecioProductoPromo = dRetornaPrecio * packPromocion;

                            string nFoto = pro[0].Foto;
                            string nCodigo = pro[0].Codigo;
                            string nNombreProducto = pro[0].NombreProducto;
                            double nPrecioUnitarioPromo = dRetornaPrecio * packPromocion;
                            string nLinea = pro[0].Linea;
                            // idPP is reset to the product's own id, replacing any mapped id used
                            // for the stock check, so the cart lines store the original id.
                            idPP = pro[0].IdProdPeruShop;

                            //final de las variables definidas                   

                            //iniciamos a guadar los datos y mostrarlos en la session

                            HttpContext.Current.Session["Foto"] = nFoto;
                            HttpContext.Current.Session["IdProducto"] = nCodigo;
                            HttpContext.Current.Session["Producto"] = nNombreProducto;
                            HttpContext.Current.Session["PrecioUnitario"] = nPrecioUnitarioPromo;
                            HttpContext.Current.Session["Cantidad"] = cantidadProductos;

                            double subTotalPuntos = nPuntos * int.Parse(cantidadProductos);
                            double subTotalCorazones = nCorazones * int.Parse(cantidadProductos);
                            double subTotalPuntosPromo = nPuntosPromocion * int.Parse(cantidadProductos);
                            double cantidad = int.Parse(cantidadProductos);
                            double floatSubTotal = nPrecioProductoPromo * double.Parse(cantidadProductos);//Como el precio final trae el precio unitario de acuerdo a la promo, se multiplica por 1

                            // montoSend and precioStr hold the net price of one unit, while
                            // SubTotalNeto holds the net price of all units.
                            double intCorazones = (nPrecioProductoPromo * double.Parse("1"));
                            double floatSubTotalNeto = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, floatSubTotal, tipCliente, nLinea);
                            double intSubTotalNetoCorazones = ObtenerSubTotalNeto(tipoCompraSeleccionado, packeteSocio, intCorazones, tipCliente, nLinea);
                            string montoSend = Convert.ToString(intSubTotalNetoCorazones);
                            //final de las variables definidas
                            //ACTUALIZANDO CARRITO

                            Modelos.ProductoCarrito list = new Modelos.ProductoCarrito();
                            list.Codigo = nCodigo;
                            list.CodigoValidar = codProductoCarrito;
                            list.IdProdPeruShop = idPP;
                            list.NombreProducto = nNombreProducto;
                            list.PrecioUnitario = nPrecioUnitarioPromo;
                            list.Foto = nFoto;
                            list.Corazones = nCorazones;
                            list.Puntos = nPuntos;
                            list.PuntosPromocion = nPuntosPromocion;
                            list.Cantidad = int.Parse(cantidadProductos);
                            list.cantidadPeruShop = int.Parse(cantidadProductos);
                            list.SubTotal = floatSubTotal;
                            list.Linea = nLinea;
                            list.precioStr = montoSend;
                            list.SubTotalNeto = floatSubTotalNeto;
                            list.montoSend = intSubTotalNetoCorazones;
                            list.SubTotalCorazones = subTotalCorazones;
                            list.SubTotalPuntos = subTotalPuntos;
                            list.SubTotalPuntosPromocion = subTotalPuntosPromo;
                            list.idPaquete = "0";

                            //agregando a los datos

                            Modelos.ProductoCarrito list2 = new Modelos.ProductoCarrito();
                            list2.Codigo = nCodigo;
                            list2.CodigoValidar = codProductoCarrito;
                            list2.IdProdPeruShop = idPP;
                            list2.NombreProducto = nNombreProducto;
                            list2.PrecioUnitario = nPrecioUnitarioPromo;
                            list2.Foto = nFoto;
                            list2.Corazones = nCorazones;
                            list2.Puntos = nPuntos;
                            list2.PuntosPromocion = nPuntosPromocion;
                            list2.Cantidad = int.Parse(cantidadProductos);
                            list2.cantidadPeruShop = int.Parse(cantidadProductos);
                            list2.SubTotal = floatSubTotal;
                            list2.Linea = nLinea;
                            list2.precioStr = montoSend;
                            list2.SubTotalNeto = floatSubTotalNeto;
                            list2.montoSend = intSubTotalNetoCorazones;
                            list2.SubTotalCorazones = subTotalCorazones;
                            list2.SubTotalPuntos = subTotalPuntos;
                            list2.SubTotalPuntosPromocion = subTotalPuntosPromo;
                            list2.idPaquete = "0";

                            // Both lists are written back to session before the totals change.
                            productos.Add(list);
                            productosPaquetes.Add(list2);
                            HttpContext.Current.Session["CarritoProducto"] = productos;
                            HttpContext.Current.Session["CarritoProductoPaquete2"] = productosPaquetes;

                            //ACTUALIZANDO A SESSION PUNTOS CORAZONES ETC

                            HttpContext.Current.Session["SubTotalPuntos"] = (double)HttpContext.Current.Session["SubTotalPuntos"] + subTotalPuntos;
                            HttpContext.Current.Session["SubTotalCorazones"] = (double)HttpContext.Current.Session["SubTotalCorazones"] + subTotalCorazones;
                            HttpContext.Current.Session["SubTotalPuntosPromocion"] = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"] + subTotalPuntosPromo;
                            HttpContext.Current.Session["SubTotal"] = (double)HttpContext.Current.Session["SubTotal"] + floatSubTotal;
                            HttpContext.Current.Session["MontoAPagar"] = (double)HttpContext.Current.Session["MontoAPagar"] + floatSubTotalNeto;

                            double dSubTotalCorazones = (double)HttpContext.Current.Session["SubTotalCorazones"];
                            double dPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                            double dPuntosPromo = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"];
                            double dSubTotal = (double)HttpContext.Current.Session["SubTotal"];
                            double dMontoPagar = (double)HttpContext.Current.Session["MontoAPagar"];

                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2)
                            };
                            return objCarrito;
                        }
                    }
                    else
                    {
                        // Same shortfall handling as the package path. idPP may be a mapped id
                        // from the checks above, and HorasRestantes is asked about that id.
                        string nombreEstablecimiento = objResponse.Establecimiento;
                        string objHoraCompra = HorasRestantes(idPP);
                        if (objHoraCompra == "0")
                        {
                            if (Convert.ToDouble(cantidadExistente) < 0)
                            {
                                cantidadExistente = "0";
                            }

                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = "Stock insuficiente en el Establecimiento " + nombreEstablecimiento + ". Actualmente contamos con " + cantidadExistente,

                            };

                            return objCarrito;

                        }
                        else
                        {
                            objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                            {
                                Mensaje = objHoraCompra,

                            };

                            return objCarrito;
                        }
                    }
                }
            }
            else
            {

                // Reached only when the single-use promotion limit was exceeded. The cart and
                // totals are left unchanged.
                objCarrito = new Modelos.ProductoV2.RetornarDatosCarrito()
                {
                    Mensaje = "Ha superado la cantidad máxima de esta promoción",

                };

                return objCarrito;
            }

        }

    }


}
