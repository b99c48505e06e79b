namespace MelroNia
{
    public partial class MapaDeRed
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected global::System.Web.UI.WebControls.Label Label1;

        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;
    }
}
