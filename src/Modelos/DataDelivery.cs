/*
 * Delivery details keyed by Ticket: location codes from country down to district, the address and
 * its reference, and the recipient's names, document and mobile number, all kept as strings.
 */
namespace Modelos
{
    public partial class DataDelivery
    {
        public string PaisId { get; set; }
        public string DepartamentoId { get; set; }
        public string ProvinciaId { get; set; }
        public string DistritoId { get; set; }
        public string Direccion { get; set; }
        public string Refererencia { get; set; }
        public string Nombres_ApellidosDestinatario { get; set; }
        public string DocumentoDestinatario { get; set; }
        public string CelularDestinatario { get; set; }
        public string Ticket { get; set; }
    }
}
