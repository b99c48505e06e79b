namespace GarveLor
{
    public partial class PedidoCallCenter
    {
        protected global::System.Web.UI.HtmlControls.HtmlButton btnFiltrar;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnModals;

        protected global::System.Web.UI.WebControls.Label txtTotPagar;

        protected global::System.Web.UI.WebControls.Label txtFecha;

        protected global::System.Web.UI.HtmlControls.HtmlSelect cboProductoCall;

        protected global::System.Web.UI.HtmlControls.HtmlSelect cboYW;

        protected global::System.Web.UI.WebControls.Label lblTicket;

        protected global::System.Web.UI.HtmlControls.HtmlSelect cboTipoPago;

        protected global::System.Web.UI.HtmlControls.HtmlSelect cboTipoDoc;

        protected global::System.Web.UI.HtmlControls.HtmlSelect cboComprobante;
    }
}
