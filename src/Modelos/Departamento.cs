/*
 * A department with its code, its name and its country's code.
 */
namespace Modelos
{
    public partial class Departamento
    {
        public string Codigo { get; set; }
        public string Nombre { get; set; }
        public string CodigoPais { get; set; }
    }
}
