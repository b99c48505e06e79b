/*
 * Page_Load is empty, so the page renders from its markup alone.
 */
using System;
using System.Web;

namespace GarveLor
{
    public partial class Términos_y_Condiciones : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
