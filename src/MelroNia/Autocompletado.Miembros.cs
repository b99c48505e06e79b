using Modelos;
using Negocios;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Mail;
using static MelroNia.MetodosComunes;

namespace MelroNia
{
    /// <summary>
    /// The members of the Autocompletado service that its pieces use and none of them holds.
    /// </summary>
    public partial class Autocompletado : System.Web.Services.WebService
    {
        private string respuestaPrueba;
        private List<string> listaNombreProductos;
        private List<string> listaNombreSocio;

        // After a paid purchase gets its order: the purchase's commission amount is recorded for the commission period of its
        // payment date, with the buyer's commission factor and sponsor, for the commission batches.
        private void actualizarComisiones(string dni, string dniFactorComision, string dniPatrocinador, string paqueteSocio, Compra compra, DateTime fechaPago,
            string idTipoCompra, string tipoCliente, int IDP)
        {
            int idPeriodoComision = getPeriodoRango_Comision(fechaPago);
            CompraNegocios.getInstance().RegistroComisionCompra(dni.Trim(), dniFactorComision.Trim(), dniPatrocinador.Trim(), paqueteSocio.Trim(),
                Convert.ToDouble(compra.montoComision), idTipoCompra, tipoCliente, idPeriodoComision, IDP, fechaPago);
        }

        // Tells the buyer by mail that its payment came in and its order was made; false when the mail could not be sent.
        private bool SendMailPE(string dni, string despacho, string fechaPago, string monto, string notaDelivery, string idop, string nombre, string cip,
            string fechaPagada, string numOperacion, string comprobante, string notaPS)
        {
            List<Cliente> cliente = ClienteLN.getInstance().DNIEXISTE(dni);
            if (cliente.Count == 0 || string.IsNullOrEmpty(cliente[0].correo))
            {
                return false;
            }
            var mail = new MailMessage(new MailAddress("pagos@shop.example", "Tienda"), new MailAddress(cliente[0].correo.Trim()))
            {
                Subject = "Pago confirmado: pedido " + idop,
                SubjectEncoding = System.Text.Encoding.UTF8,
                BodyEncoding = System.Text.Encoding.UTF8,
                Body = "Hola " + nombre + ",\n\nRecibimos tu pago y tu pedido " + idop + " fue generado.\n" +
                    "Monto: " + monto + "\nFecha de compra: " + fechaPago + "\nFecha de pago: " + fechaPagada + "\nCIP: " + cip +
                    "\nNúmero de operación: " + numOperacion + "\nComprobante: " + comprobante + "\nDespacho: " + despacho +
                    "\nNota: " + notaPS + (string.IsNullOrEmpty(notaDelivery) ? "" : "\nDelivery: " + notaDelivery)
            };
            var envio = new SmtpClient(ConfigurationManager.AppSettings["SmtpAtcHost"], Convert.ToInt32(ConfigurationManager.AppSettings["SmtpAtcPuerto"]))
            {
                Credentials = new System.Net.NetworkCredential(ConfigurationManager.AppSettings["SmtpAtcUsuario"], ConfigurationManager.AppSettings["SmtpAtcClave"])
            };
            try
            {
                envio.Send(mail);
                return true;
            }
            catch (SmtpException ex)
            {
                ClienteLN.getInstance().RegistroModificaciones("12345678", DateTime.Now.AddHours(-2), "Error Sistema Correo " + idop, ex.Message);
                return false;
            }
        }
    }
}
