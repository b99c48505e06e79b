namespace GarveLor
{
    public partial class PreRegistroSocio
    {
        protected global::System.Web.UI.WebControls.TextBox txtUl;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ComboTipoDocumento;
        protected global::System.Web.UI.WebControls.TextBox txtNumDocumento;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ddlTC;
        protected global::System.Web.UI.HtmlControls.HtmlSelect CboUpLine;
        protected global::System.Web.UI.WebControls.TextBox txtPatrocinador;
        protected global::System.Web.UI.WebControls.DropDownList cboPaisTienda;
        protected global::System.Web.UI.WebControls.DropDownList cboTipoEstablecimiento;
        protected global::System.Web.UI.WebControls.TextBox txtNombre;
        protected global::System.Web.UI.WebControls.TextBox txtApPaterno;
        protected global::System.Web.UI.WebControls.TextBox txtApMaterno;
        protected global::System.Web.UI.HtmlControls.HtmlSelect ComboSexo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText datepicker;
        protected global::System.Web.UI.WebControls.TextBox TxtCorreo;
        protected global::System.Web.UI.WebControls.TextBox TxtTelefono;
        protected global::System.Web.UI.WebControls.TextBox TxtCelular;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPais;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboDepartamento;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboProvincia;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboDistrito;
        protected global::System.Web.UI.HtmlControls.HtmlSelect cboPremio;
        protected global::System.Web.UI.WebControls.TextBox txtDireccion;
        protected global::System.Web.UI.WebControls.TextBox TxtReferencia;
        protected global::System.Web.UI.WebControls.TextBox txtUbigeo;
        protected global::System.Web.UI.WebControls.TextBox txtCodigoPostal;
        protected global::System.Web.UI.WebControls.FileUpload archiveDNI;
        protected global::System.Web.UI.WebControls.FileUpload archiveAddress;
        protected global::System.Web.UI.WebControls.TextBox TxtRUC;
        protected global::System.Web.UI.WebControls.TextBox TxtBanco;
        protected global::System.Web.UI.WebControls.TextBox TxtNumCuenDeposito;
        protected global::System.Web.UI.WebControls.TextBox TxtNumCuenDetracciones;
        protected global::System.Web.UI.WebControls.TextBox TxtNumCuenInterbancaria;
    }
}
