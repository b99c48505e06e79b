/*
 * Builds the purchase-detail page from the shopping cart and totals kept in session. On load it
 * sends the visitor back to the store page when the cart is empty or missing; otherwise it binds
 * the payment, store, package, pre-registration, upline, country, establishment and client-type
 * lists from the business-layer singletons and then writes the summary labels. Several methods
 * restore an earlier choice from a session key after binding, so the session is the state this
 * page shares with the rest of the purchase flow. DatosCompra has to run last, because it reads
 * the chosen text of the package, store and payment selects that the earlier methods fill. The
 * delivery price comes from the cart's total weight and is added to the amount to pay.
 */
using Modelos;
using static Modelos.ArchivosPDF;
using static Modelos.Cliente;
using Negocios;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace MelroNia
{
    public partial class DetalleDeCompra : System.Web.UI.Page
    {
        /// <summary>
        /// Package select, bound by LlenarPackete with package names as text and codes as values;
        /// DatosCompra copies its chosen text into lbTCompra2.
        /// </summary>
        protected HtmlSelect STipoCompra;
        protected Label LbCorazones;
        protected Label LbPuntosRango;
        protected Label LbPuntosCompra;
        protected Label LbPrecioTotal;
        protected Label LbPrecioPagar;
        protected Label lblDelivery;
        protected Label lblNetoConDelivery;
        /// <summary>
        /// Store select, bound by ListaTienda; DatosCompra copies its chosen text into lbTienda2.
        /// </summary>
        protected HtmlSelect ComboTienda;
        /// <summary>
        /// Payment-method select, bound by ListaTipoPago; DatosCompra copies its chosen text into
        /// lbMPago2.
        /// </summary>
        protected HtmlSelect SMedioPago;
        protected HtmlGenericControl DatosPreRegistro;
        protected HtmlSelect cboPreRegistro;
        protected HtmlGenericControl DatosComboComprobante;
        protected DropDownList cboComprobante;
        protected HtmlGenericControl DatosDireccionDelivery;
        protected HtmlSelect lblPais;
        protected HtmlSelect lblDepartamento;
        protected HtmlSelect lblProvincia;
        protected HtmlSelect lblDistrito;
        protected TextBox lblDireccion;
        protected TextBox lblReferencia;
        protected TextBox lblFullName;
        protected TextBox lblNroDocu;
        protected TextBox lblCelular;
        protected HtmlGenericControl MostrarBotonValidar;
        protected DropDownList ddlTitularRUC;
        protected TextBox TextBoxRUC;
        protected HtmlGenericControl btnRegistrarAfiliado;
        protected HtmlGenericControl CompraNormal;
        protected HtmlGenericControl CompraPE;
        protected TextBox txtUl;
        protected TextBox TxtCl;
        protected HtmlGenericControl btnCargaImagen;
        protected HtmlInputFile imagen;
        protected HtmlGenericControl imagenMostrada;
        protected DropDownList CboUpLine;
        protected DropDownList cboTipoCliente;
        protected DropDownList cboTipoEstablecimiento;
        protected TextBox txtNombre;
        protected TextBox txtApPaterno;
        protected TextBox txtApMaterno;
        protected TextBox txtPatrocinador;
        protected HtmlInputText datepicker;
        protected HiddenField FechaNaci;
        protected HiddenField DivTipCompraAndPuntos;
        protected DropDownList ComboSexo;
        protected DropDownList ComboTipoDocumento;
        protected TextBox txtNumDocumento;
        protected TextBox TxtCorreo;
        protected TextBox TxtTelefono;
        protected TextBox TxtCelular;
        protected DropDownList cboPais;
        protected TextBox txtDireccion;
        protected TextBox TxtReferencia;
        protected DropDownList cboDepartamento;
        protected DropDownList cboProvincia;
        protected DropDownList cboDistrito;
        protected DropDownList cboPremio;
        protected TextBox TxtRUC;
        protected TextBox TxtBanco;
        protected TextBox TxtNumCuenDeposito;
        protected TextBox TxtNumCuenDetracciones;
        protected TextBox TxtNumCuenInterbancaria;
        /// <summary>
        /// Second summary set, written by DatosCompra from the same values as the first set, plus
        /// the text chosen in the three selects.
        /// </summary>
        protected Label lbTCompra2;
        protected Label lbPuntosRango2;
        protected Label lblPuntos2;
        protected Label lblPTotal2;
        protected Label Label1;
        protected Label lblDelivery2;
        protected Label lblNetoConDelivery2;
        protected Label lblPPagar2;
        protected Label lbTienda2;
        protected Label lbMPago2;
        protected HtmlGenericControl CompraNormal2;
        protected HtmlGenericControl CompraPE2;
        protected HtmlGenericControl complet;
        protected HiddenField PuntosEmprendedor;
        protected HiddenField PuntosEmpresarial;
        protected HiddenField PuntosProfesional;
        protected HiddenField PuntosMillonario;
        protected HiddenField CompraDeTodosModos;
        protected HiddenField NombreDelivery;
        protected HiddenField DNIDelivery;
        protected HiddenField CelularDelivery;
        protected HiddenField DireccionDelivery;
        protected HiddenField TransporteDelivery;
        protected HiddenField DirecTransporteDelivery;
        protected HiddenField ProvinciaDelivery;
        protected HiddenField DirecProvinciaDelivery;
        protected HiddenField Nombress;
        protected HiddenField ApPaterno;
        protected HiddenField ApMaterno;
        protected HiddenField TipoDocumento;
        protected HiddenField NumDocumento;
        protected HiddenField Telefono;
        protected HiddenField Direccion;
        protected HiddenField Usuario;
        protected HiddenField Clave;
        protected HiddenField UpLine;
        protected HiddenField Patrocinador;
        protected HiddenField Correo;
        protected HiddenField Celular;
        protected HiddenField Referencia;
        protected HiddenField RUC;
        protected HiddenField Banco;
        protected HiddenField NumCuenDeposio;
        protected HiddenField NumCuenDetrac;
        protected HiddenField NumCuenInterbancaria;
        protected HiddenField Provincia;
        protected HiddenField Departamento;
        protected HiddenField Pais;
        protected HiddenField Distrito;
        protected HiddenField Sexo;
        protected HiddenField TipoCliente;
        protected HiddenField TipoEstablecimiento;
        protected HiddenField CDRPremio;
        protected HiddenField Foto;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both carts are read from session on each load, but only the main cart decides
            // whether the page is shown, and GetValueDelivery later sums its weights.
            productosCarrito = (List<Modelos.ProductoCarrito>)(System.Web.HttpContext.Current.Session["CarritoProducto"]);
            productosCarritoPaquete = (List<Modelos.ProductoCarrito>)(System.Web.HttpContext.Current.Session["CarritoProductoPaquete2"]);


            if (productosCarrito != null && productosCarrito.Count != 0)
            {
                // Order matters here. DatosCompra reads the chosen text of the selects bound by
                // ListaTipoPago, ListaTienda and LlenarPackete, and LlenarPackete replaces
                // Session["sTipoCompraSelect"] after reading it.
                ListaTipoPago();
                ListaTienda();
                LlenarPackete();
                ListaPreRegistroCBO();
                CargarListaUpline();
                CargarPatrocinador();
                LlenarPais();
                LlenarEstablecimiento();
                ListaTipoCliente();
                DatosCompra();
            }
            else
            {
                // Response.Redirect with one argument ends the response, so the rest of Page_Load
                // does not run for an empty or missing cart.
                Response.Redirect("TiendaSN.aspx");
            }

            if (System.Web.HttpContext.Current.Request.IsAuthenticated)
            {
                // Banners are loaded only for authenticated requests.
                this.ListaBanners = Negocios.ArchivosLN.getInstance().ListarImagenesBannersPais("01");
            }
        }
        void DatosCompra()
        {
            // These are unboxing casts, so each key must hold a boxed double. A missing value, or
            // an int stored under the key, makes the cast throw.
            double puntosCompra = (double)Session["SubTotalPuntos"];
            double corazonesCompra = (double)Session["SubTotalCorazones"];
            double puntosRangoCompra = (double)Session["SubTotalPuntosPromocion"];
            double totalCompra = (double)Session["SubTotal"];
            double precioPagar = (double)Session["MontoAPagar"];
            // The delivery price is added to the amount to pay, not to the subtotal. With
            // MontoAPagar 100.00 and a delivery of 15.5, both net labels show S/. 115.50.
            double jalarDelivery = GetValueDelivery();
            double YaConDelivery = jalarDelivery + precioPagar;

            // F2 gives two decimals and no group separator. Any comma the current culture writes is turned into a dot.
            LbCorazones.Text = corazonesCompra.ToString("F2").Replace(",", ".");
            LbPuntosCompra.Text = puntosCompra.ToString("F2").Replace(",", ".");
            LbPuntosRango.Text = puntosRangoCompra.ToString("F2").Replace(",", ".");
            LbPrecioTotal.Text = "S/. " + totalCompra.ToString("F2").Replace(",", ".");
            LbPrecioPagar.Text = "S/. " + precioPagar.ToString("F2").Replace(",", ".");
            // This label shows the session value as it was stored, without formatting.
            // lblDelivery2 below shows the price computed by GetValueDelivery with two decimals.
            lblDelivery.Text = "S/. " + Session["PrecioDelivery"];
            lblNetoConDelivery.Text = "S/. " + YaConDelivery.ToString("F2").Replace(",", ".");

            DataDelivery data = Session["DataDelivery"] as DataDelivery;
            // The recipient boxes are filled only when a DataDelivery object is in session;
            // otherwise they are left as they are.
            if (data != null)
            {
                var paises_solo = PaisLN.getInstance().ListarPais();
                var departamentos = DepartamentoLN.getInstance().GetDepartamentos();
                var provincias = ProvinciaLN.getInstance().GetProvincia();
                var distritos = DistritoLN.getInstance().GetDistrito();

                lblDireccion.Text = data.Direccion;
                lblReferencia.Text = data.Refererencia;
                lblFullName.Text = data.Nombres_ApellidosDestinatario;
                lblNroDocu.Text = data.DocumentoDestinatario;
                lblCelular.Text = data.CelularDestinatario;
            }


            // Copies the visible text of the chosen package, not its code, into the second
            // summary.
            lbTCompra2.Text = STipoCompra.Items[STipoCompra.SelectedIndex].Text;
            lbPuntosRango2.Text = puntosRangoCompra.ToString("F2").Replace(",", ".");
            lblPuntos2.Text = puntosCompra.ToString("F2").Replace(",", ".");
            lblPTotal2.Text = "S/. " + totalCompra.ToString("F2").Replace(",", ".");
            lblPPagar2.Text = "S/. " + precioPagar.ToString("F2").Replace(",", ".");
            lbTienda2.Text = ComboTienda.Items[ComboTienda.SelectedIndex].Text;
            lbMPago2.Text = SMedioPago.Items[SMedioPago.SelectedIndex].Text;
            lblDelivery2.Text = "S/. " + jalarDelivery.ToString("F2").Replace(",", ".");
            lblNetoConDelivery2.Text = "S/. " + YaConDelivery.ToString("F2").Replace(",", ".");

        }

        /// <summary>
        /// Gets the delivery price. It loads the client's delivery data, replaces its weight with
        /// the cart's total weight, and prices it only when the transport choice is DeliveryCovina;
        /// any other choice costs 0.
        /// </summary>
        double GetValueDelivery()
        {
            string usuariocompra = Convert.ToString(Session["IdCliente"]);
            // ToString throws if comboTiendaSelect is missing, so the store choice must already be
            // in session when the page loads.
            string transporteSelect = Session["comboTiendaSelect"].ToString();

            Data_For_Delivery_Calculation data_For_Delivery_Calculation = ClienteLN.getInstance().DataForDelivery(usuariocompra);

            // Weight is each line's unit weight times its quantity, summed. Lines of 0.5 × 3 and 2
            // × 1 give a peso of 3.5.
            data_For_Delivery_Calculation.peso = productosCarrito.Sum(x => x.Peso * x.Cantidad);

            double priceDelivery = transporteSelect == "DeliveryCovina" ? CompraNegocios.getInstance().GetPriceDeliveryVD(data_For_Delivery_Calculation) : 0;

            return priceDelivery;
        }

        /// <summary>
        /// Binds payment methods with descripcion as text and idPago as value, then puts a
        /// Seleccione item with value 0 first so the list starts with no choice.
        /// </summary>
        void ListaTipoPago()
        {
            List<TipoPago> lstpago = Negocios.CompraNegocios.getInstance().ListaTipoPago();
            string IdUsuario = Convert.ToString(Session["IdCliente"]);


            SMedioPago.DataSource = lstpago;
            SMedioPago.DataTextField = "descripcion";
            SMedioPago.DataValueField = "idPago";
            SMedioPago.DataBind();
            SMedioPago.Items.Insert(0, new ListItem("Seleccione", "0"));
            string getTipoDePago = Convert.ToString(Session["TipoPago"]);
            // Convert.ToString turns a missing session value into an empty string, so the earlier
            // choice is restored only when one was stored.
            if (getTipoDePago != "")
            {
                SMedioPago.Value = getTipoDePago;
            }
        }

        /// <summary>
        /// Binds the establishments as stores, showing apodo and keeping IdPeruShop as the value,
        /// then restores the store choice saved under comboTiendaSelect.
        /// </summary>
        void ListaTienda()
        {
            string StipoCompraSelect = Convert.ToString(Session["sTipoCompraSelect"]);
            List<Cliente> lstTienda = ClienteLN.getInstance().ListaEstablecimiento();
            ComboTienda.DataSource = lstTienda;
            ComboTienda.DataTextField = "apodo";
            ComboTienda.DataValueField = "IdPeruShop";
            ComboTienda.DataBind();
            ComboTienda.Items.Insert(0, new ListItem("Seleccione", "0"));

            string ctiendaSelected = Convert.ToString(Session["comboTiendaSelect"]);
            string establecimiento = Convert.ToString(Session["Establecimiento"]);
            string comboTienda1 = establecimiento == "" ? "" : lstTienda.Where(c => c.numeroDoc.Trim() == establecimiento).Select(c => c.IdPeruShop.Trim()).FirstOrDefault();
            ComboTienda.Value = ctiendaSelected;

        }

        /// <summary>
        /// The same establishment list feeds both the establishment select and cboPremio. Each gets
        /// an empty-valued SELECCIONE item first, so a blank value means no choice.
        /// </summary>
        void LlenarEstablecimiento()
        {
            List<Cliente> lstTienda = ClienteLN.getInstance().ListaEstablecimiento();
            cboTipoEstablecimiento.DataSource = lstTienda;
            cboTipoEstablecimiento.DataTextField = "apodo";
            cboTipoEstablecimiento.DataValueField = "IdPeruShop";
            cboTipoEstablecimiento.DataBind();
            cboTipoEstablecimiento.Items.Insert(0, new ListItem("SELECCIONE", ""));

            cboPremio.DataSource = lstTienda;
            cboPremio.DataTextField = "apodo";
            cboPremio.DataValueField = "IdPeruShop";
            cboPremio.DataBind();
            cboPremio.Items.Insert(0, new ListItem("SELECCIONE", ""));

            // Insert at index 1 needs at least one item already in ddlTitularRUC, or it throws.
            // Option 1 is the signed-in client by full name; option 2 is anyone else.
            ddlTitularRUC.Items.Insert(1, new ListItem(Convert.ToString(Session["Nombre_Completo"]), "1"));
            ddlTitularRUC.Items.Insert(2, new ListItem("OTRA PERSONA", "2"));
        }

        /// <summary>
        /// Picks the package from the user's points rather than restoring a saved choice.
        /// GetUserDiscounts takes the cart's points and the client id, and the purchase type or
        /// discount it returns selects the package code.
        /// </summary>
        void LlenarPackete()
        {
            string prerregistroactive = Convert.ToString(Session["TipoCliente"]);
            string packeteselected = Convert.ToString(Session["PacketeSocio"]);
            // Unlike the other keys, this one is read with ToString, so it must be present in
            // session. Its value is read before the assignment at the end of this method
            // overwrites it.
            string sTipoCompraSelect = Session["sTipoCompraSelect"].ToString();
            string idCliente = Convert.ToString(Session["IdCliente"]);
            int preregis = Convert.ToInt32(Session["PreRegistro"]);

            List<Packete> lstpacks = PacketeNegocios.getInstance().NewListPackages();
            double puntosCompra = Convert.ToDouble(System.Web.HttpContext.Current.Session["SubTotalPuntos"]);
            UserDiscount getUserDiscount = PacketeNegocios.getInstance().GetUserDiscounts(puntosCompra, idCliente);

            // "Consumo" purchases match on the package name. Others match on a discount equal to
            // the user's, parsed with the invariant culture so "0.25" reads as 0.25 under any
            // locale. No match leaves null, and the select then keeps only the placeholder chosen;
            // the session then keeps "", the value LimpiarSession gives it.
            string tipocompra = getUserDiscount.TyePurchase == "Consumo" ? lstpacks.Where(x => x._Packete == getUserDiscount.TyePurchase).Select(x => x.Codigo).FirstOrDefault() : lstpacks.Where(x => Convert.ToDouble(x.Descuento, System.Globalization.CultureInfo.InvariantCulture) == getUserDiscount.Discount).Select(x => x.Codigo).FirstOrDefault();

            STipoCompra.DataSource = lstpacks;
            STipoCompra.DataTextField = "_Packete";
            STipoCompra.DataValueField = "Codigo";
            STipoCompra.DataBind();
            STipoCompra.Items.Insert(0, new ListItem("Seleccione", "0"));

            STipoCompra.Value = tipocompra;
            Session["sTipoCompraSelect"] = tipocompra ?? "";
        }

        /// <summary>
        /// Lists pre-registered clients for the signed-in client's document number, with Ninguno
        /// (value 0) first. A stored choice is restored only when it is neither 0 nor empty.
        /// </summary>
        void ListaPreRegistroCBO()
        {
            string dniCliente = Convert.ToString(Session["NumDocCliente"]);
            List<ClientePreRegistro> listClientePre = ClienteLN.getInstance().ListarClientesPreRegistro(dniCliente);
            cboPreRegistro.DataSource = listClientePre;
            cboPreRegistro.DataTextField = "CboPreregistro";
            cboPreRegistro.DataValueField = "idcliente";
            cboPreRegistro.DataBind();
            cboPreRegistro.Items.Insert(0, new ListItem("Ninguno", "0"));
            string cboPreRegistroSelected = Convert.ToString(Session["CBOPreRegistro"]);
            if (cboPreRegistroSelected != "0" && cboPreRegistroSelected != "" && cboPreRegistroSelected != null)
            {
                cboPreRegistro.Value = cboPreRegistroSelected;
            }
        }

        /// <summary>
        /// Upline candidates are looked up by the client's document number and keyed by NumeroDoc,
        /// with an empty-valued SELECCIONE item first.
        /// </summary>
        void CargarListaUpline()
        {
            string user_up_line = Convert.ToString(Session["NumDocCliente"]);
            List<Cliente> lstvalidar = ClienteLN.getInstance().ListarUpline(user_up_line);
            CboUpLine.DataSource = lstvalidar;
            CboUpLine.DataTextField = "Nombre";
            CboUpLine.DataValueField = "NumeroDoc";
            CboUpLine.DataBind();
            CboUpLine.Items.Insert(0, new ListItem("SELECCIONE", ""));
        }

        /// <summary>
        /// Shows the sponsor name from session in a box the user cannot edit; a missing key leaves
        /// the box empty.
        /// </summary>
        void CargarPatrocinador()
        {
            txtPatrocinador.Text = (string)Session["NombrePatrocinador"];
            txtPatrocinador.Enabled = false;
        }

        /// <summary>
        /// Only the country list is bound here. Department, province and district each receive just
        /// their SELECCIONE item.
        /// </summary>
        void LlenarPais()
        {
            List<Pais> lstpais = PaisLN.getInstance().ListarPais();
            cboPais.DataSource = lstpais;
            cboPais.DataTextField = "Nombre";
            cboPais.DataValueField = "Codigo";
            cboPais.DataBind();
            cboPais.Items.Insert(0, new ListItem("SELECCIONE", ""));
            cboDepartamento.Items.Insert(0, new ListItem("SELECCIONE", ""));
            cboProvincia.Items.Insert(0, new ListItem("SELECCIONE", ""));
            cboDistrito.Items.Insert(0, new ListItem("SELECCIONE", ""));
        }

        void ListaTipoCliente()
        {
            List<TipoCliente> lstcliente = Negocios.TipoClienteLN.getInstance().ListarTipo();
            cboTipoCliente.DataSource = lstcliente;
            cboTipoCliente.DataTextField = "tipo";
            cboTipoCliente.DataValueField = "IdTipo";
            cboTipoCliente.DataBind();
            // FindByValue returns null for a value that is not in the list, so these lines throw
            // unless types 06 through 10 are all returned. Those types stay in the list but are
            // marked disabled.
            cboTipoCliente.Items.FindByValue("06").Enabled = false;
            cboTipoCliente.Items.FindByValue("07").Enabled = false;
            cboTipoCliente.Items.FindByValue("08").Enabled = false;
            cboTipoCliente.Items.FindByValue("09").Enabled = false;
            cboTipoCliente.Items.FindByValue("10").Enabled = false;
            // The placeholder is inserted after the disabling, so it ends up first in the list.
            cboTipoCliente.Items.Insert(0, new ListItem("SELECCIONE", ""));
        }

    }
}
