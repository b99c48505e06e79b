/*
 * Checks that a wrong password keeps an administrator out and the right one lets them in, using a
 * protected page's answer to tell whether a session exists.
 */
using System.Net;
using Xunit;

namespace Tests
{
    [Collection("Sitio")]
    public class InicioSesionTests
    {
        [Fact]
        public void ClaveCorrectaEntraYClaveErradaNo()
        {
            var cliente = Sitio.Cliente();
            // Before any sign-in the protected page redirects (302).
            Assert.Equal(HttpStatusCode.Found, cliente.GetAsync("PeriodoCDR.aspx").Result.StatusCode);

            var errada = Sitio.IniciarSesion(cliente, "admin2", "otra");
            // A wrong password gets the form back (200) with the error text, and the page still
            // sends the client to Login.aspx.
            Assert.Equal(HttpStatusCode.OK, errada.StatusCode);
            Assert.Contains("Usuario o contraseña incorrectos", errada.Content.ReadAsStringAsync().Result);
            Assert.EndsWith("Login.aspx", cliente.GetAsync("PeriodoCDR.aspx").Result.Headers.Location.ToString());

            var correcta = Sitio.IniciarSesion(cliente, "admin2", Sitio.ClaveAdmin);
            Assert.EndsWith("Principal.aspx", correcta.Headers.Location.ToString());
            Assert.Equal(HttpStatusCode.OK, cliente.GetAsync("PeriodoCDR.aspx").Result.StatusCode);
        }
    }
}
