/*
 * Adds the CDR's document number, CDRPS code and country to StockCDR.
 */
namespace Modelos
{
    public partial class StockCDR
    {
        public string DNICDR { get; set; }
        public string CDRPS { get; set; }
        public string Pais { get; set; }
    }
}
