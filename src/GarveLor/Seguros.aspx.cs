/*
 * Copies the session client id into a hidden field on every load, so it is rendered into the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public class Seguros : System.Web.UI.Page
    {
        protected HiddenField hf_IdCliente;
        protected void Page_Load(object sender, EventArgs e)
        {
            string idCliente = (string)Session["IdCliente"];

            hf_IdCliente.Value = idCliente; 
        }
    }
}
