// Stand-ins for the outside services the site talks to, on 127.0.0.1; each keeps what it receives under carpeta=<folder>.
//   mono Servicios.exe carpeta=<folder> smtp=<port> pedidos=<port> pagoefectivo=<port> tupay=<port> ruc=<port> logistica=<port> sms=<port>
// smtp: the mail server atc.aspx sends through (correo.example:25 in the first commit), see Smtp.cs.
// ruc: the RUC look-up (api.peruapis.com), see Ruc.cs. sms: the altiria SMS API, see Sms.cs.
// pedidos, pagoefectivo, tupay: the order web service, PagoEfectivo and the Tupay API, see Pedidos.cs, PagoEfectivo.cs, Tupay.cs.
// logistica: the logistics API (logistica.example in the first commit), see Logistica.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace Servicios
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Dictionary<string, string> opciones = args.Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            string carpeta = opciones["carpeta"];
            if (opciones.ContainsKey("smtp"))
            {
                new Smtp(int.Parse(opciones["smtp"]), Path.Combine(carpeta, "correo")).Iniciar();
            }
            if (opciones.ContainsKey("ruc"))
            {
                new Ruc(int.Parse(opciones["ruc"]), Path.Combine(carpeta, "ruc")).Iniciar();
            }
            if (opciones.ContainsKey("sms"))
            {
                new Sms(int.Parse(opciones["sms"]), Path.Combine(carpeta, "sms")).Iniciar();
            }
            if (opciones.ContainsKey("pedidos"))
            {
                new Pedidos(int.Parse(opciones["pedidos"]), Path.Combine(carpeta, "pedidos")).Iniciar();
            }
            if (opciones.ContainsKey("pagoefectivo"))
            {
                new PagoEfectivo(int.Parse(opciones["pagoefectivo"]), Path.Combine(carpeta, "pagoefectivo")).Iniciar();
            }
            if (opciones.ContainsKey("tupay"))
            {
                new Tupay(int.Parse(opciones["tupay"]), Path.Combine(carpeta, "tupay")).Iniciar();
            }
            if (opciones.ContainsKey("logistica"))
            {
                new Logistica(int.Parse(opciones["logistica"]), Path.Combine(carpeta, "logistica")).Iniciar();
            }
            Console.WriteLine("Servicios: " + string.Join(" ", args));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
