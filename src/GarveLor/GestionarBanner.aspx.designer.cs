namespace GarveLor
{
    public partial class GestionarBanner
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombre;

        protected global::System.Web.UI.WebControls.FileUpload archivoBanner;
    }
}
