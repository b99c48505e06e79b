/*
 * Reads the list of countries through one lazily created instance that getInstance returns.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public class PaisLN
    {
        private static PaisLN objPais;

        private PaisLN() { }
        public static PaisLN getInstance()
        {
            if (objPais == null)
            {
                objPais = new PaisLN();
            }
            return objPais;
        }

        public List<Pais> ListarPais()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Returns every Pais row with its code and name, sorted by code; an empty table
                // gives an empty list.
                return cn.Query<Pais>("SELECT Codigo, Nombre FROM Pais ORDER BY Codigo").ToList();
            }
        }
    }
}
