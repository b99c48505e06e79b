/*
 * Gives out one shared instance whose Conectar builds a new SQL connection from the
 * ConexionStoreDb setting.
 */
using System.Data.SqlClient;

namespace GarveLor.Dapper
{
    public class Connection
    {
        private static Connection conection;

        private Connection() { }
        public static Connection getInstance()
        {
            if (conection == null)
            {
                conection = new Connection();
            }
            return conection;
        }

        /// <summary>
        /// Each call returns a new connection that is not yet open; the caller opens and disposes
        /// it.
        /// </summary>
        public SqlConnection Conectar()
        {
            return new SqlConnection(
                System.Configuration.ConfigurationManager.AppSettings["ConexionStoreDb"]);
        }
    }
}
