namespace GarveLor
{
    public partial class GestionarStock
    {
        protected global::System.Web.UI.WebControls.DropDownList cboCDR;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnModals;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnActualizarGlobal;

        protected global::System.Web.UI.WebControls.TextBox txtCDR;

        protected global::System.Web.UI.WebControls.TextBox txtCDRActualizar;

        protected global::System.Web.UI.WebControls.DropDownList cboProducto;

        protected global::System.Web.UI.WebControls.TextBox txtCantidad;
    }
}
