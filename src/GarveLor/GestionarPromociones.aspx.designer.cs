namespace GarveLor
{
    public partial class GestionarPromociones
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombre;

        protected global::System.Web.UI.WebControls.TextBox txtVigencia;

        protected global::System.Web.UI.WebControls.FileUpload archivoPDF;
    }
}
