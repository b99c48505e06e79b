using Negocios;
using System;
using System.Web;
using System.Web.UI.WebControls;

namespace GarveLor
{
    // Where the partner pages send a user whose password has expired (Session "clave_vencida") or who has no
    // security question yet (Session "preguntas_seguridad"): it sets a new password and a question with its answer.
    public class EditarPerfil : System.Web.UI.Page
    {
        protected TextBox txtClave;
        protected TextBox txtPregunta;
        protected TextBox txtRespuesta;
        protected Button btnGuardar;
        protected Label lblMensaje;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!HttpContext.Current.Request.IsAuthenticated || Session["IdCliente"] == null)
            {
                Response.Redirect("Login.aspx");
            }
        }

        protected void btnGuardar_Click(object sender, EventArgs e)
        {
            if (txtClave.Text.Trim() == "" || txtPregunta.Text.Trim() == "" || txtRespuesta.Text.Trim() == "")
            {
                lblMensaje.Text = "Complete la clave, la pregunta y la respuesta";
                return;
            }
            ClienteLN.getInstance().ActualizarClaveYPregunta(Convert.ToString(Session["IdCliente"]), txtClave.Text, txtPregunta.Text.Trim(), txtRespuesta.Text.Trim());
            Session.Remove("clave_vencida");
            Session.Remove("preguntas_seguridad");
            lblMensaje.Text = "Datos actualizados";
        }
    }
}
