using Dapper;
using Modelos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Negocios
{
    public partial class ClienteLN
    {
        // Partners whose document or names hold the word, as "document - names" for the sponsor autocomplete.
        public List<string> AutocompletePatro(string palabra)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<string>("SELECT numeroDoc || ' - ' || TRIM(IFNULL(nombre, '') || ' ' || IFNULL(apellidoPat, '') || ' ' || IFNULL(apellidoMat, '')) FROM Cliente " +
                    "WHERE tipoCliente <> '10' AND (numeroDoc LIKE '%' || @palabra || '%' OR (IFNULL(nombre, '') || ' ' || IFNULL(apellidoPat, '') || ' ' || IFNULL(apellidoMat, '')) LIKE '%' || @palabra || '%') " +
                    "ORDER BY numeroDoc LIMIT 20", new { palabra = palabra.Trim() }).ToList();
            }
        }

        // The SMS of the mass mailing that are waiting to be sent.
        public List<MensajeMasivo> ListadoMensajes()
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<MensajeMasivo>("SELECT IdMensaje, Numero, Mensaje FROM MensajeMasivo ORDER BY IdMensaje").ToList();
            }
        }

        // The ten partners of a client's network (below it through the commission factor) who bought the most points (VP) in a period.
        public List<TopVentas> Lista_TopVentas(string idCliente, int idPeriodo)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                return cn.Query<TopVentas>("WITH RECURSIVE Red(numeroDoc, nivel) AS (SELECT numeroDoc, 0 FROM Cliente WHERE idCliente = @idCliente " +
                    "UNION SELECT pc.numeroDoc, r.nivel + 1 FROM PeriodoCliente pc JOIN Red r ON pc.factorComision = r.numeroDoc WHERE pc.idPeriodo = @idPeriodo AND r.nivel < 50) " +
                    "SELECT DISTINCT pc.numeroDoc, TRIM(IFNULL(c.nombre, '') || ' ' || IFNULL(c.apellidoPat, '') || ' ' || IFNULL(c.apellidoMat, '')) AS Nombres, pc.VP AS Puntos " +
                    "FROM Red r JOIN PeriodoCliente pc ON pc.numeroDoc = r.numeroDoc AND pc.idPeriodo = @idPeriodo JOIN Cliente c ON c.numeroDoc = pc.numeroDoc " +
                    "WHERE r.nivel > 0 AND pc.VP > 0 ORDER BY pc.VP DESC, pc.numeroDoc LIMIT 10", new { idCliente, idPeriodo }).ToList();
            }
        }

        // The scheduled tasks Tarea1..7: nothing says what each does beyond its number, so each records its run.
        public void EjecucionTarea1() { RegistrarEjecucionTarea("Tarea1"); }
        public void EjecucionTarea2() { RegistrarEjecucionTarea("Tarea2"); }
        public void EjecucionTarea3() { RegistrarEjecucionTarea("Tarea3"); }
        public void EjecucionTarea4() { RegistrarEjecucionTarea("Tarea4"); }
        public void EjecucionTarea5() { RegistrarEjecucionTarea("Tarea5"); }
        public void EjecucionTarea6() { RegistrarEjecucionTarea("Tarea6"); }
        public void EjecucionTarea7() { RegistrarEjecucionTarea("Tarea7"); }

        private void RegistrarEjecucionTarea(string tarea)
        {
            using (var cn = Conexion.getInstance().Conectar())
            {
                cn.Execute("INSERT INTO EjecucionTarea (Tarea, Fecha) VALUES (@tarea, @fecha)", new { tarea, fecha = DateTime.Now.AddHours(-2) });
            }
        }
    }
}
