/*
 * Lists, adds, edits and deletes Novedad rows through a single NovedadesLN, created on first
 * request, with each call opening and disposing its own connection. The three write methods answer
 * whether at least one row changed.
 */
using Dapper;
using Modelos;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public class NovedadesLN
    {
        private static NovedadesLN objNovedades;

        private NovedadesLN() { }
        public static NovedadesLN getInstance()
        {
            if (objNovedades == null)
            {
                objNovedades = new NovedadesLN();
            }
            return objNovedades;
        }

        public List<Novedad> ListaNovedades()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // The id is cast to text so it matches the string id that EliminarNovedad takes.
                // Items come in ascending id order.
                return cn.Query<Novedad>("SELECT CAST(idNovedades AS TEXT) AS idNovedades, titulo, mensaje, enlace, imagen, estado, fecha FROM Novedad ORDER BY idNovedades").ToList();
            }
        }

        public bool RegistroNovedades(Novedad novedad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // idNovedades is not given here, so the new row's id comes from the table.
                return cn.Execute("INSERT INTO Novedad (titulo, mensaje, enlace, imagen, estado, fecha) VALUES (@titulo, @mensaje, @enlace, @imagen, @estado, @fecha)", novedad) > 0;
            }
        }

        public bool ActualizarNovedades(Novedad novedad)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // Every field is overwritten, so an edit must send the whole item; an unknown
                // idNovedades gives false.
                return cn.Execute("UPDATE Novedad SET titulo = @titulo, mensaje = @mensaje, enlace = @enlace, imagen = @imagen, estado = @estado, fecha = @fecha " +
                    "WHERE idNovedades = @idNovedades", novedad) > 0;
            }
        }

        public bool EliminarNovedad(string idNovedades)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                // False when no item has that id.
                return cn.Execute("DELETE FROM Novedad WHERE idNovedades = @idNovedades", new { idNovedades }) > 0;
            }
        }
    }
}
