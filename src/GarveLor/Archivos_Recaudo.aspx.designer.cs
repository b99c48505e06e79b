namespace GarveLor
{
    public partial class Archivos_Recaudo
    {
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboBanco;

        protected global::System.Web.UI.WebControls.FileUpload archivoExcel;
    }
}
