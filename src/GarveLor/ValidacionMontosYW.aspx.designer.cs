namespace GarveLor {
    /// <summary>
    /// ValidacionMontosYW class.
    /// </summary>
    /// <remarks>
    /// Auto-generated class.
    /// </remarks>
    public partial class ValidacionMontosYW {
        
        /// <summary>
        /// btnModals control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlButton btnModals;
    }
}
