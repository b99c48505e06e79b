/*
 * Adds volume and point doubles to PuntosComisiones, two nested shapes for one partner's rank in a
 * period, and further members of DatosSocios.TablaCalificada, PeriodoComision and ComAfiliacion.
 * DatosIndividualRango holds a document and a period id. RecalculoIndividual holds an Estado flag
 * with a VQ, a rank name and an IdRango. ComAfiliacion pairs a document with a package string.
 */
namespace Modelos
{
    public partial class PuntosComisiones
    {
        public double VolumenGeneral { get; set; }
        public double VolumenRed { get; set; }
        public double PuntosPersonales { get; set; }
        public double VolumenPersonal { get; set; }

        public class RecalculoIndividual
        {
            public bool Estado { get; set; }
            public double VQ { get; set; }
            public string Rango { get; set; }
            public int IdRango { get; set; }
        }

        public class DatosIndividualRango
        {
            public string Documento { get; set; }
            public int IdPeriodo { get; set; }
        }
    }

    public partial class DatosSocios
    {
        public partial class TablaCalificada
        {
            public int Eval_Calificada { get; set; }
            public int Eval_Obtenida { get; set; }
        }
    }

    public partial class PeriodoComision
    {
        public int idPeriodo { get; set; }
        public string idCliente { get; set; }
        public double COMUNI { get; set; }
    }

    public partial class ComAfiliacion
    {
        public string documento { get; set; }
        public string paquete { get; set; }
    }
}
