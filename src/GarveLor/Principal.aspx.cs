/*
 * Serves Principal.aspx, where Login sends a signed-in user; its Page_Load does nothing.
 */
using System;

namespace GarveLor
{
    public partial class Principal : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
