using System;
using System.Web;
using System.Web.SessionState;

namespace GarveLor
{
    public class SistemaEducativo : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
