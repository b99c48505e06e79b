namespace GarveLor
{
    public partial class GestionarDocumentosMarketing
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombre;

        protected global::System.Web.UI.WebControls.TextBox txtUrl;

        protected global::System.Web.UI.WebControls.FileUpload archivoDoc;
    }
}
