using Dapper;
using System.Collections.Generic;
using System.Linq;
using static Modelos.ArchivosPDF;

namespace Negocios
{
    public partial class ArchivosLN
    {
        public List<ImagenesBanners> ListarImagenesBanners()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<ImagenesBanners>("SELECT * FROM ImagenesBanners ORDER BY Id").ToList();
            }
        }
    }
}
