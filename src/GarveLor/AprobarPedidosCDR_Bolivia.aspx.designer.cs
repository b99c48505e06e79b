namespace GarveLor
{
    public partial class AprobarPedidosCDR_Bolivia
    {
        protected global::System.Web.UI.WebControls.Button btnFiltrar;

        protected global::System.Web.UI.WebControls.TextBox txtCDRDetalle;
    }
}
