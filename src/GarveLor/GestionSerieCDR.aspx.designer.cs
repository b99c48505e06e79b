namespace GarveLor
{
    public partial class GestionSerieCDR
    {
        protected global::System.Web.UI.WebControls.TextBox txtDNICDR;

        protected global::System.Web.UI.WebControls.TextBox txtApodoCDR;

        protected global::System.Web.UI.WebControls.TextBox txtSerie;
    }
}
