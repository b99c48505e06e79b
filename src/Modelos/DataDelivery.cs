namespace Modelos
{
    public partial class DataDelivery
    {
    }
}
