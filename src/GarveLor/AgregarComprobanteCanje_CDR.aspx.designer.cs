namespace GarveLor
{
    public partial class AgregarComprobanteCanje_CDR
    {
        protected global::System.Web.UI.WebControls.FileUpload archivo;
    }
}
