namespace Modelos
{
    public partial class PeriodoComision
    {
        public int idPeriodo { get; set; }
        public string nombre { get; set; }
        public string fechaInicio { get; set; }
        public string fechaFin { get; set; }
    }
}
