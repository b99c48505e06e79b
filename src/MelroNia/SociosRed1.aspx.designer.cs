namespace MelroNia
{
    public partial class SociosRed1
    {
        protected global::System.Web.UI.WebControls.Button btnFiltrar;
        protected global::System.Web.UI.WebControls.Button btnGeneral;
        protected global::System.Web.UI.WebControls.TextBox txtUsuario;
        protected global::System.Web.UI.WebControls.TextBox txtClave;
        protected global::System.Web.UI.WebControls.DropDownList cboPaquete;
        protected global::System.Web.UI.WebControls.FileUpload fileUpload;
        protected global::System.Web.UI.ScriptManager ScriptManager;
        protected global::System.Web.UI.WebControls.TextBox txtUpLine;
        protected global::System.Web.UI.WebControls.DropDownList cboTipoCliente;
        protected global::System.Web.UI.WebControls.DropDownList cboTipoEstablecimiento;
        protected global::System.Web.UI.WebControls.TextBox txtApodo;
        protected global::System.Web.UI.WebControls.TextBox txtPeruShop;
        protected global::System.Web.UI.WebControls.TextBox txtNombres;
        protected global::System.Web.UI.WebControls.TextBox txtApPat;
        protected global::System.Web.UI.WebControls.TextBox txtApMat;
        protected global::System.Web.UI.WebControls.TextBox txtPatrocinador;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboTipoDoc;
        protected global::System.Web.UI.WebControls.TextBox txtNroDoc;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFecNac;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboSexo;
        protected global::System.Web.UI.WebControls.TextBox txtCorreo;
        protected global::System.Web.UI.WebControls.TextBox txtTelefono;
        protected global::System.Web.UI.WebControls.TextBox txtCelular;
        protected global::System.Web.UI.WebControls.DropDownList cboPais;
        protected global::System.Web.UI.WebControls.DropDownList cboDepartamento;
        protected global::System.Web.UI.WebControls.DropDownList cboProvincia;
        protected global::System.Web.UI.WebControls.DropDownList cboDistrito;
        protected global::System.Web.UI.WebControls.DropDownList cboPaisTienda;
        protected global::System.Web.UI.WebControls.TextBox txtxDireccion;
        protected global::System.Web.UI.WebControls.TextBox txtReferencia;
        protected global::System.Web.UI.WebControls.TextBox txtUbigeo;
        protected global::System.Web.UI.WebControls.TextBox txtRuc;
        protected global::System.Web.UI.WebControls.TextBox txtBanco;
        protected global::System.Web.UI.WebControls.TextBox txtCtaDeposito;
        protected global::System.Web.UI.WebControls.TextBox txtCtaDetraccion;
        protected global::System.Web.UI.WebControls.TextBox txtCtaInterbancaria;
    }
}
