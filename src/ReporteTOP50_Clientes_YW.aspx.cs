using static Modelos.Cliente.CDR;
using Negocios;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace GarveLor
{
    public class ReporteTOP50_Clientes_YW : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                if (!HttpContext.Current.Request.IsAuthenticated)
                {
                    Response.Redirect("Login.aspx");
                }
                if (Convert.ToString(Session["TipoCliente"]) != "07")
                {
                    Response.Redirect("Index.aspx");
                }
                string IDCliente = Convert.ToString(HttpContext.Current.Session["IdCliente"]);
                string ValidarAprobacionTerminosCDR = ClienteLN.getInstance().ValidarAprobacionTerminosCDR(IDCliente);
                if (ValidarAprobacionTerminosCDR == "NO EXISTE")
                {
                    Response.Redirect("Principal.aspx");
                }
            }
        }

        [System.Web.Services.WebMethod]
        public static System.Collections.Generic.List<Top50Clientes> ListaTOP50_YW(int IDP)
        {
            string NumDocCliente = Convert.ToString(HttpContext.Current.Session["NumDocCliente"]);
            System.Collections.Generic.List<Top50Clientes> Result = CdrLN.getInstance().ListaTOP50_YW(NumDocCliente, IDP);
            System.Collections.Generic.IEnumerable<Top50Clientes> q = Result.Select(item => { return item; });
            return q.ToList<Top50Clientes>();
        }

        protected System.Web.UI.WebControls.DropDownList cboPeriodo;
        protected System.Web.UI.HtmlControls.HtmlButton btnFiltrar;
    }
}
