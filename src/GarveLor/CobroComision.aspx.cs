/*
 * Page class whose Page_Load does nothing, so the page shows its markup with no checks or data.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Modelos;
using Negocios;
using System.Web.Services;

namespace GarveLor
{
    public class CobroComision : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
