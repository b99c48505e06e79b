/*
 * A province with its code, its name and its department's code.
 */
namespace Modelos
{
    public partial class Provincia
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string CodigoDepartamento { get; set; }
    }
}
