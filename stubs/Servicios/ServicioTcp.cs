// The common part of the stand-ins of this program that speak over a plain socket (SMTP, and HTTP where Mono's
// HttpListener won't do): listens on 127.0.0.1:<port> and hands each connection to the service on its own thread.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servicios
{
    public abstract class ServicioTcp
    {
        private readonly TcpListener escucha;
        protected readonly string carpeta;

        protected ServicioTcp(int puerto, string carpeta)
        {
            this.carpeta = carpeta;
            Directory.CreateDirectory(carpeta);
            escucha = new TcpListener(IPAddress.Loopback, puerto);
        }

        public void Iniciar()
        {
            escucha.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Serves one connection.</summary>
        protected abstract void Atender(TcpClient cliente);
    }
}
