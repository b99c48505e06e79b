/*
 * Holds the shared ClienteLN instance, the login query and the change log.
 */
using Dapper;
using Modelos;
using System;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        private static ClienteLN objCliente;

        private ClienteLN() { }
        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static ClienteLN getInstance()
        {
            if (objCliente == null)
            {
                objCliente = new ClienteLN();
            }
            return objCliente;
        }

        public Cliente IniciarSesion(string usuario, string clave)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The user is trimmed and upper-cased to compare against UPPER(usuario), while
                // clave must match exactly. Returns null when no row matches.
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE UPPER(usuario) = @usuario AND clave = @clave",
                    new { usuario = usuario.Trim().ToUpper(), clave }).FirstOrDefault();
            }
        }

        public bool RegistroModificaciones(string usuario, DateTime fecha, string accion, string detalle)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // True when the log row is inserted.
                return cn.Execute("INSERT INTO Modificaciones (Usuario, Fecha, Accion, Detalle) VALUES (@usuario, @fecha, @accion, @detalle)",
                    new { usuario, fecha, accion, detalle }) > 0;
            }
        }
    }
}
