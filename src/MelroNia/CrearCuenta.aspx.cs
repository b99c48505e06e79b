/*
 * ASP.NET page code-behind with an empty load handler and no other members.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace MelroNia
{
    public class CrearCuenta : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
