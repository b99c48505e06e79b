namespace GarveLor
{
    public partial class ListaSociosFacturacionPendiente
    {
        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;
    }
}
