namespace GarveLor
{
    public partial class PremioSocios
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlPeriodo;
    }
}
