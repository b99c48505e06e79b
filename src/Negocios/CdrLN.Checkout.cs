using Dapper;
using System.Linq;
using static Modelos.Cliente.CDR;

namespace Negocios
{
    // Checkout: the hours a Yachay Wasi store (named in Horas_Limite_YW by its apodo or code) holds a purchase's stock.
    public partial class CdrLN
    {
        public Horas_Limite_YW GetHorasLimiteYW(string tienda)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                var limite = cn.Query<Horas_Limite_YW>("SELECT * FROM Horas_Limite_YW WHERE NombreYW = @tienda OR NombreYW IN " +
                    "(SELECT apodo FROM Cliente WHERE IdPeruShop = @tienda AND tipoCliente = '07') ORDER BY Id LIMIT 1", new { tienda }).FirstOrDefault();
                return limite == null ? new Horas_Limite_YW { Msg = "NO EXISTE" } : new Horas_Limite_YW { Id = limite.Id, NombreYW = limite.NombreYW, Horas = limite.Horas, Msg = "OK" };
            }
        }
    }
}
