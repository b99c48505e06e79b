namespace GarveLor
{
    public partial class ReporteProdMasVend_YW
    {
        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;
        protected global::System.Web.UI.HtmlControls.HtmlButton btnFiltrar;
    }
}
