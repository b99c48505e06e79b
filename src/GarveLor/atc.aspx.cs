/*
 * Serves a customer-support page: Page_Load sends anonymous or excluded client types elsewhere on
 * first load and forces a profile edit when the password has expired or security questions are
 * missing, then copies the client's document and full name from session into public fields on
 * every request. The static web method EnviarCorreo builds a plain-text UTF-8 message from the
 * submitted form values and sends it through an SMTP server set in appSettings, returning whether
 * sending succeeded.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Net.Mail;

namespace GarveLor
{
    public partial class atc : Page
    {

        public String Nombre_Completo;
        public String Documento;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on every request, postbacks included, so the flag is cleared before any
            // other check.
            Session["mostrarCompraTerminada"] = 0;

            // The access and password checks run only on the first GET, not on postbacks.
            if (!Page.IsPostBack)
            {
                if (Session["IdCliente"] == null)
                {
                    // Response.Redirect with one argument ends the response, so none of the later
                    // checks run for a user without a session.
                    Response.Redirect("Login.aspx");
                }

                // An empty type, "03" and "05" go to Index.aspx, and "10" goes to Principal.aspx;
                // any other type stays on this page.
                if (System.Convert.ToString(Session["TipoCliente"]) == "" | System.Convert.ToString(Session["TipoCliente"]) == "03" | System.Convert.ToString(Session["TipoCliente"]) == "05")
                {
                    Response.Redirect("Index.aspx");
                }

                if (System.Convert.ToString(Session["TipoCliente"]) == "10")
                {
                    Response.Redirect("Principal.aspx");
                }

                string vIdCliente = Convert.ToString(Session["IdCliente"]);
                string RptMensaje = "";

                RptMensaje = Negocios.ClienteLN.getInstance().ValidadCaducidadClave(vIdCliente);

                // The password check comes first, so an expired password sends the user to
                // EditarPerfil.aspx before the security-question check runs.
                if (RptMensaje == "Clave Vencida") //each time when the Page is open we check the password
                {
                    Session["clave_vencida"] = RptMensaje;
                    Response.Redirect("EditarPerfil.aspx");


                }

                RptMensaje = Negocios.ClienteLN.getInstance().ValidadPreguntasSeguridadUsuario(vIdCliente);

                if (RptMensaje == "No Existe")
                {
                    Session["preguntas_seguridad"] = RptMensaje;
                    Response.Redirect("EditarPerfil.aspx");
                }

            }
            // These are reassigned on postbacks too, because page fields are not kept between
            // requests.
            Documento = Convert.ToString(Session["NumDocCliente"]);
            Nombre_Completo = Convert.ToString(Session["Nombre_Completo"]);

        }

        [System.Web.Services.WebMethod]
        public static bool EnviarCorreo(string nombreS, string documentoS, string telefonoS, string emailS, string empresarioS, string temaS, string temaEspecificoS, string detalleS, List<string> correoS)
        {
            // The same type codes that Page_Load redirects away are passed here, so a direct call
            // gets false without sending anything.
            if (!Acceso.Excluye("", "03", "05", "10")) return false;

            string errorString;
            string mensaje = "";

            //Objeto mail
            MailMessage correo = new MailMessage();

            // Each entry becomes one To recipient; a malformed address throws here, before the try
            // block, and is not handled by this method.
            foreach (var item in correoS)
            {
                //Configurar destinatarios del correo
                correo.To.Add(new MailAddress(item));

            }

            correo.From = new MailAddress("atc@correo.example", "Soporte ATC", System.Text.Encoding.UTF8);//Correo de salida
                                                                                                                       //Asunto
            correo.Subject = nombreS + " - " + empresarioS + " - " + temaEspecificoS;
            correo.SubjectEncoding = System.Text.Encoding.UTF8;//Codificacion del asunto
                                                               //Mensaje del correo
            correo.Body = String.Format(

    "Nombres: {1}{0}" +
    "Documento: {2}{0}" +
    "Telefono: {3}{0}" +
    "Email: {4}{0}" +
  "Tipo de empresario: {5}{0}" +
  "Tema general: {6}{0}" +
         "Tema específico: {7}{0}" +

    "Detalle: {8}{0}"

    , System.Environment.NewLine,
   nombreS, documentoS, telefonoS, emailS, empresarioS, temaS, temaEspecificoS, detalleS


      );
            correo.BodyEncoding = System.Text.Encoding.UTF8;//Codificacion del Cuerpo
            correo.IsBodyHtml = false;
            // Host, port and credentials come from appSettings keys, so changing the mail server
            // needs no code change.
            SmtpClient envio = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpAtcHost"], Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["SmtpAtcPuerto"]));
            envio.Credentials = new System.Net.NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["SmtpAtcUsuario"], System.Configuration.ConfigurationManager.AppSettings["SmtpAtcClave"]);
            envio.DeliveryMethod = SmtpDeliveryMethod.Network;
            //Envio del mensaje
            try
            {

                // Enviando Correo instantaneamente
                envio.Send(correo);

                return true;
            }
            catch (SmtpException ex)
            {

                // Only SmtpException is caught: the exception text is logged through
                // RegistroModificaciones, and the method returns false instead of throwing.
                bool registroError = Negocios.ClienteLN.getInstance().RegistroModificaciones("73011583", DateTime.Now.AddHours(-2).AddMinutes(-32), "Error Sistema", Convert.ToString(ex));
                errorString = ex.Message.ToString();
                return false;

            }
            //Fin del mensaje

        }
    }
}
