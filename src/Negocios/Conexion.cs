/*
 * Opens a SQLite connection from the "Conexion" connection string, with |DataDirectory| replaced
 * by the app domain's DataDirectory or, when that is unset, its base directory. The first time a
 * given resulting string is opened, the embedded Esquema.sql script is run on it. Callers get the
 * connection already open and dispose it themselves.
 */
using Dapper;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;

namespace Negocios
{
    public class Conexion
    {
        private static Conexion conexion;
        private readonly HashSet<string> esquemas = new HashSet<string>();

        private Conexion() { }
        public static Conexion getInstance()
        {
            if (conexion == null)
            {
                conexion = new Conexion();
            }
            return conexion;
        }

        public IDbConnection Conectar()
        {
            string datos = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            string cadena = ConfigurationManager.ConnectionStrings["Conexion"].ConnectionString.Replace("|DataDirectory|", datos);
            var connection = new SqliteConnection(cadena);
            connection.Open();
            // Under the lock a second caller with the same string waits until the first has run
            // the schema script.
            lock (esquemas)
            {
                if (esquemas.Add(cadena))
                {
                    using (var esquema = new StreamReader(typeof(Conexion).Assembly.GetManifestResourceStream("Esquema.sql")))
                    {
                        connection.Execute(esquema.ReadToEnd());
                    }
                }
            }
            return connection;
        }
    }
}
