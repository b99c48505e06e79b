namespace Modelos
{
    // A partner as the commission pages list it, its directs and network counted by customer type, or its retention.
    public partial class DatosSocios
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string TipoCliente { get; set; }
        public int Total { get; set; }
        public int Activos { get; set; }
        public int Nuevos { get; set; }
        public int TotalRed { get; set; }
        public int ActivosRed { get; set; }
        public int NuevosRed { get; set; }
        public int idPeriodoComision { get; set; }
        public double Retencion { get; set; }

        // Qualified lines: those the next rank asks for (Eval_Calificada) and those the partner has (Eval_Obtenida).
        public partial class TablaCalificada
        {
            public string Respuesta { get; set; }
        }

        // What a rank asks for.
        public class RangoProximo
        {
            public string Rango { get; set; }
            public string PuntosPersonales { get; set; }
            public string ActivosDirectos { get; set; }
            public string LineaCalificada { get; set; }
            public string VQ_Proximo { get; set; }
        }
    }
}
