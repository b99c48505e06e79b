namespace GarveLor
{
    public partial class atc
    {
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEmail;

        protected global::System.Web.UI.HtmlControls.HtmlTextArea Detalle;

        protected global::System.Web.UI.HtmlControls.HtmlButton btnSend2;
    }
}
