namespace GarveLor
{
    public partial class PromocionUnica
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombreProducto;
        protected global::System.Web.UI.WebControls.TextBox txtCantidad;
    }
}
