using Dapper;

namespace Negocios
{
    public partial class ArchivosLN
    {
        // The image of the pop-up that is active now ("" when none is).
        public string GetPopupActivo()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.ExecuteScalar<string>("SELECT Imagen FROM Popup WHERE Estado = 1 ORDER BY Id DESC LIMIT 1") ?? "";
            }
        }
    }
}
