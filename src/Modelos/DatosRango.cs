/*
 * DatosRango holds a rank's id, name, score and the integers PP, PML and Num_Calificada.
 * CalculoPuntosStructure carries a decimal VG, and DirectCustumerStructure is an empty partial
 * class.
 */
namespace Modelos
{
    public partial class DatosRango
    {
        public int IdRango { get; set; }
        public string Nombre { get; set; }
        public int PuntajeRango { get; set; }
        public int PP { get; set; }
        public int PML { get; set; }
        public int Num_Calificada { get; set; }
    }

    public partial class CalculoPuntosStructure
    {
        public decimal VG { get; set; }
    }

    public partial class DirectCustumerStructure
    {
    }
}
