namespace GarveLor
{
    public partial class PromocionUnica_TipoCompra
    {
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPais;

        protected global::System.Web.UI.WebControls.DropDownList cboProducto;

        protected global::System.Web.UI.WebControls.TextBox txtMaxUnidades;
    }
}
