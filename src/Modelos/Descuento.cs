/*
 * Pairs a package id with the date it was obtained, both as strings.
 */
namespace Modelos
{
    public partial class Descuento
    {
        public string IdPackete { get; set; }
        public string FechaObtencionPackete { get; set; }
    }
}
