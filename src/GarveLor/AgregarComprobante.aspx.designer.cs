namespace GarveLor
{
    public partial class AgregarComprobante
    {
        protected global::System.Web.UI.WebControls.FileUpload archivo;
    }
}
