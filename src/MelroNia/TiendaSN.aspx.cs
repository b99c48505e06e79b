/*
 * Serves the shop page where a logged-in customer browses products and builds a cart, along with
 * the static page methods its client script calls. Page_Load redirects the user when login, client
 * type, store choice or a pending affiliation purchase rules the page out, then fills the
 * dropdowns and labels from session values. All cart state lives in session: CarritoProducto holds
 * one line per product, with packages split into their components, and CarritoProductoPaquete2
 * holds one row per product or package as the customer chose it. SubTotal, SubTotalPuntos,
 * SubTotalPuntosPromocion, SubTotalCorazones, MontoAPagar and PrecioDelivery hold the running
 * totals. AgregarProducto validates a request, checks stock, merges or appends lines, and
 * recomputes totals and the delivery price, pricing each line through ObtenerSubTotalNeto. That
 * pricing step can change the session Discount and raise RecalculatePrices, and AgregarProducto
 * then reprices the whole cart through AplicarDescuento.
 */
using Modelos;
using static Modelos.ArchivosPDF;
using static Modelos.Cliente;
using static Modelos.ProductoV2;
using static Modelos.Compra;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public partial class TiendaSN : System.Web.UI.Page
    {
        //Cargar datos de los productos
        public List<Producto> listaProductos = new List<Producto>();
        /// <summary>
        /// A page object is built for each request, so these public fields start empty every time
        /// and only session entries carry the cart between requests; this list is refilled from
        /// ArchivosLN on every load.
        /// </summary>
        public List<ImagenesBanners> ListaBanners = new List<ImagenesBanners>();
        public string lineaNombre = "Linea";
        /// <summary>
        /// Instance cart lists that start empty on each request; every method below reads and
        /// writes the cart through the session keys CarritoProducto and CarritoProductoPaquete2
        /// instead.
        /// </summary>
        public List<ProductoCarrito> productosCarrito = new List<ProductoCarrito>();
        public List<ProductoCarrito> productosCarritoPaquete = new List<ProductoCarrito>();
        public string desProducto = "";

        /// <summary>
        /// The checks run in a fixed order, and Response.Redirect(url) ends the request, so nothing
        /// after a redirect runs. Later steps can therefore assume an authenticated user with a
        /// chosen store and no pending affiliation purchase. The password and security-question
        /// checks run last, after the dropdowns and labels are filled.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            // Unauthenticated requests go to the login page before any session value is read.
            if (!HttpContext.Current.Request.IsAuthenticated)
            {
                Response.Redirect("Login.aspx");
            }
            else if (Convert.ToString(Session["TipoCliente"]) == "10")
            {
                Response.Redirect("Principal.aspx");
            }
            else if (Convert.ToString(Session["comboTiendaSelect"]) == "")
            {
                Response.Redirect("DatosPedidoSN.aspx");
            }
            else if (PacketeNegocios.getInstance().IsPendingAfiliationPurchase(Convert.ToString(Session["IdCliente"])))
            {
                Response.Redirect("MisComprasV2.aspx");
            }


            double mplata = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2);

            //Llenado de los combos
            ListaTipoPago();
            ListaTienda();
            LlenarPackete();
            ListaPreRegistroCBO();
            ListaPreRegistroCBO2();

            // Fills listaProductos for the grid, filtered by the purchase type that LlenarPackete
            // has just written to session.
            CargarProductosByPais();
            ListaBanners = ArchivosLN.getInstance().ListarImagenesBanners();


            // SubTotal must already be in session because ToString is called on it directly;
            // unlike the other labels, this one prints the raw value without rounding.
            LbPrecioTotal.Text = "S/." + Session["SubTotal"].ToString();
            // Amounts are rounded to two decimals and printed with default formatting, so 10.5
            // shows as S/.10.5 without a trailing zero.
            LbPrecioPagar.Text = "S/." + Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2).ToString();

            // Purchase points and promotion points come from the totals that AgregarProducto keeps
            // in session.
            LbPuntosCompra.Text = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2).ToString();
            LbPuntosRango.Text = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2).ToString();

            // The second set of labels repeats the same totals in another place on the page, so a
            // formatting change must be made in both sets.
            LbPrecioTotal2.Text = "S/." + Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotal"]), 2).ToString();
            LbPrecioPagar2.Text = "S/." + Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2).ToString();

            LbPuntosCompra2.Text = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2).ToString();
            LbPuntosRango2.Text = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2).ToString();

            // PrecioDelivery is written by SaveDataDeliverySession and by every successful
            // AgregarProducto; until one of them runs it reads as 0.
            lblPrecioDelivery.Text = "S/." + Math.Round(Convert.ToDouble(HttpContext.Current.Session["PrecioDelivery"]), 2).ToString();
            lblPrecioDelivery2.Text = "S/." + Math.Round(Convert.ToDouble(HttpContext.Current.Session["PrecioDelivery"]), 2).ToString();

            // Marks this page as the origin for the pages visited next, and clears the
            // finished-purchase flag on every load.
            Session["PaginaAnterior"] = "Carrito";
            Session["mostrarCompraTerminada"] = 0;
            string idCliente = Convert.ToString(Session["IdCliente"]);
            string mensajeValidacion = "";

            // Runs after the page is fully populated. An expired password puts the message in
            // session under clave_vencida before sending the user to EditarPerfil.aspx.
            mensajeValidacion = ClienteLN.getInstance().ValidadCaducidadClave(idCliente);
            if (mensajeValidacion == "Clave Vencida")
            {
                Session["clave_vencida"] = mensajeValidacion;
                Response.Redirect("EditarPerfil.aspx");
            }
            // Same pattern for missing security questions: the result "No Existe" is stored and
            // the user is sent to edit the profile.
            mensajeValidacion = ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(idCliente);
            if (mensajeValidacion == "No Existe")
            {
                Session["preguntas_seguridad"] = mensajeValidacion;
                Response.Redirect("EditarPerfil.aspx");
            }
        }

        /// <summary>
        /// Refreshes the client's discount, derives the purchase type that matches it and binds the
        /// purchase-type dropdown. The result goes into session as sTipoCompraSelect and Discount,
        /// which ListaProductos, AgregarProducto and ObtenerSubTotalNeto read later.
        /// </summary>
        private void LlenarPackete()
        {

            string tipCliente = Convert.ToString(Session["TipoCliente"]);
            string packeteUsuario = Convert.ToString(Session["PacketeSocio"]);
            // sTipoCompraSelect must already be in session, since ToString is called on it
            // directly.
            string idCombo = Session["sTipoCompraSelect"].ToString();

            //Variables necesarios
            string idCliente = Convert.ToString(Session["IdCliente"]);
            int tipoPreRegistro = Convert.ToInt32(Session["PreRegistro"]);

            // UpdateUserDiscount runs before GetUserDiscounts, so the discount read below reflects
            // the latest stored data for this client.
            PacketeNegocios.getInstance().UpdateUserDiscount(idCliente);
            List<Packete> listaCbo = PacketeNegocios.getInstance().NewListPackages();

            double subTotalPuntos = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);

            // The discount depends on the cart's current purchase points, so the detected purchase
            // type can change as products are added.
            UserDiscount getUserDiscount = PacketeNegocios.getInstance().GetUserDiscounts(subTotalPuntos, idCliente);

            // Despite its name, this holds the package Codigo. For a Consumo result it matches the
            // package by name; otherwise it takes the first package whose Descuento, parsed with
            // the invariant culture, equals the user's discount. For example, a discount of 0.25
            // picks the first package whose Descuento is "0.25". The match is exact double
            // equality, and FirstOrDefault gives null when nothing matches.
            string typeDescription = getUserDiscount.TyePurchase == "Consumo" ? listaCbo.Where(x => x._Packete == getUserDiscount.TyePurchase).Select(x => x.Codigo).FirstOrDefault() : listaCbo.Where(x => Convert.ToDouble(x.Descuento, System.Globalization.CultureInfo.InvariantCulture) == getUserDiscount.Discount).Select(x => x.Codigo).FirstOrDefault();
            // Same selection as the line above, but it returns the package name (_Packete), which
            // is the text shown in lblTipoCompra.
            string typeCode = getUserDiscount.TyePurchase == "Consumo" ? listaCbo.Where(x => x._Packete == getUserDiscount.TyePurchase).Select(x => x._Packete).FirstOrDefault() : listaCbo.Where(x => Convert.ToDouble(x.Descuento, System.Globalization.CultureInfo.InvariantCulture) == getUserDiscount.Discount).Select(x => x._Packete).FirstOrDefault();

            STipoCompra.DataSource = listaCbo;
            STipoCompra.DataTextField = "_Packete";
            STipoCompra.DataValueField = "Codigo";
            STipoCompra.DataBind();

            // The placeholder is inserted after DataBind because binding replaces the item list;
            // its value "0" means nothing is selected.
            STipoCompra.Items.Insert(0, new ListItem("Seleccione", "0"));

            // Selecting the detected code overrides whatever the user chose before. Writing it
            // back to session makes it the purchase type for every later call in this request and
            // for the page methods.
            STipoCompra.Value = typeDescription;
            lblTipoCompra.Text = typeCode;
            Session["sTipoCompraSelect"] = typeDescription;

            // ObtenerSubTotalNeto compares this stored Discount with a fresh lookup to decide when
            // the whole cart must be repriced.
            HttpContext.Current.Session["Discount"] = getUserDiscount.Discount;

        }

        /// <summary>
        /// Binds the payment methods and restores the one saved in session TipoPago; an empty saved
        /// value leaves the "Seleccione" placeholder selected.
        /// </summary>
        private void ListaTipoPago()
        {
            // Each payment method shows descripcion and carries idPago as its value, which is the
            // value GuardarIDCombos later stores as TipoPago.
            List<TipoPago> listaTipoPago = CompraNegocios.getInstance().ListaTipoPago();
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

            SMedioPago.DataSource = listaTipoPago;
            SMedioPago.DataTextField = "descripcion";
            SMedioPago.DataValueField = "idPago";
            SMedioPago.DataBind();

            SMedioPago.Items.Insert(0, new ListItem("Seleccione", "0"));

            string TPago = Convert.ToString(Session["TipoPago"]);
            if (TPago != "")
            {
                SMedioPago.Value = TPago;
            }
        }
        /// <summary>
        /// Binds the store dropdown and picks its selection from several session values.
        /// </summary>
        private void ListaTienda()
        {
            //Variable idCombo
            string comboTSelected = Convert.ToString(Session["sTipoCompraSelect"]);
            //Listas a utilizar
            List<Cliente> listaCombo = ClienteLN.getInstance().ListaEstablecimiento();
            //Carga los datos en la lista
            ComboTienda.DataSource = listaCombo;
            // Each item shows the store's apodo and carries the store id as its value. That id is
            // what comboTiendaSelect holds and what the stock and delivery checks compare against.
            ComboTienda.DataTextField = "apodo";
            ComboTienda.DataValueField = "IdPeruShop";
            ComboTienda.DataBind();

            ComboTienda.Items.Insert(0, new ListItem("Seleccione", "0"));
            string idComboSeleccionado = Convert.ToString(Session["comboTiendaSelect"]);
            string establecimientoAyudaLG = Convert.ToString(Session["Establecimiento"]);
            // Maps the session Establecimiento to a store id by matching it against each store's
            // trimmed numeroDoc. An empty Establecimiento short-circuits to an empty string, and
            // no match gives null.
            string estableAyudaUPeru = establecimientoAyudaLG == "" ? "" : listaCombo.Where(c => c.numeroDoc.Trim() == establecimientoAyudaLG).Select(c => c.IdPeruShop.Trim()).FirstOrDefault();
            string comboTSelectedName = Convert.ToString(Session["comboTiendaSelectName"]);
            // Selection rule: when Establecimiento is set and the purchase type read at the top is
            // "07", the mapped store wins; otherwise the saved comboTiendaSelect is used;
            // otherwise the "0" placeholder. For example, Establecimiento set, purchase type "01"
            // and saved store "X" selects "X".
            ComboTienda.Value = (establecimientoAyudaLG != "") && (comboTSelected == "07") ? estableAyudaUPeru : idComboSeleccionado != "" ? idComboSeleccionado : "0";
            // The label shows the name saved by GuardarIDCombos, which can differ from the
            // dropdown choice when the Establecimiento rule applies.
            lblTiendaSeleccionada.Text = comboTSelectedName;

        }


        /// <summary>
        /// Lists the clients pre-registered under the session document number, with "Ninguno"
        /// (value "0") first. It restores the saved CBOPreRegistro choice only when that value is
        /// neither "0" nor empty.
        /// </summary>
        private void ListaPreRegistroCBO()
        {
            string NumDocCliente = Convert.ToString(Session["NumDocCliente"]);
            // The list is fetched by NumDocCliente; an empty document number still calls the
            // lookup.
            List<ClientePreRegistro> listaCbo = ClienteLN.getInstance().ListarClientesPreRegistro(NumDocCliente);

            cboPreRegistro.DataSource = listaCbo;
            cboPreRegistro.DataTextField = "CboPreregistro";
            cboPreRegistro.DataValueField = "idcliente";
            cboPreRegistro.DataBind();
            cboPreRegistro.Items.Insert(0, new ListItem("Ninguno", "0"));
            string CBO_PreRegistro = Convert.ToString(Session["CBOPreRegistro"]);
            if (CBO_PreRegistro != "0" && CBO_PreRegistro != "" && CBO_PreRegistro != null)
            {
                cboPreRegistro.Value = CBO_PreRegistro;
            }

        }


        /// <summary>
        /// A second dropdown bound from the same lookup and the same session key, so both always
        /// show the same saved choice.
        /// </summary>
        private void ListaPreRegistroCBO2()
        {
            string NumDocCliente = Convert.ToString(Session["NumDocCliente"]);
            List<ClientePreRegistro> listaCbo = ClienteLN.getInstance().ListarClientesPreRegistro(NumDocCliente);

            cboPreRegistro2.DataSource = listaCbo;
            cboPreRegistro2.DataTextField = "CboPreregistro";
            cboPreRegistro2.DataValueField = "idcliente";
            cboPreRegistro2.DataBind();
            cboPreRegistro2.Items.Insert(0, new ListItem("Ninguno", "0"));
            string CBO_PreRegistro = Convert.ToString(Session["CBOPreRegistro"]);
            if (CBO_PreRegistro != "0" && CBO_PreRegistro != "" && CBO_PreRegistro != null)
            {
                cboPreRegistro2.Value = CBO_PreRegistro;
            }

        }

        /// <summary>
        /// Page method called from script. It reads client type, purchase type, store and client id
        /// from session and passes the country and search text unchanged to
        /// ListarProductosByPaisv3.
        /// </summary>
        [WebMethod()]
        public static List<Producto> ListaProductos(string Pais, string Buscar)
        {
            //Variables necesarios
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string comboTSelect = Convert.ToString(HttpContext.Current.Session["sTipoCompraSelect"]);
            string comboTienda = Convert.ToString(HttpContext.Current.Session["comboTiendaSelect"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

            return ProductoNegocios.getInstance().ListarProductosByPaisv3(Pais, Buscar, tipoCliente, comboTSelect, comboTienda, idCliente);
        }

        /// <summary>
        /// Returns true when the selected store id appears in the list from GetYWDelivery, compared
        /// exactly without trimming.
        /// </summary>
        [WebMethod()]
        public static bool ShowDelivery()
        {
            List<string> ListaCDRsDelivery = ClienteLN.getInstance().GetYWDelivery();
            string ywSelected = Convert.ToString(HttpContext.Current.Session["comboTiendaSelect"]);

            return ListaCDRsDelivery.Any(x => x == ywSelected);
        }

        /// <summary>
        /// Saves the delivery form in session and returns its price. The weight is the sum of Peso
        /// × Cantidad over every CarritoProducto line; for example, lines of 0.5×3 and 2×1 weigh
        /// 3.5. The department, province and district ids come from the submitted data. The price
        /// is stored as PrecioDelivery so Page_Load and later responses show it.
        /// </summary>
        [WebMethod()]
        public static double SaveDataDeliverySession(DataDelivery data)
        {
            HttpContext.Current.Session["DataDelivery"] = data;


            // CarritoProducto must already be in session; an empty list weighs 0.
            List<ProductoCarrito> productosCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];

            Data_For_Delivery_Calculation DataCalculateDelivery = new Data_For_Delivery_Calculation();
            DataCalculateDelivery.peso = productosCarrito.Sum(x => x.Peso * x.Cantidad);
            DataCalculateDelivery.departamento = data.DepartamentoId;
            DataCalculateDelivery.provincia = data.ProvinciaId;
            DataCalculateDelivery.distrito = data.DistritoId;

            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(DataCalculateDelivery);
            HttpContext.Current.Session["PrecioDelivery"] = priceDelivery;

            return priceDelivery;
        }

        /// <summary>
        /// Returns what SaveDataDeliverySession stored, or null when nothing has been saved in this
        /// session.
        /// </summary>
        [WebMethod()]
        public static DataDelivery GetDataDeliverySession()
        {
            return (DataDelivery)HttpContext.Current.Session["DataDelivery"];
        }


        /// <summary>
        /// Delivery data only matters when the selected store is a delivery store; for any other
        /// store this returns true without looking at the data. For a delivery store, all nine
        /// fields must be non-empty, or the result is false.
        /// </summary>
        [WebMethod()]
        public static bool IsValidateDataDelivery()
        {
            // Stays true; the only false result comes from the early return inside the
            // delivery-store branch.
            bool valido = true;
            DataDelivery data = new DataDelivery();
            data = (DataDelivery)HttpContext.Current.Session["DataDelivery"];
            List<string> ListaCDRsDelivery = ClienteLN.getInstance().GetYWDelivery();
            string ywSelected = Convert.ToString(HttpContext.Current.Session["comboTiendaSelect"]);

            if (ListaCDRsDelivery.Any(x => x == ywSelected))
            {
                if (
                    string.IsNullOrEmpty(data.PaisId) ||
                    string.IsNullOrEmpty(data.DepartamentoId) ||
                    string.IsNullOrEmpty(data.ProvinciaId) ||
                    string.IsNullOrEmpty(data.DistritoId) ||
                    string.IsNullOrEmpty(data.Direccion) ||
                    string.IsNullOrEmpty(data.Refererencia) ||
                    string.IsNullOrEmpty(data.Nombres_ApellidosDestinatario) ||
                    string.IsNullOrEmpty(data.DocumentoDestinatario) ||
                    string.IsNullOrEmpty(data.CelularDestinatario)
                    )
                {
                    return false;
                }
            }


            return valido;
        }


        /// <summary>
        /// Loads the products for the fixed country with the session filters, then hides the
        /// single-use promotion product from clients who may no longer buy it.
        /// </summary>
        private void CargarProductosByPais()
        {
            string tipoCliente = Convert.ToString(Session["TipoCliente"]);
            string comboTSelect = Convert.ToString(Session["sTipoCompraSelect"]);
            string comboTienda = Convert.ToString(HttpContext.Current.Session["comboTiendaSelect"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // Uses the same session filters that ListaProductos passes, but with the country fixed
            // to "Peru".
            listaProductos = ProductoNegocios.getInstance().ListarProductosByPais("Peru", tipoCliente, comboTSelect, comboTienda, idCliente);

            int promoUnica = PromocionUnicaLN.getInstance().ListaCantPromoUnica();
            PromocionUnicaModel dataPromoUnica = PromocionUnicaLN.getInstance().DatosPromoUnica();
            // The promotion filter runs only when at least one single-use promotion exists and the
            // session has a document number.
            if (promoUnica >= 1 && Convert.ToString(Session["NumDocCliente"]) != "")
            {
                string numDoc = Convert.ToString(Session["NumDocCliente"]);
                string idCli = Convert.ToString(Session["IdCliente"]);
                // A client may buy up to Cantidad units, so a history count of Cantidad + 1 or
                // more means the limit is passed; for example, Cantidad 2 gives a threshold of 3.
                int validacionPromoUnica = dataPromoUnica.Cantidad + 1;
                List<Cliente> listaDatos = ClienteLN.getInstance().ListarDatosIndex(numDoc);
                string IdProductoPromoUnica = PromocionUnicaLN.getInstance().ListaIdProductoPromoUnica();
                int cantSegPromoUni = PromocionUnicaLN.getInstance().ListaEvaluarCantProductosPromocionUnica(idCli);
                // ListarDatosIndex must return at least one row for this document number, since
                // the first row is read without a check.
                double PP = listaDatos[0].PP;
                // Removes the promotion product when the client's PP value is negative or their
                // history count has reached the threshold, so it never appears in their grid.
                if (PP < 0 || cantSegPromoUni >= validacionPromoUnica)
                {
                    listaProductos.RemoveAll(x => x.Codigo == IdProductoPromoUnica);
                }
            }

        }


        /// <summary>
        /// Server-side search: runs the name search with the text box contents and replaces
        /// listaProductos for this render.
        /// </summary>
        protected void btnBuscarByNombre_Click(object sender, EventArgs e)
        {
            string nomBuscarArg = txtNomProducto.Text;
            BuscarProductoByNombre(nomBuscarArg);
        }

        /// <summary>
        /// A name search with its own filters, unlike CargarProductosByPais. Product P0180 is
        /// removed unless TiendaAyuda equals one literal store name. The single-use promotion rule
        /// runs whenever a promotion exists, even when the document number is empty.
        /// </summary>
        private void BuscarProductoByNombre(string nombre)
        {
            string tiendaAyuda = Convert.ToString(Session["TiendaAyuda"]);
            int promoUnica = PromocionUnicaLN.getInstance().ListaCantPromoUnica();
            PromocionUnicaModel dataPromoUnica = PromocionUnicaLN.getInstance().DatosPromoUnica();
            listaProductos = ProductoNegocios.getInstance().ListarProductosByNombre(nombre);
            if (tiendaAyuda != "1 SAN ISIDRO")
            {
                // TiendaAyuda is the store nickname that AgregarProducto saves, so this filter
                // depends on a product having been added earlier in the session.
                listaProductos.RemoveAll(x => x.Codigo == "P0180");
            }
            if (promoUnica >= 1)
            {
                string numDoc = Convert.ToString(Session["NumDocCliente"]);
                string idCli = Convert.ToString(Session["IdCliente"]);

                List<Cliente> listaDatos = ClienteLN.getInstance().ListarDatosIndex(numDoc);
                string IdProductoPromoUnica = PromocionUnicaLN.getInstance().ListaIdProductoPromoUnica();
                int validacionPromoUnica = dataPromoUnica.Cantidad + 1;

                int cantSegPromoUni = PromocionUnicaLN.getInstance().ListaEvaluarCantProductosPromocionUnica(idCli);
                double PP = listaDatos[0].PP;
                if (PP < 0 || cantSegPromoUni >= validacionPromoUnica)
                {
                    listaProductos.RemoveAll(x => x.Codigo == IdProductoPromoUnica);
                }

            }
        }

        /// <summary>
        /// Returns the products of one line directly from ProductoNegocios, with no session
        /// filters.
        /// </summary>
        [WebMethod()]
        public static List<Producto> Lineas_Productos(string Linea)
        {
            List<Producto> productoFiltrado = ProductoNegocios.getInstance().ListarProductosByLinea(Linea);

            return productoFiltrado;
        }

        /// <summary>
        /// Returns an empty string when the cart may go ahead, otherwise the message to show.
        /// CarritoProducto must be in session, and MontoMinimoCompra must return at least one row
        /// for the session package.
        /// </summary>
        [WebMethod()]
        public static string CantidadProdCarrito()
        {
            // Counts CarritoProducto lines, so a package counts once for each of its components.
            int cantProds = ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"]).Count();
            double puntosCompra = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]);
            double puntosRango = Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]);
            double monto = Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]);
            string packeteSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            // The minimums depend on the session PacketeSocio, and the first row supplies both
            // puntaje and monto.
            List<MinimoCompra> listaMinimo = CompraNegocios.getInstance().MontoMinimoCompra(packeteSocio);

            string IdCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            // The current time shifted back two hours, the same shift used by the other time
            // checks in this file.
            DateTime now = DateTime.Now.AddHours(-2);
            string valor = "";
            // Only package "29" gets the extra check from MontoMinimoVD; any non-empty text it
            // returns becomes the answer once the minimums are met.
            if (packeteSocio == "29")
            {
                valor = CompraNegocios.getInstance().MontoMinimoVD(now, IdCliente);
            }

            // An empty cart gives "Debes agregar…". Otherwise the minimum fails when both purchase
            // points and rank points are below puntaje, or when the amount is below monto, because
            // && binds before ||. Example with puntaje 30 and monto 100: points 20, rank 35 and
            // amount 120 pass, since one point figure reaches 30. After that, package "29" with a
            // non-empty valor returns valor; anything else returns the empty string.
            string comprobante = cantProds > 0 ? (puntosCompra < listaMinimo[0].puntaje && puntosRango < listaMinimo[0].puntaje || monto < listaMinimo[0].monto) ? "La compra debe tener un monto mínimo de S/." + listaMinimo[0].monto.ToString() + " y " + listaMinimo[0].puntaje.ToString() + " puntos" : (packeteSocio == "29" && valor != "") ? valor : "" : "Debes agregar productos al carrito";

            return comprobante;
        }

        /// <summary>
        /// Records one dropdown change in session. comboS names the dropdown that changed
        /// ("TCompra", "MPago", "TiendaS" or "Pregis"), and idComboS and nameComboS carry its
        /// value.
        /// </summary>
        [WebMethod()]
        public static RetornarDatosCombo GuardarIDCombos(string comboS, string idComboS, string nameComboS)
        {
            RetornarDatosCombo retornarDatos = null;
            double montoPago = 0;
            string idPaq = "";

            //validación de combos Lugares de recojo, Medio de entrega y Tipo de compra
            HttpContext.Current.Session["sTipoCompraSelect"] = comboS == "TCompra" ? idComboS : HttpContext.Current.Session["sTipoCompraSelect"].ToString();
            // Each key gets either the new value or its own current value read with ToString, so
            // all five session keys must already exist when this runs.
            HttpContext.Current.Session["TipoPago"] = comboS == "MPago" ? idComboS : HttpContext.Current.Session["TipoPago"].ToString();
            HttpContext.Current.Session["comboTiendaSelect"] = comboS == "TiendaS" ? idComboS : HttpContext.Current.Session["comboTiendaSelect"].ToString();
            HttpContext.Current.Session["comboTiendaSelectName"] = comboS == "TiendaS" ? nameComboS : HttpContext.Current.Session["comboTiendaSelectName"].ToString();
            HttpContext.Current.Session["CBOPreRegistro"] = comboS == "Pregis" ? idComboS : HttpContext.Current.Session["CBOPreRegistro"].ToString();

            //If the combo PreRegistro is selected
            if (comboS == "Pregis" && idComboS != "0" && idComboS != "" && idComboS != null)
            {
                // Choosing a real pre-registered client switches the purchase type to that
                // client's IdPaquete; choosing "Ninguno" leaves the type as set above.
                string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                List<ClientePreRegistro> listaPrereg = ClienteLN.getInstance().ListarClientesPreRegistro(numDoc);
                // Matches IdCliente exactly against the chosen id; with no match, idPaq and the
                // session purchase type become null.
                idPaq = listaPrereg.Where(d => d.IdCliente == idComboS).Select(d => d.IdPaquete).FirstOrDefault();
                HttpContext.Current.Session["sTipoCompraSelect"] = idPaq;


            }
            // MontoPago is always 0 here. IdPaquete is the package just applied, or empty when the
            // pre-registration dropdown was not the one that changed.
            retornarDatos = new RetornarDatosCombo()
            {
                MontoPago = montoPago,
                IdPaquete = idPaq
            };
            return retornarDatos;
        }

        /// <summary>
        /// Bundles the session client, client type and purchase type for the script. val1 holds the
        /// TipoCliente of the chosen pre-registered client, or an empty string when none is chosen.
        /// </summary>
        [WebMethod()]
        public static LstEvalProductos ObtenerTipoCliente()
        {
            string tipoClientePrereg = "";
            //If the combo PreRegistro is selected
            string cbo_PreReg = HttpContext.Current.Session["CBOPreRegistro"].ToString();
            // CBOPreRegistro must be in session, since it is read with ToString; "0" or empty
            // means no pre-registered client is chosen.
            if (cbo_PreReg != "0" && cbo_PreReg != "" && cbo_PreReg != null)
            {
                string numDoc = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
                List<ClientePreRegistro> listaPrereg = ClienteLN.getInstance().ListarClientesPreRegistro(numDoc);
                // The same lookup as in GuardarIDCombos, but returning the client type instead of
                // the package.
                tipoClientePrereg = listaPrereg.Where(d => d.IdCliente == cbo_PreReg).Select(d => d.TipoCliente).FirstOrDefault();

            }
            var lstReturn = new LstEvalProductos();
            lstReturn.val1 = tipoClientePrereg;
            lstReturn.idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            lstReturn.tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            lstReturn.tipoCompra = Convert.ToString(HttpContext.Current.Session["sTipoCompraSelect"]);

            return lstReturn;
        }

        /// <summary>
        /// Adds a quantity of one product or package to the session cart. Checks run in order, and
        /// the first failure returns a RetornarDatosCarrito with only Mensaje set: positive
        /// quantity, period and per-cart maximums, the PP00704 rules, the points promotions,
        /// per-line and per-code caps, then the single-use promotion. Packages are stock-checked
        /// component by component and single products once. On success, lines are merged or
        /// appended, totals and the delivery price are recomputed, and Mensaje is "OK".
        /// </summary>
        [WebMethod()]
        public static RetornarDatosCarrito AgregarProducto(string codProductoCarrito, string cantidadProductos)
        {
            //Variables necesarias
            List<Cliente> datosEstablecimiento = ClienteLN.getInstance().ListaEstable();
            // The selected store, payment type and purchase type must be in session, since all
            // three are read with ToString directly.
            string idCDR = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            string TipoPago = HttpContext.Current.Session["TipoPago"].ToString();
            string TipoCompra = HttpContext.Current.Session["sTipoCompraSelect"].ToString();
            string packeteSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);

            //Variables
            AgregarCarrito estadoCarrilloN = null;
            RetornarDatosCarrito estadoCarrilloR = null;
            // The selected store's nickname, used in stock messages and saved as TiendaAyuda.
            string NomDestino = datosEstablecimiento.Where(c => c.IdPeruShop.Trim() == idCDR).Select(c => c.apodo.Trim()).FirstOrDefault();
            string cantidadExistente = "";
            // Starts as in stock; any short component or product sets Stock to false and adds its
            // name to Productos.
            ResponseStock stocksResp = new ResponseStock();
            stocksResp.Productos = new List<string>();
            stocksResp.Stock = true;
            //Lista para almacenar producto
            List<Producto> listaProdFiltrado = ProductoNegocios.getInstance().ListarProductosByCodigo(codProductoCarrito);
            List<ProductoV2> ideProductos = ProductoLN.getInstance().ListaIdopXNombre();
            List<ProductoCarrito> listaProdC = new List<ProductoCarrito>();
            List<ProductoCarrito> listaProdC2 = new List<ProductoCarrito>();
            List<PaqueteNatura> listaProductoPaquete = new List<PaqueteNatura>();
            listaProdC = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            // Both cart lists are taken from session, and their items are changed in place further
            // down.
            listaProdC2 = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];

            //Obteniendo datos del Delivery
            DataDelivery dataDelivery = (DataDelivery)HttpContext.Current.Session["DataDelivery"];

            // With these at 1 and 0, the unit-price formula used for new single lines reduces to
            // the catalog PrecioUnitario.
            double cantidadAComprar = 1;
            double precioSanIsidro = 0;
            PromocionUnicaModel dataPromoUnica = PromocionUnicaLN.getInstance().DatosPromoUnica();
            int validPromoUnica = 0;
            int cantSegPromoUnica = 0;
            int promoUni = PromocionUnicaLN.getInstance().ListaCantPromoUnica();
            string idPP_PromoUnica = PromocionUnicaLN.getInstance().ListaIdProductoPromoUnica();
            string idPP = listaProdFiltrado[0].IdProdPeruShop;
            string idProdPais = listaProdFiltrado[0].Codigo;
            string nomProd = listaProdFiltrado[0].NombreProducto;
            // An idPaquete of "0" marks a single product; any other value names a package whose
            // components are added one by one.
            string idPaquete = listaProdFiltrado[0].idPaquete;
            // Convert.ToInt32 throws a FormatException on non-numeric text before any check runs;
            // zero and negative quantities are turned away here, before any session value changes.
            int cantidadXProducto = Convert.ToInt32(cantidadProductos);
            if (cantidadXProducto <= 0)
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad debe ser mayor a cero",
                };
            }
            // Asks for this client's maximum for the product at the requested quantity. A Mensaje
            // of "500" ends the request, and the per-cart check below is skipped when CantMaxima
            // is 100.
            ValidacionMaximoUni_PromoUnica_Paquete Cantidad_Maxima = ProductoLN.getInstance().Cantidad_Maxima_PromoU_Paquete(idProdPais, idCliente, cantidadXProducto);

            // These session writes happen even when a later check rejects the request.
            HttpContext.Current.Session["TiendaAyuda"] = NomDestino;
            HttpContext.Current.Session["TipoPago"] = TipoPago;
            HttpContext.Current.Session["TiendaRetorna"] = 0;
            //Handling Max transaction of This product the last 30 days
            if (Cantidad_Maxima.Mensaje == "500")
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "La cantidad máxima seleccionable por periodo es de " + Cantidad_Maxima.CantMaxima,
                };
            }
            

            
            //Validando la cantidad máxima a comprar de cada producto
            if (Cantidad_Maxima.CantMaxima != 100 )
            {
                // The amount already in the cart comes from the one-row-per-product list, matched
                // on Codigo, and is 0 when absent. With a cap of 5, 3 already in the cart and 3
                // requested, 6 > 5 is rejected.
                int Mi_Cantidad = listaProdC2
                      .Where(x => x.Codigo == idProdPais)
                      .Select(x => x.Cantidad)
                      .FirstOrDefault();

                if (Mi_Cantidad + cantidadXProducto > Cantidad_Maxima.CantMaxima)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "La cantidad máxima seleccionable es de " + Cantidad_Maxima.CantMaxima,
                    };
                }
            }
            


            //Restricciones para los productos del Linea Familiar
            if (idProdPais == "PP00704" && tipoCliente != "01")
            {
                // Product PP00704 is limited to client type "01". The checks after this one also
                // require a passing purchase-history test, at most one unit per cart, and no
                // pending or active unit for this client, each with its own message and in that
                // order.
                return new RetornarDatosCarrito()
                {
                    Mensaje = "Para adquirir el Seguro MLM de Salud y Vida SN debe comvertirse en Empresario de la Red Multinivel de TorbeNex. Comuníquese con su patrocinador para que le informe de esta gran oportunidad con TorbeNex",
                };
            }

            // A result of 0 from ValidarSegurido_ComprasXperiodo blocks the product, and the
            // message states the purchase requirement.
            if (idProdPais == "PP00704" && CompraNegocios.getInstance().ValidarSegurido_ComprasXperiodo(idCliente) == 0)
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "No has logrado superar el primer requisito para adquirir el seguro: S/. 150.0 en los dos periodos previos al actual (sin promociones)",
                };
            }

            // && binds before ||, so this reads as (PP00704 already in the cart) or (PP00704
            // requested with a quantity above 1); the cart test uses Contains on Codigo, not
            // equality.
            if (idProdPais == "PP00704" && listaProdC.Count(x => x.Codigo.Contains("PP00704")) > 0 || idProdPais == "PP00704" && cantidadXProducto > 1)
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "Solo puede solicitar comprar 1 Seguro MLM de Salud y Vida SN",
                };
            }

            // Checked against the client's stored purchases, so a pending or active unit blocks a
            // new one even when the cart is empty.
            if (idProdPais == "PP00704" && CompraNegocios.getInstance().CantidadPendienteSeguros(idCliente) > 0)
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "Ya tiene pendiente un Seguro MLM de Salud y Vida SN",
                };
            }

            if (idProdPais == "PP00704" && CompraNegocios.getInstance().CantidadRealizadasSeguros(idCliente) > 0)
            {
                return new RetornarDatosCarrito()
                {
                    Mensaje = "Ya tiene un Seguro MLM de Salud y Vida SN activo",
                };
            }



            // Points promotion at 60 points per unit. The allowed units are floor((cart points +
            // stored points) / 60), cart plus history may not pass 3, and the cart needs at least
            // 30 points. Example: 70 cart points and 55 stored give floor(125/60) = 2, so 1 in the
            // cart plus 1 requested passes, while 1 in the cart plus 2 requested fails.
            if (idProdPais == "PP01140")
            {
                // A direct unboxing cast, so SubTotalPuntos must be stored as a double, which is
                // how the methods of this page write it.
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01140";
                // This promo id is passed to both stored-data lookups, and the unit count is also
                // keyed by the product code.
                int idproductoperu_promo = 118;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                // Math.Floor and then a cast to int, so 119 combined points allow 1 unit and 120
                // allow 2.
                int cantidadAPromoMax3 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 60);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                // Adds the units bought before, so the total across cart and history stays at 3 or
                // fewer.
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax3 || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            // Tiered promotion: combined points below 50 allow 0 units, below 80 allow 1, below
            // 110 allow 2, and 110 or more allow 3, minus the units already bought. Example: 60
            // cart points and 30 stored give 90, which is tier 2; with 1 bought before, 1 more may
            // be added.
            if (idProdPais == "PP01307")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01307";
                int idproductoperu_promo = 119;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                // Requested plus cart plus history must stay at 3 or fewer, separately from the
                // tier limit.
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + (unidadesProdPromoBD + cantidadEnCarrito);

                int maximaCantVinciVita = 0;

                if (subTotalPuntos + puntosDisponiblesBD < 50)
                {
                    maximaCantVinciVita = 0;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 80)
                {
                    maximaCantVinciVita = 1;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 110)
                {
                    maximaCantVinciVita = 2;
                }
                else
                {
                    maximaCantVinciVita = 3;
                }
                // This can reach zero or less when earlier purchases have used up the tier; then
                // any positive quantity is rejected.
                int faltanParaLlegar = maximaCantVinciVita - unidadesProdPromoBD;


                // The 30-point floor counts cart points only, not stored points.
                if (cantidadTotalEnCarrito > faltanParaLlegar || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            // Same shape as the 60-point rule, but at 30 points per unit with a total cap of 1. It
            // shares promo id 119 with PP01307, so both read the same stored points while counting
            // units under their own code. Example: 40 cart points and no stored points allow
            // floor(40/30) = 1 unit.
            if (idProdPais == "PP01313")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01313";
                int idproductoperu_promo = 119;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax1 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 30);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPromoV = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax1 || sumarComprasEPromoV > 1 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same 60-point, 3-unit rule as PP01140, under promo id 120.
            if (idProdPais == "PP01308")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01308";
                int idproductoperu_promo = 120;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax3 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 60);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax3 || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same 30-point, 1-unit rule as PP01313, sharing promo id 120 with PP01308.
            if (idProdPais == "PP01314")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01314";
                int idproductoperu_promo = 120;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax1 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 30);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPromoV = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax1 || sumarComprasEPromoV > 1 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            // The same tiered 0–3 rule as PP01307, under promo id 121.
            if (idProdPais == "PP01309")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01309";
                int idproductoperu_promo = 121;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + (unidadesProdPromoBD + cantidadEnCarrito);

                int maximaCantVinciVita = 0;

                if (subTotalPuntos + puntosDisponiblesBD < 50)
                {
                    maximaCantVinciVita = 0;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 80)
                {
                    maximaCantVinciVita = 1;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 110)
                {
                    maximaCantVinciVita = 2;
                }
                else
                {
                    maximaCantVinciVita = 3;
                }
                int faltanParaLlegar = maximaCantVinciVita - unidadesProdPromoBD;


                if (cantidadTotalEnCarrito > faltanParaLlegar || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same 60-point, 3-unit rule, under promo id 122.
            if (idProdPais == "PP01142")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01142";
                int idproductoperu_promo = 122;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax3 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 60);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax3 || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            // The same 30-point, 1-unit rule, sharing promo id 122 with PP01142.
            if (idProdPais == "PP01315")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01315";
                int idproductoperu_promo = 122;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax1 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 30);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPromoV = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax1 || sumarComprasEPromoV > 1 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            // The same tiered rule, under promo id 123.
            if (idProdPais == "PP01310")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01310";
                int idproductoperu_promo = 123;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + (cantidadEnCarrito + unidadesProdPromoBD);

                int maximaCantVinciVita = 0;

                if (subTotalPuntos + puntosDisponiblesBD < 50)
                {
                    maximaCantVinciVita = 0;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 80)
                {
                    maximaCantVinciVita = 1;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 110)
                {
                    maximaCantVinciVita = 2;
                }
                else
                {
                    maximaCantVinciVita = 3;
                }
                int faltanParaLlegar = maximaCantVinciVita - unidadesProdPromoBD;


                if (cantidadTotalEnCarrito > faltanParaLlegar || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same 30-point, 1-unit rule, sharing promo id 123 with PP01310.
            if (idProdPais == "PP01316")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01316";
                int idproductoperu_promo = 123;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax1 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 30);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPromoV = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax1 || sumarComprasEPromoV > 1 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same 60-point, 3-unit rule, under promo id 124.
            if (idProdPais == "PP01311")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01311";
                int idproductoperu_promo = 124;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax3 = (int)Math.Floor((subTotalPuntos + puntosDisponiblesBD) / 60);

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;
                if (cantidadTotalEnCarrito > cantidadAPromoMax3 || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The same tiered rule, under promo id 125; the promotion blocks above differ only in
            // their product code and promo id.
            if (idProdPais == "PP01312")
            {
                double subTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];

                string productoxpais_promo = "PP01312";
                int idproductoperu_promo = 125;

                double puntosDisponiblesBD = CompraNegocios.getInstance().PuntosDisponiblesBD2(idCliente, idproductoperu_promo);
                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.Codigo == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + (unidadesProdPromoBD + cantidadEnCarrito);

                int maximaCantVinciVita = 0;

                if (subTotalPuntos + puntosDisponiblesBD < 50)
                {
                    maximaCantVinciVita = 0;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 80)
                {
                    maximaCantVinciVita = 1;
                }
                else if (subTotalPuntos + puntosDisponiblesBD < 110)
                {
                    maximaCantVinciVita = 2;
                }
                else
                {
                    maximaCantVinciVita = 3;
                }
                int faltanParaLlegar = maximaCantVinciVita - unidadesProdPromoBD;


                if (cantidadTotalEnCarrito > faltanParaLlegar || sumarComprasEPlusPlus > 3 || subTotalPuntos < 30)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }


            // The product is fetched again by code. Products of line "11" or "12" may total at
            // most 3 units across cart and history under promo id 114.
            listaProdFiltrado = ProductoNegocios.getInstance().ListarProductosByCodigo(codProductoCarrito);
            if (listaProdFiltrado[0].Linea == "11" || listaProdFiltrado[0].Linea == "12")
            {
                string productoxpais_promo = codProductoCarrito;
                int idproductoperu_promo = 114;

                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                // Cart lines are matched on CodigoValidar, the code each line was added under, and
                // only the first match counts.
                int cantidadEnCarrito = listaProdC.Where(x => x.CodigoValidar == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax3 = 3;

                //Sumando las promociones Linea General y Familiar
                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                // Example: 1 in the cart, 1 bought before and 2 requested gives 4 > 3, which is
                // rejected.
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;

                //Validando la compra de productos Línea General y Línea Familiar
                if (cantidadTotalEnCarrito > cantidadAPromoMax3 || sumarComprasEPlusPlus > 3)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }


            }


            // These nine codes are limited to one unit in total across cart and history, under the
            // same promo id 114 as the line check above, so one product can fall under both
            // checks.
            if (idProdPais == "PP01221" || idProdPais == "PP01222" || idProdPais == "PP01223" ||
                idProdPais == "PP01224" || idProdPais == "PP01225" || idProdPais == "PP01226" ||
                idProdPais == "PP01227" || idProdPais == "PP01228" || idProdPais == "PP01229")
            {
                string productoxpais_promo = codProductoCarrito;
                int idproductoperu_promo = 114;

                int unidadesProdPromoBD = CompraNegocios.getInstance().UnidadesProductoPromoBD2(idCliente, productoxpais_promo, idproductoperu_promo);
                int cantidadEnCarrito = listaProdC.Where(x => x.CodigoValidar == productoxpais_promo).Select(x => x.Cantidad).FirstOrDefault();

                int cantidadAPromoMax1 = 1;

                //Sumando las promociones Linea General y Familiar
                int cantidadTotalEnCarrito = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito;
                int sumarComprasEPlusPlus = Convert.ToInt32(cantidadProductos) + cantidadEnCarrito + unidadesProdPromoBD;

                //Validando la compra de productos Línea General y Línea Familiar
                if (cantidadTotalEnCarrito > cantidadAPromoMax1 || sumarComprasEPlusPlus > 1)
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "No cumple con los requisitos para adquirir la promoción",
                    };
                }
            }

            //Restriccion Promocion Unica POR PRODUCTO
            if (promoUni >= 1 & codProductoCarrito == idPP_PromoUnica)
            {
                string IdPPxPromo = dataPromoUnica.ProductoPais;
                int cantidadSeleccionable = dataPromoUnica.Cantidad;
                // Units of the promotion product already in the cart, matched on trimmed Codigo; 0
                // when absent.
                int existenciaPromoU = listaProdC.Where(c => c.Codigo.Trim() == IdPPxPromo.Trim()).Select(c => c.Cantidad).FirstOrDefault();
                // The purchase history count is consulted only for purchase types outside
                // "01"–"06" and "13"; for those types it stays 0 and only the cart counts.
                if (TipoCompra != "01" & TipoCompra != "02" & TipoCompra != "03" & TipoCompra != "04" & TipoCompra != "05" & TipoCompra != "06" & TipoCompra != "13")
                {
                    validPromoUnica = PromocionUnicaLN.getInstance().ListaEvaluarCantProductosPromocionUnica(idCliente);
                }
                // Example: Cantidad 2, with 1 in the cart, 1 requested and 1 bought before, gives
                // 3 > 2, so the request is flagged.
                int estadoCarrito = existenciaPromoU + Convert.ToInt32(cantidadProductos) + validPromoUnica;


                if (estadoCarrito > cantidadSeleccionable)
                {
                    cantSegPromoUnica = 1;
                }

            }

            //Si la restricción es correcta aggarga a carrito
            int cantidadEstado = 0 + cantSegPromoUnica;
            // A flag from the promotion check skips the whole add and leads to the "máxima
            // cantidad" message at the end.
            if (cantidadEstado == 0)
            {
                //Carga el paquete y almacena en la lista
                if (idPaquete != "0")
                {

                    // For a package, every component's stock is checked first, and nothing is
                    // added unless all of them have enough.
                    listaProductoPaquete = PaqueteLN.getInstance().ListaPaqueteByCodigoPeru(idPaquete);

                    //Recorriendo conteniendo de la lista paquete
                    foreach (PaqueteNatura componente in listaProductoPaquete)
                    {
                        //Obteniendo el ID de producto
                        string IDPS = ideProductos.Where(c => c.IdProducto.Trim() == componente.idProductoGeneral.Trim()).Select(c => c.IdProductoPeruShop.Trim()).FirstOrDefault();
                        // Each component's general id is mapped, through the trimmed
                        // ListaIdopXNombre rows, to the shop id used for stock and the country
                        // code used for the stock-control flag.
                        string IDPP = ideProductos.Where(c => c.IdProducto.Trim() == componente.idProductoGeneral.Trim()).Select(c => c.ProductoPais.Trim()).FirstOrDefault();
                        // Units needed are the packages requested times the component's count; for
                        // example, 2 packages of a component listed 3 times need 6.
                        int cantidadAgreg = Convert.ToInt32(cantidadProductos) * componente.cantidadGeneral;
                        estadoCarrilloN = VerificarSiHayStock3(IDPS, cantidadAgreg, IDPP);
                        // While everything checked so far is in stock, cantidadExistente becomes
                        // "0" for an adequate component, or the available count of the first short
                        // one. Once Stock is false it is no longer updated, so the message quotes
                        // the first short component.
                        if (stocksResp.Stock)
                        {
                            cantidadExistente = estadoCarrilloN.Estado == true ? "0" : estadoCarrilloN.CantidadExistente;
                        }
                        if (estadoCarrilloN.Estado)
                        {
                            // Leaves Stock unchanged, so an earlier shortage is not cleared by a
                            // later component that has enough.
                            stocksResp.Stock = stocksResp.Stock ? true : false;
                        }
                        else
                        {
                            // The name for the message is taken from lines already in the cart
                            // that have that shop id.
                            string nomProdPaquete = listaProdC.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Select(c => c.NombreProducto).FirstOrDefault();
                            stocksResp.Stock = false;
                            stocksResp.Establecimiento = NomDestino;
                            stocksResp.Productos.Add(nomProdPaquete);
                        }
                    }

                    // The package goes into the cart only when every component passed.
                    if (stocksResp.Stock)
                    {
                        //Verificando que exista ya un paquete en el carrito
                        if (listaProdC2.Any(x => x.idPaquete == idPaquete))
                        {


                            // Merge path for a package already in the cart. These sums collect
                            // only the updated component lines and are used to refresh the package
                            // row.
                            double NetoTotal = 0;
                            double subTotalPuntos = 0;
                            double subTotalPuntosPromo = 0;

                            // Counts components so the package row is updated once, on the last
                            // component.
                            int i = 0;
                            foreach (PaqueteNatura componente in listaProductoPaquete)
                            {
                                double PuntosTotal = 0;
                                double Subtotal = 0;
                                double PuntosPromoTotal = 0;
                                double pPunto = 0;
                                double totalNeto = 0;
                                int CantidadReal = Convert.ToInt32(cantidadProductos) * componente.cantidadGeneral;
                                i++;

                                // Each pass over the cart updates the matching component line and
                                // re-sums every line, so after the last component the totals cover
                                // the whole cart.
                                foreach (ProductoCarrito item in listaProdC)
                                {


                                    if (item.CodigoValidar == componente.idProductoGeneral && item.idPaquete == idPaquete)
                                    {

                                        // The quantity grows by the component count for the added
                                        // packages, and the line totals are rebuilt from unit
                                        // values.
                                        item.Cantidad = item.Cantidad + CantidadReal;
                                        item.cantidadPeruShop = item.cantidadPeruShop + CantidadReal;
                                        item.SubTotal = item.Cantidad * item.PrecioUnitario;
                                        item.SubTotalPuntos = item.Cantidad * item.Puntos;
                                        // Pricing receives this line's full points as its extra
                                        // points, and may update the session Discount as a side
                                        // effect.
                                        item.SubTotalNeto = ObtenerSubTotalNeto(TipoCompra, packeteSocio, item.SubTotal, tipoCliente, item.Linea, item.SubTotalPuntos);
                                        //Recalculate
                                        NetoTotal = NetoTotal + item.SubTotalNeto;
                                        subTotalPuntos = subTotalPuntos + item.SubTotalPuntos;
                                        item.SubTotalPuntosPromocion = item.Cantidad * item.PuntosPromocion;
                                        subTotalPuntosPromo = subTotalPuntosPromo + item.SubTotalPuntosPromocion;

                                        // The session key is set again to the same list object.
                                        HttpContext.Current.Session["CarritoProducto"] = listaProdC;
                                    }

                                    // These sums run over every cart line, not just the package's
                                    // lines, and restart for each component.
                                    pPunto = pPunto + item.SubTotalCorazones;
                                    PuntosTotal = PuntosTotal + item.SubTotalPuntos;
                                    PuntosPromoTotal = PuntosPromoTotal + item.SubTotalPuntosPromocion;
                                    Subtotal = Subtotal + item.SubTotal;
                                    totalNeto = totalNeto + item.SubTotalNeto;
                                }

                                //Validando que solo entre una ves, cuando este llegando al ultimo producto del paquete
                                if (i == listaProductoPaquete.Count)
                                {
                                    // On the last component, the package row is updated: its
                                    // quantity grows by the package count, and its net and points
                                    // take the sums of the updated component lines.
                                    foreach (ProductoCarrito item in listaProdC2)
                                    {
                                        if (item.CodigoValidar == codProductoCarrito && item.idPaquete == idPaquete)
                                        {
                                            item.Cantidad = item.Cantidad + Convert.ToInt32(cantidadProductos);
                                            item.cantidadPeruShop = item.cantidadPeruShop + Convert.ToInt32(cantidadProductos);
                                            item.SubTotal = item.Cantidad * item.PrecioUnitario;
                                            // After the update the component lines hold full
                                            // totals, so these sums replace the row's values
                                            // instead of adding to them.
                                            item.SubTotalNeto = NetoTotal;
                                            item.SubTotalPuntos = subTotalPuntos;
                                            item.SubTotalPuntosPromocion = subTotalPuntosPromo;

                                            HttpContext.Current.Session["CarritoProductoPaquete2"] = listaProdC2;
                                        }
                                    }
                                }


                                // The session totals are overwritten with a full recount of the
                                // cart rather than incremented.
                                HttpContext.Current.Session["SubTotalPuntos"] = PuntosTotal;
                                HttpContext.Current.Session["SubTotalCorazones"] = pPunto;
                                HttpContext.Current.Session["SubTotalPuntosPromocion"] = PuntosPromoTotal;
                                HttpContext.Current.Session["SubTotal"] = Subtotal;
                                HttpContext.Current.Session["MontoAPagar"] = totalNeto;

                            }

                            // Delivery is repriced from the new weight of every cart line;
                            // dataDelivery must not be null here.
                            Data_For_Delivery_Calculation DataCalculateDelivery = new Data_For_Delivery_Calculation();
                            DataCalculateDelivery.peso = listaProdC.Sum(x => x.Peso * x.Cantidad);
                            DataCalculateDelivery.departamento = dataDelivery.DepartamentoId;
                            DataCalculateDelivery.provincia = dataDelivery.ProvinciaId;
                            DataCalculateDelivery.distrito = dataDelivery.DistritoId;

                            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(DataCalculateDelivery);
                            HttpContext.Current.Session["PrecioDelivery"] = priceDelivery;

                            // Total is the raw subtotal as a string, while Monto, Puntos and
                            // PuntosPromo are rounded to two decimals.
                            estadoCarrilloR = new RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                PrecioDelivery = priceDelivery
                            };
                            return estadoCarrilloR;
                        }
                        else
                        {
                            //Variables para guardar el total
                            int i = 0;
                            // New-package path. Each component becomes its own cart line, and its
                            // values are added to the running package sums and the session totals;
                            // on the last component, one summary row for the package goes into
                            // CarritoProductoPaquete2.
                            double NsubTotal = 0;
                            double NsubTotalPuntos = 0;
                            double NsubTotalPuntoPromo = 0;
                            double NsubTotalCorazones = 0;
                            double NsubTotalNeto = 0;
                            double montoSend = 0;

                            foreach (PaqueteNatura item in listaProductoPaquete)
                            {

                                i++;

                                // Each component's catalog row is fetched by its trimmed general
                                // id, and the first row is used.
                                listaProdFiltrado = ProductoNegocios.getInstance().ListarProductosByCodigo(item.idProductoGeneral.Trim());
                                double puntos = listaProdFiltrado[0].Puntos;
                                double corazones = listaProdFiltrado[0].Corazones;
                                double puntosPromocion = listaProdFiltrado[0].PuntosPromocion;
                                double precio = listaProdFiltrado[0].PrecioUnitario;
                                // Cantidad on each component line is the package count times the
                                // component count.
                                int cantidadPaquete = Convert.ToInt32(cantidadProductos) * item.cantidadGeneral;
                                string foto = listaProdFiltrado[0].Foto;
                                string codigo = listaProdFiltrado[0].Codigo;
                                string nombre = listaProdFiltrado[0].NombreProducto;
                                double precioUnitario = listaProdFiltrado[0].PrecioUnitario;
                                string linea = listaProdFiltrado[0].Linea;
                                idPP = listaProdFiltrado[0].IdProdPeruShop;
                                // These per-product session keys are overwritten for every
                                // component, so they end up holding the last one.
                                HttpContext.Current.Session["Foto"] = foto;
                                HttpContext.Current.Session["IdProducto"] = codigo;
                                HttpContext.Current.Session["Producto"] = nombre;
                                HttpContext.Current.Session["PrecioUnitario"] = precioUnitario;
                                HttpContext.Current.Session["Cantidad"] = cantidadPaquete;
                                double subTotalCorazones = corazones * cantidadPaquete;
                                double subTotalPuntos = puntos * cantidadPaquete;
                                double subTotalPuntosPromo = puntosPromocion * cantidadPaquete;
                                double cantiRealProd2 = cantidadPaquete;
                                double subTotal = precio * cantidadPaquete;
                                // A one-unit subtotal, used for the per-unit net stored as
                                // montoSend and precioStr.
                                double subTotal2 = precio * double.Parse("1");

                                NsubTotal = NsubTotal + subTotal;
                                NsubTotalPuntos = NsubTotalPuntos + subTotalPuntos;
                                NsubTotalPuntoPromo = NsubTotalPuntoPromo + subTotalPuntosPromo;
                                NsubTotalCorazones = NsubTotalCorazones + subTotalCorazones;
                                // Passes the running points of the components handled so far as
                                // the extra points that pricing adds to the session total.
                                double numNeto = ObtenerSubTotalNeto(TipoCompra, packeteSocio, subTotal, tipoCliente, linea, NsubTotalPuntos);
                                double numNeto2 = ObtenerSubTotalNeto(TipoCompra, packeteSocio, subTotal2, tipoCliente, linea, NsubTotalPuntos);
                                string montoSend2 = Convert.ToString(numNeto2);
                                NsubTotalNeto = NsubTotalNeto + numNeto;
                                // montoSend adds up each component's one-unit net for the package
                                // row.
                                montoSend = montoSend + numNeto2;



                                ProductoCarrito productoCarrito = new ProductoCarrito();
                                productoCarrito.Codigo = codigo;
                                // CodigoValidar keeps the component's general id, and idPaquete
                                // links the line to its package; the merge path and
                                // AplicarDescuento match on these two fields.
                                productoCarrito.CodigoValidar = item.idProductoGeneral.Trim();
                                productoCarrito.IdProdPeruShop = idPP;
                                productoCarrito.NombreProducto = nombre;
                                productoCarrito.PrecioUnitario = precio;
                                productoCarrito.Foto = foto;
                                productoCarrito.Corazones = corazones;
                                productoCarrito.Puntos = puntos;
                                productoCarrito.PuntosPromocion = puntosPromocion;
                                productoCarrito.Cantidad = cantidadPaquete;
                                productoCarrito.cantidadPeruShop = cantidadPaquete;
                                productoCarrito.SubTotal = subTotal;
                                productoCarrito.Linea = linea;
                                productoCarrito.precioStr = montoSend2;
                                productoCarrito.SubTotalNeto = numNeto;
                                productoCarrito.montoSend = numNeto2;
                                productoCarrito.SubTotalCorazones = subTotalCorazones;
                                productoCarrito.SubTotalPuntos = subTotalPuntos;
                                productoCarrito.SubTotalPuntosPromocion = subTotalPuntosPromo;
                                productoCarrito.idPaquete = idPaquete;
                                productoCarrito.Peso = listaProdFiltrado[0].Peso;

                                ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"]).Add(productoCarrito);

                                // The session totals grow with each component; the direct casts
                                // require these entries to be stored as doubles.
                                HttpContext.Current.Session["SubTotalCorazones"] = (double)HttpContext.Current.Session["SubTotalCorazones"] + subTotalCorazones;
                                HttpContext.Current.Session["SubTotalPuntos"] = (double)HttpContext.Current.Session["SubTotalPuntos"] + subTotalPuntos;
                                HttpContext.Current.Session["SubTotalPuntosPromocion"] = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"] + subTotalPuntosPromo;
                                HttpContext.Current.Session["SubTotal"] = (double)HttpContext.Current.Session["SubTotal"] + subTotal;
                                HttpContext.Current.Session["MontoAPagar"] = (double)HttpContext.Current.Session["MontoAPagar"] + numNeto;


                                //Obteniendo los totales del producto para enviar al carrillo
                                double TotalCorazonesTE = (double)HttpContext.Current.Session["SubTotalCorazones"];
                                double TotalPuntosTE = (double)HttpContext.Current.Session["SubTotalPuntos"];
                                double TotalPuntosPromocionTE = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"];
                                double TotalTE = (double)HttpContext.Current.Session["SubTotal"];
                                double MontoAPagarTE = (double)HttpContext.Current.Session["MontoAPagar"];


                                if (i == listaProductoPaquete.Count)
                                {
                                    // The summary row is the package product itself, with Cantidad
                                    // equal to the packages requested and totals summed over all
                                    // components.
                                    listaProdFiltrado = ProductoNegocios.getInstance().ListarProductosByCodigo(codProductoCarrito);
                                    ProductoCarrito productoCarritoPaquete = new ProductoCarrito();
                                    productoCarritoPaquete.Codigo = listaProdFiltrado[0].Codigo;
                                    productoCarritoPaquete.CodigoValidar = codProductoCarrito;
                                    productoCarritoPaquete.IdProdPeruShop = listaProdFiltrado[0].IdProdPeruShop;
                                    productoCarritoPaquete.NombreProducto = listaProdFiltrado[0].NombreProducto;
                                    productoCarritoPaquete.PrecioUnitario = listaProdFiltrado[0].PrecioUnitario;
                                    productoCarritoPaquete.Foto = listaProdFiltrado[0].Foto;
                                    productoCarritoPaquete.Puntos = listaProdFiltrado[0].Puntos;
                                    productoCarritoPaquete.PuntosPromocion = listaProdFiltrado[0].PuntosPromocion;
                                    productoCarritoPaquete.Cantidad = Convert.ToInt32(cantidadProductos);
                                    productoCarritoPaquete.cantidadPeruShop = Convert.ToInt32(cantidadProductos);
                                    productoCarritoPaquete.SubTotal = NsubTotal;
                                    // Linea and precioStr take the values of the last component
                                    // processed.
                                    productoCarritoPaquete.Linea = linea;
                                    productoCarritoPaquete.precioStr = montoSend2;
                                    productoCarritoPaquete.SubTotalNeto = NsubTotalNeto;
                                    productoCarritoPaquete.montoSend = montoSend;
                                    productoCarritoPaquete.SubTotalCorazones = NsubTotalCorazones;
                                    productoCarritoPaquete.SubTotalPuntos = NsubTotalPuntos;
                                    productoCarritoPaquete.SubTotalPuntosPromocion = NsubTotalPuntoPromo;
                                    productoCarritoPaquete.idPaquete = idPaquete;

                                    ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"]).Add(productoCarritoPaquete);
                                }

                            }

                            // Weighs every CarritoProducto line, including the components just
                            // added, since listaProdC refers to that same session list.
                            Data_For_Delivery_Calculation DataCalculateDelivery = new Data_For_Delivery_Calculation();
                            DataCalculateDelivery.peso = listaProdC.Sum(x => x.Peso * x.Cantidad);
                            DataCalculateDelivery.departamento = dataDelivery.DepartamentoId;
                            DataCalculateDelivery.provincia = dataDelivery.ProvinciaId;
                            DataCalculateDelivery.distrito = dataDelivery.DistritoId;

                            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(DataCalculateDelivery);
                            HttpContext.Current.Session["PrecioDelivery"] = priceDelivery;

                            estadoCarrilloR = new RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                PrecioDelivery = priceDelivery
                            };
                            return estadoCarrilloR;
                        }
                    }



                }
                else //Productos individuales que no son paquetes
                {
                    // Single product: one stock check for the requested quantity at the selected
                    // store.
                    estadoCarrilloN = VerificarSiHayStock2(idPP, Convert.ToInt32(cantidadProductos), idProdPais);
                    // CantidadExistente is the available count when stock control is on for the
                    // product, and empty otherwise.
                    cantidadExistente = estadoCarrilloN.CantidadExistente;
                    if (estadoCarrilloN.Estado)
                    {
                        stocksResp.Stock = true;
                    }
                    else
                    {
                        stocksResp.Stock = false;
                        stocksResp.Establecimiento = NomDestino;
                        stocksResp.Productos.Add(nomProd);
                    }

                    if (stocksResp.Stock)
                    {
                        //Productos del carrito
                        if (listaProdC2.Any(x => x.CodigoValidar == codProductoCarrito))
                        {
                            // Merge path for a single product already in the cart. Its
                            // single-product lines in both lists grow by the requested quantity,
                            // and the session totals are recounted over all lines.
                            double subTotal = 0;
                            double subTotalPuntos = 0;
                            double subTotalPuntosPromo = 0;
                            double pPunto = 0;
                            double NetoTotal = 0;
                            // Evaluando carrito, si el producto no esta en el carrito se carga uno  nuevo
                            foreach (ProductoCarrito item in listaProdC)
                            {
                                // Only lines with idPaquete "0" change, so the same product inside
                                // a package stays a separate line.
                                if (item.CodigoValidar == codProductoCarrito && item.idPaquete == "0")
                                {
                                    item.Cantidad = item.Cantidad + Convert.ToInt32(cantidadProductos);
                                    item.cantidadPeruShop = item.cantidadPeruShop + Convert.ToInt32(cantidadProductos);
                                    item.SubTotal = item.Cantidad * item.PrecioUnitario;
                                    item.SubTotalPuntos = item.Cantidad * item.Puntos;
                                    item.SubTotalCorazones = item.Cantidad * item.Corazones;
                                    // The extra points passed to pricing are those of the units
                                    // being added; for example, 10 points × 2 units gives 20.
                                    item.SubTotalNeto = ObtenerSubTotalNeto(TipoCompra, packeteSocio, item.SubTotal, tipoCliente, item.Linea, item.Puntos * cantidadXProducto);
                                    item.SubTotalPuntosPromocion = item.Cantidad * item.PuntosPromocion;
                                    HttpContext.Current.Session["CarritoProducto"] = listaProdC;

                                }

                                // Totals are summed over every cart line after the update.
                                pPunto = pPunto + item.SubTotalCorazones;
                                subTotalPuntos = subTotalPuntos + item.SubTotalPuntos;
                                subTotalPuntosPromo = subTotalPuntosPromo + item.SubTotalPuntosPromocion;
                                subTotal = subTotal + item.SubTotal;
                                NetoTotal = NetoTotal + item.SubTotalNeto;
                            }

                            // Repeats the update on the summary row so both lists agree.
                            foreach (ProductoCarrito item in listaProdC2)
                            {
                                if (item.CodigoValidar == codProductoCarrito && item.idPaquete == "0")
                                {
                                    item.Cantidad = item.Cantidad + Convert.ToInt32(cantidadProductos);
                                    item.cantidadPeruShop = item.cantidadPeruShop + Convert.ToInt32(cantidadProductos);
                                    item.SubTotal = item.Cantidad * item.PrecioUnitario;
                                    item.SubTotalPuntos = item.Cantidad * item.Puntos;
                                    item.SubTotalCorazones = item.Cantidad * item.Corazones;
                                    item.SubTotalNeto = ObtenerSubTotalNeto(TipoCompra, packeteSocio, item.SubTotal, tipoCliente, item.Linea, item.Puntos * cantidadXProducto);
                                    item.SubTotalPuntosPromocion = item.Cantidad * item.PuntosPromocion;
                                    HttpContext.Current.Session["CarritoProductoPaquete2"] = listaProdC2;
                                }
                            }

                            // The totals are replaced by the recount rather than incremented.
                            HttpContext.Current.Session["SubTotalCorazones"] = pPunto;
                            HttpContext.Current.Session["SubTotalPuntos"] = subTotalPuntos;
                            HttpContext.Current.Session["SubTotalPuntosPromocion"] = subTotalPuntosPromo;
                            HttpContext.Current.Session["SubTotal"] = subTotal;
                            HttpContext.Current.Session["MontoAPagar"] = NetoTotal;

                            Data_For_Delivery_Calculation DataCalculateDelivery = new Data_For_Delivery_Calculation();
                            DataCalculateDelivery.peso = listaProdC.Sum(x => x.Peso * x.Cantidad);
                            DataCalculateDelivery.departamento = dataDelivery.DepartamentoId;
                            DataCalculateDelivery.provincia = dataDelivery.ProvinciaId;
                            DataCalculateDelivery.distrito = dataDelivery.DistritoId;

                            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(DataCalculateDelivery);
                            HttpContext.Current.Session["PrecioDelivery"] = priceDelivery;

                            // ObtenerSubTotalNeto raises RecalculatePrices when the client's
                            // discount changed during this add. In that case every line is
                            // repriced with the new discount, the flag is cleared, and the
                            // response tells the page that the purchase type changed.
                            bool recalculateDiscount = Convert.ToBoolean(HttpContext.Current.Session["RecalculatePrices"]);
                            if (recalculateDiscount == true)
                            {
                                // The rounded purchase points are passed along. AplicarDescuento
                                // rewrites MontoAPagar, so the Monto returned below reflects the
                                // new prices.
                                double SubTotalPurchase = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2);
                                //Calculate discount
                                double NewSubtotalPurchase = AplicarDescuento(TipoCompra, SubTotalPurchase);

                                //Default value recalculate price
                                HttpContext.Current.Session["RecalculatePrices"] = false;

                                // EditTypePurchase together with TypePurchase gives the page the
                                // purchase type that pricing may have just stored.
                                estadoCarrilloR = new RetornarDatosCarrito()
                                {
                                    Mensaje = "OK",
                                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                    EditTypePurchase = true,
                                    TypePurchase = HttpContext.Current.Session["sTipoCompraSelect"].ToString(),
                                    PrecioDelivery = priceDelivery
                                };
                                return estadoCarrilloR;
                            }

                            // Without a discount change, the response carries only the refreshed
                            // totals and delivery price.
                            estadoCarrilloR = new RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                PrecioDelivery = priceDelivery
                            };
                            return estadoCarrilloR;


                        }//Productos individuales que no son paquetes
                        else
                        {
                            // New single product. Productoprecio is the unit price, which equals
                            // the catalog price given the constants above, and subTotal is that
                            // price times the quantity; for example, 25 × 3 = 75.
                            double Productoprecio = (listaProdFiltrado[0].PrecioUnitario + precioSanIsidro) * cantidadAComprar;
                            double pPuntos = listaProdFiltrado[0].Puntos;
                            double corazones = listaProdFiltrado[0].Corazones;
                            double puntosPromocion = listaProdFiltrado[0].PuntosPromocion;
                            string foto = listaProdFiltrado[0].Foto;
                            string codigo = listaProdFiltrado[0].Codigo;
                            string nombre = listaProdFiltrado[0].NombreProducto;
                            double precioUnitario = (listaProdFiltrado[0].PrecioUnitario + precioSanIsidro) * cantidadAComprar;
                            string linea = listaProdFiltrado[0].Linea;
                            idPP = listaProdFiltrado[0].IdProdPeruShop;
                            HttpContext.Current.Session["Foto"] = foto;
                            HttpContext.Current.Session["IdProducto"] = codigo;
                            HttpContext.Current.Session["Producto"] = nombre;
                            HttpContext.Current.Session["PrecioUnitario"] = precioUnitario;
                            HttpContext.Current.Session["Cantidad"] = cantidadProductos;
                            // int.Parse and Convert.ToInt32 read the same quantity text, which was
                            // already validated at the top.
                            double subTotalCorazones = corazones * int.Parse(cantidadProductos);
                            double pompProd = pPuntos * int.Parse(cantidadProductos);
                            double subTotalPuntosPromo = puntosPromocion * int.Parse(cantidadProductos);
                            double cantiRealProd2 = int.Parse(cantidadProductos);
                            double subTotal = Productoprecio * double.Parse(cantidadProductos);
                            // A one-unit subtotal for the per-unit net saved as montoSend and
                            // precioStr.
                            double subTotal2 = Productoprecio * double.Parse("1");
                            // Pricing receives the points of the units being added as its extra
                            // points.
                            double numNeto = ObtenerSubTotalNeto(TipoCompra, packeteSocio, subTotal, tipoCliente, linea, pompProd);
                            double numNeto2 = ObtenerSubTotalNeto(TipoCompra, packeteSocio, subTotal2, tipoCliente, linea, pompProd);
                            string montoSend = Convert.ToString(numNeto2);

                            // The cart line with idPaquete "0"; only this copy carries Peso, which
                            // the delivery weight uses.
                            ProductoCarrito productoCarrito = new ProductoCarrito();
                            productoCarrito.Codigo = codigo;
                            productoCarrito.CodigoValidar = codProductoCarrito;
                            productoCarrito.IdProdPeruShop = idPP;
                            productoCarrito.NombreProducto = nombre;
                            productoCarrito.PrecioUnitario = Productoprecio;
                            productoCarrito.Foto = foto;
                            productoCarrito.Corazones = corazones;
                            productoCarrito.Puntos = pPuntos;
                            productoCarrito.PuntosPromocion = puntosPromocion;
                            productoCarrito.Cantidad = int.Parse(cantidadProductos);
                            productoCarrito.cantidadPeruShop = int.Parse(cantidadProductos);
                            productoCarrito.SubTotal = subTotal;
                            productoCarrito.Linea = linea;
                            productoCarrito.precioStr = montoSend;
                            productoCarrito.SubTotalNeto = numNeto;
                            productoCarrito.montoSend = numNeto2;
                            productoCarrito.SubTotalCorazones = subTotalCorazones;
                            productoCarrito.SubTotalPuntos = pompProd;
                            productoCarrito.SubTotalPuntosPromocion = subTotalPuntosPromo;
                            productoCarrito.idPaquete = "0";
                            productoCarrito.Peso = listaProdFiltrado[0].Peso;

                            // A matching summary row with the same values, kept in the
                            // one-row-per-product list.
                            ProductoCarrito productoCarritoPaquete = new ProductoCarrito();
                            productoCarritoPaquete.Codigo = codigo;
                            productoCarritoPaquete.CodigoValidar = codProductoCarrito;
                            productoCarritoPaquete.IdProdPeruShop = idPP;
                            productoCarritoPaquete.NombreProducto = nombre;
                            productoCarritoPaquete.PrecioUnitario = Productoprecio;
                            productoCarritoPaquete.Foto = foto;
                            productoCarritoPaquete.Corazones = corazones;
                            productoCarritoPaquete.Puntos = pPuntos;
                            productoCarritoPaquete.PuntosPromocion = puntosPromocion;
                            productoCarritoPaquete.Cantidad = int.Parse(cantidadProductos);
                            productoCarritoPaquete.cantidadPeruShop = int.Parse(cantidadProductos);
                            productoCarritoPaquete.SubTotal = subTotal;
                            productoCarritoPaquete.Linea = linea;
                            productoCarritoPaquete.precioStr = montoSend;
                            productoCarritoPaquete.SubTotalNeto = numNeto;
                            productoCarritoPaquete.montoSend = numNeto2;
                            productoCarritoPaquete.SubTotalCorazones = subTotalCorazones;
                            productoCarritoPaquete.SubTotalPuntos = pompProd;
                            productoCarritoPaquete.SubTotalPuntosPromocion = subTotalPuntosPromo;
                            productoCarritoPaquete.idPaquete = "0";



                            ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"]).Add(productoCarrito);
                            // Reloads the locals from session after the appends, so the delivery
                            // weight includes the new line.
                            listaProdC = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
                            ((List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"]).Add(productoCarritoPaquete);
                            listaProdC2 = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
                            //Actualizamos el SubTotal
                            HttpContext.Current.Session["SubTotalPuntos"] = (double)HttpContext.Current.Session["SubTotalPuntos"] + pompProd;
                            HttpContext.Current.Session["SubTotalCorazones"] = (double)HttpContext.Current.Session["SubTotalCorazones"] + subTotalCorazones;
                            HttpContext.Current.Session["SubTotalPuntosPromocion"] = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"] + subTotalPuntosPromo;
                            HttpContext.Current.Session["SubTotal"] = (double)HttpContext.Current.Session["SubTotal"] + subTotal;
                            HttpContext.Current.Session["MontoAPagar"] = (double)HttpContext.Current.Session["MontoAPagar"] + numNeto;
                            double miTotalCorazones = (double)HttpContext.Current.Session["SubTotalCorazones"];
                            double miTotalPuntos = (double)HttpContext.Current.Session["SubTotalPuntos"];
                            double miTotalPuntosPromocion = (double)HttpContext.Current.Session["SubTotalPuntosPromocion"];
                            double miTotal = (double)HttpContext.Current.Session["SubTotal"];
                            double montoAPagar = (double)HttpContext.Current.Session["MontoAPagar"];

                            Data_For_Delivery_Calculation DataCalculateDelivery = new Data_For_Delivery_Calculation();
                            DataCalculateDelivery.peso = listaProdC.Sum(x => x.Peso * x.Cantidad);
                            DataCalculateDelivery.departamento = dataDelivery.DepartamentoId;
                            DataCalculateDelivery.provincia = dataDelivery.ProvinciaId;
                            DataCalculateDelivery.distrito = dataDelivery.DistritoId;

                            double priceDelivery = CompraNegocios.getInstance().GetPriceDeliveryVD(DataCalculateDelivery);
                            HttpContext.Current.Session["PrecioDelivery"] = priceDelivery;

                            // The same recalculation step as in the merge path, here using the
                            // unrounded point total.
                            bool recalculateDiscount = Convert.ToBoolean(HttpContext.Current.Session["RecalculatePrices"]);
                            if (recalculateDiscount == true)
                            {
                                //Calculate discount
                                double NewSubtotalPurchase = AplicarDescuento(TipoCompra, miTotalPuntos);

                                //Default value recalculate price
                                HttpContext.Current.Session["RecalculatePrices"] = false;

                                estadoCarrilloR = new RetornarDatosCarrito()
                                {
                                    Mensaje = "OK",
                                    Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                    Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                    Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                    PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                    EditTypePurchase = true,
                                    TypePurchase = HttpContext.Current.Session["sTipoCompraSelect"].ToString(),
                                    PrecioDelivery = priceDelivery
                                };
                                return estadoCarrilloR;
                            }
                            // With no discount change, the page keeps its purchase type, which
                            // EditTypePurchase false signals.
                            estadoCarrilloR = new RetornarDatosCarrito()
                            {
                                Mensaje = "OK",
                                Total = HttpContext.Current.Session["SubTotal"].ToString(),
                                Monto = Math.Round(Convert.ToDouble(HttpContext.Current.Session["MontoAPagar"]), 2),
                                Puntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2),
                                PuntosPromo = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntosPromocion"]), 2),
                                EditTypePurchase = false,
                                PrecioDelivery = priceDelivery
                            };
                            return estadoCarrilloR;
                        }
                    }

                }

                // Reached only when stock was short; Establecimiento was set at the point where
                // the shortage was found.
                string LugarDR = stocksResp.Establecimiento;
                // Asks whether reserved stock of idPP will soon be released; for a package, idPP
                // is still the package's own shop id.
                string Horas = HorasRestantes(idPP);
                // "0" means no pending release, so the message quotes the available stock, with
                // negative counts shown as 0 (for example, -2 becomes "0"); otherwise the release
                // message is returned as it is.
                if (Horas == "0")
                {
                    if (Convert.ToDouble(cantidadExistente) < 0)
                    {
                        cantidadExistente = "0";
                    }                                                            
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = "Stock insuficiente en el Establecimiento " + LugarDR + ". Actualmente contamos con " + cantidadExistente,
                    };
                }
                else
                {
                    return new RetornarDatosCarrito()
                    {
                        Mensaje = Horas,
                    };
                }

            }
            else
            {
                // The single-use promotion flag set above leads here.
                return new RetornarDatosCarrito()
                {
                    Mensaje = "Ha superado la cantidad máxima de esta promoción",
                };
            }
        }

        /// <summary>
        /// Reprices the whole cart with the current purchase type. Component and single-product
        /// lines are priced again with no extra points, package summary rows get the sum of their
        /// components, single-product summary rows are priced from their own subtotal, and
        /// MontoAPagar becomes the sum of all line nets. Example: a package whose components price
        /// to 30 and 45 ends with a summary net of 75.
        /// </summary>
        private static double AplicarDescuento(string sTipoCom, double pointsPurchase)
        {
            //Data bd
            List<ProductoCarrito> productosCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            List<ProductoCarrito> productosCarritoPaquete = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProductoPaquete2"];
            string packeteSocio = Convert.ToString(HttpContext.Current.Session["PacketeSocio"]);
            string tipoCliente = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            double NewSubTotal = 0;

            //Set sum at zero
            foreach (ProductoCarrito itemPack in productosCarritoPaquete)
            {
                // Summary rows start at zero so the component nets can be added to them.
                itemPack.SubTotalNeto = 0;
            }

            //Calculate subtotal of the paackage again
            foreach (ProductoCarrito item in productosCarrito)
            {

                //Calculate the new p x p
                item.SubTotalNeto = ObtenerSubTotalNeto(sTipoCom, packeteSocio, item.SubTotal, tipoCliente, item.Linea, 0);
                //Calculate the discount of each product
                foreach (ProductoCarrito itemPack in productosCarritoPaquete)
                {
                    // For each line, every summary row is visited. A package row with the same
                    // idPaquete adds the line's net, and when the line is a single product, every
                    // single-product row is repriced from its own subtotal, giving the same value
                    // on each pass.
                    if (item.idPaquete != "0" && itemPack.idPaquete == item.idPaquete)
                    {
                        itemPack.SubTotalNeto = itemPack.SubTotalNeto + item.SubTotalNeto;
                    }
                    else if (itemPack.idPaquete == "0" && item.idPaquete == "0")
                    {
                        itemPack.SubTotalNeto = ObtenerSubTotalNeto(sTipoCom, packeteSocio, itemPack.SubTotal, tipoCliente, itemPack.Linea, 0);
                    }

                    HttpContext.Current.Session["CarritoProductoPaquete2"] = productosCarritoPaquete;
                }
                // The session keys are reassigned to the same list objects on each pass.
                HttpContext.Current.Session["CarritoProducto"] = productosCarrito;
                //Adding products
                NewSubTotal += item.SubTotalNeto;
            }

            //Resetting value
            HttpContext.Current.Session["MontoAPagar"] = NewSubTotal;
            return NewSubTotal;
        }

        /// <summary>
        /// Builds the stock-reservation message for a product. It returns "0" when there is no
        /// reservation or it has lapsed, and otherwise text with the reserved total and the time
        /// until units are freed.
        /// </summary>
        static string HorasRestantes(string IDPPS)
        {
            string HorasR = "";
            string medio = HttpContext.Current.Session["TipoPago"].ToString();
            // Payment type "04" asks ListaLimite for the 2-day limit and every other type for 1;
            // the returned numeroDias is then added as hours.
            int numeroDias = medio == "04" ? 2 : 1;

            List<HoraCantidad> listaH = CompraNegocios.getInstance().ObtenerHoraCompraStock(IDPPS);
            //Ayuda: Nuevo Limite de Dias Xreservación Stock
            List<LimiteDias> dias = FechasLimiteLN.getInstance().ListaLimite(numeroDias);
            int contDias = dias[0].numeroDias;

            // A fecha of "0" means no reservation is recorded.
            if (listaH[0].fecha != "0")
            {
                string cantidadTotal = CompraNegocios.getInstance().cantidadTotalStock(IDPPS);
                // Convert.ToDateTime parses the stored text with the current culture.
                DateTime fechaReserva = Convert.ToDateTime(listaH[0].fecha);
                DateTime fechaLiberacion = fechaReserva.AddHours(contDias);
                DateTime now = DateTime.Now.AddHours(-2);
                // Example: a reservation at 10:00 with a value of 24 gives a release at 10:00 the
                // next day; with a shifted now of 20:30, 13 h 30 m remain.
                TimeSpan restante = fechaLiberacion - now;
                // A lapse is judged from the Minutes component of the span alone; for example, -1
                // h 30 m has Minutes -30 and gives "0".
                if (restante.Minutes < 0)
                {
                    HorasR = "0";
                }
                else
                {
                    // Quotes the reserved total from cantidadTotalStock and the units that the
                    // first reservation row will free.
                    HorasR = "Stock total separado (" + cantidadTotal + " unds). En caso de no finalizarse la compra, en " + Convert.ToString(restante.Hours) + "h. y " + Convert.ToString(restante.Minutes) + " m. se podrán habilitar " + listaH[0].cantidad + " unds";
                }

            }
            else
            {
                HorasR = "0";
            }


            return HorasR;
        }

        /// <summary>
        /// Stock check for a single product. The selected store is matched, trimmed, to its stock
        /// record to get its DNICDR value. When stock control is on for this product there, the
        /// units already in the cart with the same shop id plus the requested units must not pass
        /// CantidadStockCDR. Example: 10 available, 4 in the cart and 7 requested gives 11 &gt; 10,
        /// so Estado is false. With control off, Estado is true and CantidadExistente stays empty.
        /// </summary>
        private static AgregarCarrito VerificarSiHayStock2(string IDPS, int cantidad, string idProdPais)
        {
            List<StockCDR> listaPeruShopStock = StockLN.getInstance().ListarCDRStock();
            List<ProductoCarrito> productosCarrito = new List<ProductoCarrito>();
            AgregarCarrito estadoC = null;
            productosCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            bool estado = false;
            string CantidadExis = "";



            string tiendaSeleccionada = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            string DNI = listaPeruShopStock.Where(c => c.CDRPS.Trim() == tiendaSeleccionada.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();
            // The pickup place is fixed to "01" for every stock query.
            string idLugarRecojo = "01";

            bool ControlStock = StockLN.getInstance().ObtenerControlStockXIDPP(idProdPais, DNI);


            if (ControlStock == true)
            {

                // Sums over all lines with this shop id, so units held inside packages also count
                // toward the limit.
                int CantidadSeleccionada2 = productosCarrito.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Sum(c => c.Cantidad);
                int maximoAlmacen = StockLN.getInstance().CantidadStockCDR(DNI, IDPS, idLugarRecojo, idProdPais);
                CantidadExis = maximoAlmacen.ToString();

                if (cantidad + CantidadSeleccionada2 <= maximoAlmacen)
                {
                    estado = true;
                }

            }
            else
            {
                estado = true;
            }

            estadoC = new AgregarCarrito()
            {
                CantidadExistente = CantidadExis,
                Estado = estado
            };
            return estadoC;
        }

        /// <summary>
        /// The same check as VerificarSiHayStock2, used for package components; the third argument
        /// is the component's country code, used to read the stock-control flag.
        /// </summary>
        private static AgregarCarrito VerificarSiHayStock3(string IDPS, int cantidad, string IDPP)
        {
            List<StockCDR> listaPeruShopStock = StockLN.getInstance().ListarCDRStock();
            List<ProductoCarrito> productosCarrito = new List<ProductoCarrito>();
            AgregarCarrito estadoC = null;
            productosCarrito = (List<ProductoCarrito>)HttpContext.Current.Session["CarritoProducto"];
            bool estado = false;
            string CantidadExis = "";



            string tiendaSeleccionada = HttpContext.Current.Session["comboTiendaSelect"].ToString();
            string DNI = listaPeruShopStock.Where(c => c.CDRPS.Trim() == tiendaSeleccionada.Trim()).Select(c => c.DNICDR.Trim()).FirstOrDefault();
            string idLugarRecojo = "01";

            bool ControlStock = StockLN.getInstance().ObtenerControlStockXIDPP(IDPP, DNI);


            if (ControlStock == true)
            {

                int CantidadSeleccionada2 = productosCarrito.Where(c => c.IdProdPeruShop.Trim() == IDPS.Trim()).Sum(c => c.Cantidad);
                int maximoAlmacen = StockLN.getInstance().CantidadStockCDR(DNI, IDPS, idLugarRecojo, IDPP);
                CantidadExis = maximoAlmacen.ToString();

                if (cantidad + CantidadSeleccionada2 <= maximoAlmacen)
                {
                    estado = true;
                }

            }
            else
            {
                estado = true;
            }

            estadoC = new AgregarCarrito()
            {
                CantidadExistente = CantidadExis,
                Estado = estado
            };
            return estadoC;
        }

        //Evaluar precios
        private static double ObtenerSubTotalNeto(string tipoCompraSeleccionado, string packeteSocio, double subTotal, string tipCliente, string lineaDelProducto, double points)
        {
            // Computes the net amount for one line subtotal, choosing the discount from purchase
            // type, product line and client type. As a side effect it may update the session
            // Discount, RecalculatePrices and sTipoCompraSelect. Product lines "03", "05", "09"
            // and "10" are never discounted; which other lines and rates apply depends on the
            // branch below.
            string patrocinadorPackete = Convert.ToString(HttpContext.Current.Session["PatrocinadorPackete"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            double subTotalCarrito = (double)HttpContext.Current.Session["SubTotal"];
            // Points used to look up the client's discount: the rounded session total plus the
            // points the caller is adding, so 48.5 in session plus 20 gives 68.5.
            double miTotalPuntos = Math.Round(Convert.ToDouble(HttpContext.Current.Session["SubTotalPuntos"]), 2) + points;
            // Shifted back two hours, like the other time checks on this page.
            var now = DateTime.Now.AddHours(-2);
            List<Packete> listaPacketes = PacketeNegocios.getInstance().ListarPacketes_Calculo("", "");
            // The percentage used as the discount for client type "11" on discounted lines.
            double descTV = CompraNegocios.getInstance().MontoPorcentajeVD(now, idCliente, subTotalCarrito);
            //Nuevos descuentos
            string packDesTV = listaPacketes.Where(d => d._Packete == "Afiliación: Consultor MLM").Select(d => d.Descuento).SingleOrDefault();
            string packCodigoDesPaquete = listaPacketes.Where(d => d.Codigo == patrocinadorPackete).Select(d => d.Descuento).SingleOrDefault();
            string descuentoSegunPaquete = listaPacketes.Where(d => d.Codigo == packeteSocio).Select(d => d.Descuento).SingleOrDefault();
            string descBasico = listaPacketes.Where(d => d._Packete == "Afiliación: Básico").Select(d => d.Descuento).SingleOrDefault();
            string descProfesional = listaPacketes.Where(d => d._Packete == "Afiliación: Profesional").Select(d => d.Descuento).SingleOrDefault();
            string descEmpresarial = listaPacketes.Where(d => d._Packete == "Afiliación: Empresarial").Select(d => d.Descuento).SingleOrDefault();
            string descMillonario = listaPacketes.Where(d => d._Packete == "Afiliación: Millonario").Select(d => d.Descuento).SingleOrDefault();
            string descImperial = listaPacketes.Where(d => d._Packete == "Afiliación: Imperial").Select(d => d.Descuento).SingleOrDefault();

            //Ayuda: Nuevo Descuento UserDiscount package
            UserDiscount getUserDiscount = PacketeNegocios.getInstance().GetUserDiscounts(miTotalPuntos, idCliente);
            string descuentoSegunTC = "0";
            double subTotalNeto = 0;

            //Validaciones de combo
            if (tipoCompraSeleccionado == "07")
            {
                // Purchase type "07": lines "02", "06", "07" and "08" are discounted by client
                // type, lines "03", "05" and "09"–"12" pay full price, and every other line takes
                // a fixed rate by client type.
                if (lineaDelProducto == "02" | lineaDelProducto == "06" | lineaDelProducto == "07" | lineaDelProducto == "08")
                {
                    // Client type "03" pays 80%, so 100 becomes 80; the sponsor package's discount
                    // is parsed and kept in session as descuentoCI.
                    if (tipCliente == "03")
                    {
                        double dsctoCI = Convert.ToDouble(packCodigoDesPaquete, System.Globalization.CultureInfo.InvariantCulture);
                        HttpContext.Current.Session["descuentoCI"] = dsctoCI;
                        subTotalNeto = subTotal * 0.80;
                    }
                    else if (tipCliente == "05")
                    {
                        // Client type "05" gets the discount of the consultant affiliation
                        // package, parsed with the invariant culture.
                        double dscto = Convert.ToDouble(packDesTV, System.Globalization.CultureInfo.InvariantCulture);
                        subTotalNeto = subTotal * (1.0 - dscto);
                    }
                    else if (tipCliente == "11")
                    {
                        // Client type "11" uses the percentage from MontoPorcentajeVD.
                        subTotalNeto = subTotal * (1.0 - descTV);
                    }
                    else
                    {
                        //Ayuda: Nuevo Descuento según el paquete

                        if (Convert.ToDouble(HttpContext.Current.Session["Discount"]) != getUserDiscount.Discount)
                        {
                            // When the fresh discount differs from the stored one, it is stored
                            // and RecalculatePrices is raised, so AgregarProducto reprices the
                            // rest of the cart.
                            HttpContext.Current.Session["Discount"] = getUserDiscount.Discount;
                            HttpContext.Current.Session["RecalculatePrices"] = true;
                        }

                        // Example: a stored discount of 0.25 on a subtotal of 200 gives 150.
                        subTotalNeto = subTotal * (1.0 - Convert.ToDouble(HttpContext.Current.Session["Discount"]));
                    }
                }
                else if (lineaDelProducto == "03" | lineaDelProducto == "05" | lineaDelProducto == "09" | lineaDelProducto == "10" | lineaDelProducto == "11" | lineaDelProducto == "12")
                {
                    subTotalNeto = subTotal;
                }
                else if (tipCliente == "03")
                {
                    // Fixed rates for the remaining lines: 92.5% for client type "03", 90% for
                    // "05", and 85% for everyone else.
                    subTotalNeto = subTotal * 0.925;
                }
                else if (tipCliente == "05")
                {
                    subTotalNeto = subTotal * 0.90;
                }
                else
                {
                    subTotalNeto = subTotal * 0.85;
                }
            }
            else if (tipoCompraSeleccionado == "01" || tipoCompraSeleccionado == "02" || tipoCompraSeleccionado == "03" ||
                     tipoCompraSeleccionado == "04" || tipoCompraSeleccionado == "05" || tipoCompraSeleccionado == "06" ||
                     tipoCompraSeleccionado == "23" || tipoCompraSeleccionado == "29" || tipoCompraSeleccionado == "30" ||
                     tipoCompraSeleccionado == "41" || tipoCompraSeleccionado == "42" || tipoCompraSeleccionado == "43")
            {
                //Ayuda Nuevo Descuento

                double startDiscount = Convert.ToDouble(HttpContext.Current.Session["Discount"]);
                // Purchase types in this group take the user discount directly. A change also
                // raises RecalculatePrices and switches sTipoCompraSelect to the package code
                // whose discount matches, chosen the same way as in LlenarPackete.
                if (Convert.ToDouble(HttpContext.Current.Session["Discount"]) != getUserDiscount.Discount)
                {
                    HttpContext.Current.Session["Discount"] = getUserDiscount.Discount;
                    HttpContext.Current.Session["RecalculatePrices"] = true;
                    List<Packete> listaCbo = PacketeNegocios.getInstance().NewListPackages();
                    string packDescription = getUserDiscount.TyePurchase == "Consumo" ? listaCbo.Where(x => x._Packete == getUserDiscount.TyePurchase).Select(x => x.Codigo).FirstOrDefault() : listaCbo.Where(x => Convert.ToDouble(x.Descuento, System.Globalization.CultureInfo.InvariantCulture) == getUserDiscount.Discount).Select(x => x.Codigo).FirstOrDefault();
                    HttpContext.Current.Session["sTipoCompraSelect"] = packDescription;
                }




                if (lineaDelProducto == "02" | lineaDelProducto == "06" | lineaDelProducto == "07" | lineaDelProducto == "08")
                {
                    // Example: a discount of 0.3 on 200 gives 140.
                    subTotalNeto = subTotal * (1.0 - Convert.ToDouble(HttpContext.Current.Session["Discount"])); ;
                }
                else if (lineaDelProducto == "03" | lineaDelProducto == "05" | lineaDelProducto == "09" | lineaDelProducto == "10" | lineaDelProducto == "11" | lineaDelProducto == "12")
                {
                    subTotalNeto = subTotal;
                }
                else if (tipoCompraSeleccionado == "06")
                {
                    // The remaining lines fall back to a rate by purchase type: 92.5% for "06",
                    // 90% for "05", and 85% otherwise.
                    subTotalNeto = subTotal * 0.925;
                }
                else if (tipoCompraSeleccionado == "05")
                {
                    subTotalNeto = subTotal * 0.90;
                }
                else
                {
                    subTotalNeto = subTotal * 0.85;
                }
            }
            else if (tipoCompraSeleccionado == "08" || tipoCompraSeleccionado == "09" || tipoCompraSeleccionado == "10" ||
                     tipoCompraSeleccionado == "11" || tipoCompraSeleccionado == "12" || tipoCompraSeleccionado == "13" ||
                     tipoCompraSeleccionado == "24" || tipoCompraSeleccionado == "25" || tipoCompraSeleccionado == "26" ||
                     tipoCompraSeleccionado == "27" || tipoCompraSeleccionado == "31" || tipoCompraSeleccionado == "32" ||
                     tipoCompraSeleccionado == "33")
            {
                // Purchase types in this group price lines "02", "06", "07" and "08" from the
                // package table through ObtenerSubTotalNetoLineaGeneral; lines "11" and "12" are
                // not in this branch's full-price list, so they take 85%.
                if (lineaDelProducto == "02" | lineaDelProducto == "06" | lineaDelProducto == "07" | lineaDelProducto == "08")
                {
                    subTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                }
                else if (lineaDelProducto == "03" | lineaDelProducto == "05" | lineaDelProducto == "09" | lineaDelProducto == "10")
                {
                    subTotalNeto = subTotal;
                }
                else
                {
                    subTotalNeto = subTotal * 0.85;
                }
            }
            else
            {
                // Any other purchase type is priced the same way as the group above.
                if (lineaDelProducto == "02" | lineaDelProducto == "06" | lineaDelProducto == "07" | lineaDelProducto == "08")
                {
                    subTotalNeto = ObtenerSubTotalNetoLineaGeneral(packeteSocio, subTotal, tipoCompraSeleccionado);
                }
                else if (lineaDelProducto == "03" | lineaDelProducto == "05" | lineaDelProducto == "09" | lineaDelProducto == "10")
                {
                    subTotalNeto = subTotal;
                }
                else
                {
                    subTotalNeto = subTotal * 0.85;
                }
            }

            //Devolver Subtotal
            return subTotalNeto;
        }

        /// <summary>
        /// Applies a package discount from the table for this package and client type. Purchase
        /// type "07" matches packeteSocio unless the client type is "01"; other purchase types
        /// match the package whose Codigo equals the purchase type. Descuento is parsed with the
        /// invariant culture, so "0.15" on 100 gives 85. With no match the result is 0. The callers
        /// in this file pass purchase types other than "07".
        /// </summary>
        private static double ObtenerSubTotalNetoLineaGeneral(string packeteSocio, double subTotal, string tipoCompraSeleccionado)
        {
            string userT = Convert.ToString(HttpContext.Current.Session["TipoCliente"]);
            string idCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
            int tipoPreRegistro = Convert.ToInt32(HttpContext.Current.Session["PreRegistro"]);
            List<Packete> listaPaquetes = PacketeNegocios.getInstance().ListarPacketes_Calculo(packeteSocio, userT);
            double calculoSubTotal = 0;


            if (tipoCompraSeleccionado == "07")
            {
                if (userT != "01")
                {
                    foreach (Packete packete in listaPaquetes)
                    {
                        if (packeteSocio == packete.Codigo)
                        {
                            double calculo = Convert.ToDouble(packete.Descuento, System.Globalization.CultureInfo.InvariantCulture);
                            return calculoSubTotal = subTotal * (1.0 - calculo);
                        }
                    }
                }
            }
            else if (tipoCompraSeleccionado == "08" || tipoCompraSeleccionado == "09" || tipoCompraSeleccionado == "10" ||
                     tipoCompraSeleccionado == "11" || tipoCompraSeleccionado == "12" || tipoCompraSeleccionado == "13" ||
                     tipoCompraSeleccionado == "24" || tipoCompraSeleccionado == "25" || tipoCompraSeleccionado == "26" ||
                     tipoCompraSeleccionado == "27" || tipoCompraSeleccionado == "31" || tipoCompraSeleccionado == "32" ||
                     tipoCompraSeleccionado == "33")
            {
                foreach (Packete packete in listaPaquetes)
                {
                    if (tipoCompraSeleccionado == packete.Codigo)
                    {
                        double calculo = Convert.ToDouble(packete.Descuento, System.Globalization.CultureInfo.InvariantCulture);
                        return calculoSubTotal = subTotal * (1.0 - calculo);

                    }
                }
            }
            else
            {
                // The same lookup as the branch above: listed codes and all others alike match the
                // purchase type against Codigo.
                foreach (Packete packete in listaPaquetes)
                {
                    if (tipoCompraSeleccionado == packete.Codigo)
                    {
                        double calculo = Convert.ToDouble(packete.Descuento, System.Globalization.CultureInfo.InvariantCulture);
                        return calculoSubTotal = subTotal * (1.0 - calculo);

                    }
                }
            }

            return calculoSubTotal;
        }
    }

}
