/*
 * Lists the banner images of one country by exact match on Pais, in Id order, through the Listar
 * helper; a country with no rows gives an empty list.
 */
using System.Collections.Generic;
using static Modelos.ArchivosPDF;

namespace Negocios
{
    public partial class ArchivosLN
    {
        public List<ImagenesBanners> ListarImagenesBannersPais(string pais)
        {
            return Listar<ImagenesBanners>("SELECT * FROM ImagenesBanners WHERE Pais = @pais ORDER BY Id", new { pais });
        }
    }
}
