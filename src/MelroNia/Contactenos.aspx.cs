/*
 * ASP.NET page code-behind whose load handler resets the session value "mostrarCompraTerminada" to
 * 0 when the page loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public class Contactenos : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["mostrarCompraTerminada"] = 0;
        }
    }
}
