using System.Collections.Generic;

namespace Modelos
{
    // A partner's points, rank or commission in a period, as the network and commission views list them.
    public partial class PuntosComisiones
    {
        public int IdPeriodo { get; set; }
        public string Periodo { get; set; }
        public string idCliente { get; set; }
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public int Nivel { get; set; }
        public string Rango { get; set; }
        public int IdRango { get; set; }
        public double VQ { get; set; }
        public double Comision { get; set; }

        // The new plan's commission of a partner in a commission period: each bonus and its detail by level.
        public partial class ComisionNuevoPlan
        {
            public int IdPeriodo { get; set; }
            public string idCliente { get; set; }
            public double BonoAfilia { get; set; }
            public double BonoLiderazgo { get; set; }
            public double BonoGeneracion { get; set; }
            public double BonoSuperGeneracion { get; set; }
            public double Total { get; set; }
            public List<DetalleBono> DetalleBonoAfilia { get; set; }
            public List<DetalleBono> DetalleBonoLiderazgo { get; set; }
            public List<DetalleBono> DetalleBonoGeneracion { get; set; }
            public List<DetalleBono> DetalleBonoSuperGeneracion { get; set; }
        }

        public class DetalleBono
        {
            public int Nivel { get; set; }
            public double Porcentaje { get; set; }
            public double Monto { get; set; }
        }
    }
}
