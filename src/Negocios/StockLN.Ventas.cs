namespace Negocios
{
    public partial class StockLN
    {
        // A deleted purchase's products go back to the stock of the CDR it took them from.
        public bool IncrementarStock(string dniCDR, string idProductoPais, int cantidad)
        {
            return IncrementarStock_Pedido_YW(dniCDR, idProductoPais, cantidad);
        }
    }
}
