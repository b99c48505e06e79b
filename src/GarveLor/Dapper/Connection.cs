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

        public SqlConnection Conectar()
        {
            var connection = new SqlConnection();
            connection = new SqlConnection(
                "Data Source=203.0.113.10, 14331;Initial Catalog=store_db;Integrated Security=False;User ID=<db-user>;password=<db-password>;Connect Timeout=15;Encrypt=False;Packet Size=4096");
            return connection;
        }
    }
}
