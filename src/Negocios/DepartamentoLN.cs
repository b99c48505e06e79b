/*
 * Lists every department's code, name and country code, sorted by name. The list comes from a
 * single DepartamentoLN created on first request, and each call opens a connection and disposes it
 * before returning.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class DepartamentoLN
    {
        private static DepartamentoLN objDepartamento;

        private DepartamentoLN() { }
        public static DepartamentoLN getInstance()
        {
            if (objDepartamento == null)
            {
                objDepartamento = new DepartamentoLN();
            }
            return objDepartamento;
        }

        public List<Departamento> GetDepartamentos()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<Departamento>("SELECT Codigo, Nombre, CodigoPais FROM Departamento ORDER BY Nombre").ToList();
            }
        }
    }
}
