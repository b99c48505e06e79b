namespace MelroNia
{
    public partial class Novedades1
    {
        protected global::System.Web.UI.WebControls.TextBox txtTitulo;

        protected global::System.Web.UI.WebControls.TextBox txtMensaje;

        protected global::System.Web.UI.WebControls.TextBox txtEnlace;

        protected global::System.Web.UI.WebControls.FileUpload imgNove;
    }
}
