namespace GarveLor
{
    public partial class GestionarCanjesComisiones
    {
        protected global::System.Web.UI.WebControls.DropDownList cboPeriodo;

        protected global::System.Web.UI.WebControls.DropDownList ddlPeriodoCanje;

        protected global::System.Web.UI.WebControls.DropDownList ddlEstadoSaldo;

        protected global::System.Web.UI.WebControls.DropDownList ddlCorrecion;

        protected global::System.Web.UI.WebControls.DropDownList ddlSolicitaCanje;

        protected global::System.Web.UI.WebControls.TextBox txtMontoCanje;

        protected global::System.Web.UI.WebControls.DropDownList ddlEstadoCanje;

        protected global::System.Web.UI.WebControls.TextBox txtTickets;

        protected global::System.Web.UI.WebControls.TextBox txtObservacion;
    }
}
