/*
 * Gives ArchivosLN its single shared instance and adds per-country listings of promotion and prize
 * PDFs, each opening and disposing its own connection.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ArchivosLN
    {
        private static ArchivosLN objArchivos;

        private ArchivosLN() { }
        /// <summary>
        /// The private constructor forces callers through here; the first call creates the instance
        /// and later calls return the same one, which keeps no per-call data since the helpers it
        /// uses are static.
        /// </summary>
        public static ArchivosLN getInstance()
        {
            if (objArchivos == null)
            {
                objArchivos = new ArchivosLN();
            }
            return objArchivos;
        }

        public List<ArchivosPDF> ListarPromocionesPDF_Pais(string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ArchivosPDF>("SELECT * FROM PromocionPDF WHERE Pais = @pais ORDER BY Id", new { pais }).ToList();
            }
        }

        public List<ArchivosPDF> ListarPremiosPDF_Pais(string pais)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ArchivosPDF>("SELECT * FROM PremioPDF WHERE Pais = @pais ORDER BY Id", new { pais }).ToList();
            }
        }
    }
}
