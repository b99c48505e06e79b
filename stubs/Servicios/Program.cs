// Stand-ins for the outside services the site talks to, on 127.0.0.1; each keeps what it receives under carpeta=<folder>.
//   mono Servicios.exe carpeta=<folder> smtp=<port>
// smtp: the mail server atc.aspx sends through (correo.example:25 in the first commit), see Smtp.cs.
// ruc: the RUC look-up (api.peruapis.com), see Ruc.cs. sms: the altiria SMS API, see Sms.cs.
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
            Console.WriteLine("Servicios: " + string.Join(" ", args));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
