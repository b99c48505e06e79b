namespace GarveLor
{
    public partial class PeriodoCDR
    {
        protected global::System.Web.UI.WebControls.TextBox txtNombrePeriodo;
    }
}
