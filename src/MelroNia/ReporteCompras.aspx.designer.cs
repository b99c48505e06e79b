namespace MelroNia
{
    public partial class ReporteCompras
    {
        protected global::System.Web.UI.WebControls.Button btnGenerar;

        protected global::System.Web.UI.WebControls.TextBox txtTicket;

        protected global::System.Web.UI.WebControls.TextBox txtMontoPagar;

        protected global::System.Web.UI.WebControls.TextBox txtMontoComision;

        protected global::System.Web.UI.WebControls.TextBox txtPuntosTotal;

        protected global::System.Web.UI.WebControls.TextBox txtMontoTotal;

        protected global::System.Web.UI.WebControls.TextBox txtCanProductos;

        protected global::System.Web.UI.WebControls.DropDownList cboEstado;

        protected global::System.Web.UI.WebControls.DropDownList cboTipoPago;

        protected global::System.Web.UI.WebControls.TextBox txtIDOP;

        protected global::System.Web.UI.WebControls.DropDownList cboTipoCompra;

        protected global::System.Web.UI.WebControls.DropDownList cboDespacho;
    }
}
