namespace GarveLor
{
    public partial class HistorialFacturas1
    {
        protected global::System.Web.UI.WebControls.DropDownList cboPais;

        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;
    }
}
