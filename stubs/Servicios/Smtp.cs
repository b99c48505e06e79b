// Stand-in for the SMTP server (correo.example:25): accepts EHLO/HELO, AUTH LOGIN/PLAIN, MAIL, RCPT, DATA, RSET,
// NOOP and QUIT, and keeps each message it receives as a file <carpeta>/<n>.eml: the envelope (X-Envelope-From,
// X-Envelope-To, X-Auth-User) followed by the message as sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servicios
{
    public class Smtp : ServicioTcp
    {
        private static int contador;

        public Smtp(int puerto, string carpeta) : base(puerto, carpeta) { }

        protected override void Atender(TcpClient cliente)
        {
            using (cliente)
            using (var flujo = cliente.GetStream())
            using (var lector = new StreamReader(flujo, Encoding.ASCII))
            using (var escritor = new StreamWriter(flujo, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                string de = "", usuario = "";
                var para = new List<string>();
                escritor.WriteLine("220 localhost SMTP");
                string linea;
                while ((linea = lector.ReadLine()) != null)
                {
                    string orden = linea.Length >= 4 ? linea.Substring(0, 4).ToUpperInvariant() : linea.ToUpperInvariant();
                    if (orden == "EHLO")
                    {
                        escritor.WriteLine("250-localhost");
                        escritor.WriteLine("250 AUTH LOGIN PLAIN");
                    }
                    else if (orden == "AUTH")
                    {
                        string[] partes = linea.Split(' ');
                        if (partes[1].ToUpperInvariant() == "PLAIN")
                        {
                            string datos = partes.Length > 2 ? partes[2] : Pedir(escritor, lector, "");
                            usuario = Decodificar(datos).Split('\0')[1];
                        }
                        else
                        {
                            usuario = Decodificar(partes.Length > 2 ? partes[2] : Pedir(escritor, lector, "VXNlcm5hbWU6"));
                            Pedir(escritor, lector, "UGFzc3dvcmQ6");
                        }
                        // Any credentials pass here: the reply is 235 whatever user and password
                        // arrive, whereas an SMTP server that checks them answers 535 to wrong
                        // ones.
                        escritor.WriteLine("235 Authentication successful");
                    }
                    else if (orden == "MAIL")
                    {
                        de = Direccion(linea);
                        para.Clear();
                        escritor.WriteLine("250 OK");
                    }
                    else if (orden == "RCPT")
                    {
                        para.Add(Direccion(linea));
                        escritor.WriteLine("250 OK");
                    }
                    else if (orden == "DATA")
                    {
                        // DATA is taken even before any MAIL or RCPT, with an empty envelope,
                        // whereas RFC 5321 has a server answer 503 to commands out of sequence.
                        escritor.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var mensaje = new StringBuilder();
                        mensaje.Append("X-Envelope-From: " + de + "\r\nX-Envelope-To: " + string.Join(", ", para) + "\r\nX-Auth-User: " + usuario + "\r\n");
                        while ((linea = lector.ReadLine()) != null && linea != ".")
                        {
                            mensaje.Append(linea.StartsWith("..") ? linea.Substring(1) : linea).Append("\r\n");
                        }
                        string archivo = Path.Combine(carpeta, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref contador) + ".eml");
                        File.WriteAllText(archivo, mensaje.ToString(), Encoding.ASCII);
                        escritor.WriteLine("250 OK: kept as " + Path.GetFileName(archivo));
                    }
                    else if (orden == "QUIT")
                    {
                        escritor.WriteLine("221 Bye");
                        return;
                    }
                    else if (orden == "HELO" || orden == "RSET" || orden == "NOOP")
                    {
                        escritor.WriteLine("250 OK");
                    }
                    else
                    {
                        escritor.WriteLine("502 Command not implemented");
                    }
                }
            }
        }

        private static string Pedir(StreamWriter escritor, StreamReader lector, string pregunta)
        {
            escritor.WriteLine("334 " + pregunta);
            return lector.ReadLine();
        }

        private static string Decodificar(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64.Trim()));
        }

        private static string Direccion(string linea)
        {
            int inicio = linea.IndexOf('<'), fin = linea.IndexOf('>');
            return inicio >= 0 && fin > inicio ? linea.Substring(inicio + 1, fin - inicio - 1) : linea.Substring(linea.IndexOf(':') + 1).Trim();
        }
    }
}
