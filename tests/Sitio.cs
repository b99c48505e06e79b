using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs a copy of the built site (src/) under fastcgi-mono-server4 behind nginx, on ports of its own and
    /// with a database file of its own, and signs users in through Login.aspx.
    /// </summary>
    public class Sitio : IDisposable
    {
        public static string Base;
        public const string ClaveAdmin = "Admin2027";
        public static string raiz;
        private readonly Process mono, servicios;

        /// <summary>The stand-ins of stubs/Servicios: their option and the port start.sh gives them.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, int> Servicios = new System.Collections.Generic.Dictionary<string, int>
        {
            ["smtp"] = 2525,
            ["ruc"] = 8094,
            ["sms"] = 8096,
            ["pedidos"] = 8091,
            ["pagoefectivo"] = 8092,
            ["tupay"] = 8093,
            ["logistica"] = 8095,
        };

        /// <summary>Each stand-in's base URL on its free port, for a test's own calls to it.</summary>
        public static readonly System.Collections.Generic.Dictionary<string, string> UrlServicios = new System.Collections.Generic.Dictionary<string, string>();

        public Sitio()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "nginx.conf"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            int puerto = PuertoLibre(), puertoMono = PuertoLibre();
            Base = "http://127.0.0.1:" + puerto + "/";
            raiz = Path.Combine(Path.GetTempPath(), "garvelor-tests-" + Process.GetCurrentProcess().Id);
            string sitio = Path.Combine(raiz, "site");
            Directory.CreateDirectory(Path.Combine(raiz, ".run"));
            Directory.CreateDirectory(Path.Combine(sitio, "App_Data"));
            string src = Path.Combine(repo, "src");
            foreach (string archivo in Directory.GetFiles(src).Where(f => !f.EndsWith(".csproj")))
                File.Copy(archivo, Path.Combine(sitio, Path.GetFileName(archivo)));
            Directory.CreateDirectory(Path.Combine(sitio, "imagenes"));
            foreach (string archivo in Directory.GetFiles(Path.Combine(src, "imagenes")))
                File.Copy(archivo, Path.Combine(sitio, "imagenes", Path.GetFileName(archivo)));
            Directory.CreateDirectory(Path.Combine(sitio, "bin"));
            foreach (string archivo in Directory.GetFiles(Path.Combine(src, "bin")))
                File.Copy(archivo, Path.Combine(sitio, "bin", Path.GetFileName(archivo)));
            string config = Path.Combine(sitio, "Web.config");
            string ajustes = File.ReadAllText(config).Replace("|DataDirectory|/GarveLor.db", Path.Combine(raiz, "pruebas.db"))
                .Replace("127.0.0.1:8085", "127.0.0.1:" + puerto);
            // The stand-ins for outside services, on ports of their own (Web.config names each by start.sh's port);
            // they keep what they receive under raiz (mail in raiz/correo).
            string opciones = " carpeta=" + raiz;
            foreach (var servicio in Servicios)
            {
                int libre = PuertoLibre();
                ajustes = ajustes.Replace("value=\"" + servicio.Value + "\"", "value=\"" + libre + "\"").Replace("127.0.0.1:" + servicio.Value, "127.0.0.1:" + libre);
                opciones += " " + servicio.Key + "=" + libre;
                UrlServicios[servicio.Key] = "http://127.0.0.1:" + libre + "/";
            }
            File.WriteAllText(config, ajustes);
            servicios = Process.Start(new ProcessStartInfo("mono", Path.Combine(repo, "stubs", "Servicios", "bin", "Servicios.exe") + opciones) { UseShellExecute = false });
            File.WriteAllText(Path.Combine(raiz, "nginx.conf"), File.ReadAllText(Path.Combine(repo, "nginx.conf"))
                .Replace("127.0.0.1:8085", "127.0.0.1:" + puerto).Replace("127.0.0.1:9005", "127.0.0.1:" + puertoMono).Replace("root src;", "root site;"));

            var inicio = new ProcessStartInfo("fastcgi-mono-server4", "/applications=/:" + sitio + " /socket=tcp:127.0.0.1:" + puertoMono)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The code asks for the Windows zone "SA Pacific Standard Time" (Lima); Mono finds zones by file name under TZDIR.
            // It takes the server's clock at UTC-3, as start.sh runs it.
            Directory.CreateDirectory(Path.Combine(raiz, "zoneinfo", "Etc"));
            File.Copy("/usr/share/zoneinfo/America/Lima", Path.Combine(raiz, "zoneinfo", "SA Pacific Standard Time"));
            File.Copy("/usr/share/zoneinfo/Etc/GMT+3", Path.Combine(raiz, "zoneinfo", "Etc", "GMT+3"));
            inicio.EnvironmentVariables["TZDIR"] = Path.Combine(raiz, "zoneinfo");
            inicio.EnvironmentVariables["TZ"] = "Etc/GMT+3";
            mono = Process.Start(inicio);
            mono.BeginOutputReadLine();
            mono.BeginErrorReadLine();
            Process.Start("nginx", "-p " + raiz + "/ -c nginx.conf").WaitForExit();

            using (var cliente = new HttpClient())
            {
                for (int i = 0; i < 90; i++)
                {
                    try
                    {
                        if (cliente.GetAsync(Base + "Login.aspx").Result.StatusCode == HttpStatusCode.OK) return;
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(1000);
                }
            }
            throw new InvalidOperationException("the site did not start");
        }

        private static int PuertoLibre()
        {
            var escucha = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            return puerto;
        }

        /// <summary>A client that keeps cookies and does not follow redirects.</summary>
        public static HttpClient Cliente()
        {
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Base) };
        }

        /// <summary>Posts Login.aspx's form as a browser would; answers the response.</summary>
        public static HttpResponseMessage IniciarSesion(HttpClient cliente, string usuario, string clave)
        {
            string pagina = cliente.GetStringAsync("Login.aspx").Result;
            var campos = Regex.Matches(pagina, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            campos["txtUsuario"] = usuario;
            campos["txtClave"] = clave;
            campos["btnIngresar"] = "Ingresar";
            return cliente.PostAsync("Login.aspx", new FormUrlEncodedContent(campos)).Result;
        }

        public static HttpClient Administrador(string usuario)
        {
            var cliente = Cliente();
            Assert.Equal(HttpStatusCode.Found, IniciarSesion(cliente, usuario, ClaveAdmin).StatusCode);
            return cliente;
        }

        /// <summary>Calls a page method as the page's script does; answers its "d".</summary>
        public static JToken Metodo(HttpClient cliente, string ruta, object parametros)
        {
            var respuesta = cliente.PostAsync(ruta, new StringContent(JsonConvert.SerializeObject(parametros), Encoding.UTF8, "application/json")).Result;
            string cuerpo = respuesta.Content.ReadAsStringAsync().Result;
            Assert.True(respuesta.IsSuccessStatusCode, ruta + ": " + cuerpo);
            return JObject.Parse(cuerpo)["d"];
        }

        /// <summary>Runs SQL on the site's database: a test's own setup and checks.</summary>
        public static object Sql(string sql)
        {
            using (var conexion = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + Path.Combine(raiz, "pruebas.db")))
            {
                conexion.Open();
                using (var comando = new Mono.Data.Sqlite.SqliteCommand(sql, conexion))
                {
                    return comando.ExecuteScalar();
                }
            }
        }

        /// <summary>A CDR (a client of type "07") of the given country, inserted as a test's own setup.</summary>
        public static void CDR(string dni, string pais = "01")
        {
            Sql("INSERT OR IGNORE INTO Cliente (idCliente, numeroDoc, usuario, clave, apodo, tipoCliente, paisTienda) VALUES " +
                "('" + dni + "', '" + dni + "', 'CDR" + dni + "', 'x', 'CDR " + dni + "', '07', '" + pais + "')");
        }

        public void Dispose()
        {
            Process.Start("nginx", "-p " + raiz + "/ -c nginx.conf -s stop").WaitForExit();
            if (!mono.HasExited) mono.Kill();
            mono.WaitForExit();
            if (!servicios.HasExited) servicios.Kill();
            Directory.Delete(raiz, true);
        }
    }

    [CollectionDefinition("Sitio")]
    public class ColeccionSitio : ICollectionFixture<Sitio>
    {
    }
}
