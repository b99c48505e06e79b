namespace MelroNia
{
    public partial class MapaDePatrocinio
    {
        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;
    }
}
