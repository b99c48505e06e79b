namespace GarveLor
{
    public partial class GestionarDocumentosInformacion
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombre;

        protected global::System.Web.UI.WebControls.FileUpload archivoDoc;
    }
}
