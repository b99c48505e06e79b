/*
 * Plain data carriers for a network sales summary: sponsors ranked by how many partners they
 * sponsored, partners with their rank name, rank id and VQ, inactive partners with a phone and an
 * inactive-period number, and the network's totals of members, active, inactive and new ones with
 * its volume.
 */
namespace Modelos
{
    // The sales summary of a partner's network in a points period.
    public partial class TopPatrocinio
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public int Patrocinados { get; set; }
    }

    public partial class TopEmperador
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Rango { get; set; }
        public int IdRango { get; set; }
        public double VQ { get; set; }
    }

    public partial class TopInactivos
    {
        public string Documento { get; set; }
        public string Nombre { get; set; }
        public string Telefono { get; set; }
        public int Periodo_Inactivo { get; set; }
    }

    public partial class DataExtraResumen
    {
        public int TotalRed { get; set; }
        public int Activos { get; set; }
        public int Inactivos { get; set; }
        public int Nuevos { get; set; }
        public double VolumenRed { get; set; }
    }
}
