namespace MelroNia
{
    public partial class TiendaSN
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MostrarSoloLogueado;
        protected global::System.Web.UI.WebControls.Label Label11;
        protected global::System.Web.UI.HtmlControls.HtmlSelect STipoCompra;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MostrarComboTiena;
        protected global::System.Web.UI.WebControls.Label Label13;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ComboTienda;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
        protected global::System.Web.UI.WebControls.Label Label15Antes;
        protected global::System.Web.UI.HtmlControls.HtmlSelect SMedioPago;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div2;
        protected global::System.Web.UI.WebControls.Label Label15;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnIngresarDatos;
        protected global::System.Web.UI.WebControls.Label lblTipoCompra;
        protected global::System.Web.UI.WebControls.Label lblTiendaSeleccionada;
        protected global::System.Web.UI.WebControls.Label LbPuntosRango;
        protected global::System.Web.UI.WebControls.Label LbPuntosCompra;
        protected global::System.Web.UI.WebControls.Label LbPrecioTotal;
        protected global::System.Web.UI.WebControls.Label LbPrecioPagar;
        protected global::System.Web.UI.WebControls.TextBox txtNomProducto;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnBuscarByNombre;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.Label LbCorazones;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::System.Web.UI.WebControls.Label Label10;
        protected global::System.Web.UI.WebControls.Label lblPrecioDelivery;
        protected global::System.Web.UI.WebControls.Label Label8;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPreRegistro;
        protected global::System.Web.UI.WebControls.Label Label22;
        protected global::System.Web.UI.WebControls.Label LbPuntosRango2;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::System.Web.UI.WebControls.Label LbCorazones2;
        protected global::System.Web.UI.WebControls.Label Label33;
        protected global::System.Web.UI.WebControls.Label LbPuntosCompra2;
        protected global::System.Web.UI.WebControls.Label Label44;
        protected global::System.Web.UI.WebControls.Label LbPrecioTotal2;
        protected global::System.Web.UI.WebControls.Label Label55;
        protected global::System.Web.UI.WebControls.Label LbPrecioPagar2;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::System.Web.UI.WebControls.Label lblPrecioDelivery2;
        protected global::System.Web.UI.WebControls.Label Label9;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPreRegistro2;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPais;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboDepartamento;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboProvincia;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboDistrito;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDirec;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtRef;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtNombresCompletos;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtNroDocumento;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtNroCelular;
    }
}
