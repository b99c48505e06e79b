using Dapper;
using Modelos;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        private static ClienteLN objCliente;

        private ClienteLN() { }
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
                return cn.Query<Cliente>("SELECT * FROM Cliente WHERE usuario = @usuario AND clave = @clave",
                    new { usuario = usuario.Trim().ToUpper(), clave }).FirstOrDefault();
            }
        }
    }
}
