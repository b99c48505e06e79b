namespace Modelos
{
    /// <summary>A purchase waiting for its bank collection: the ticket the bank is given and the buyer's names.</summary>
    public partial class Recaudo
    {
        public string ticket { get; set; }
        public string nombres { get; set; }
    }
}
