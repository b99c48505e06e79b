/*
 * Code-behind for a page with no server-side logic: Page_Load is empty and no page methods are
 * defined.
 */
using Modelos;
using Negocios;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarveLor
{
    public partial class HistoricoResumenVentas : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
