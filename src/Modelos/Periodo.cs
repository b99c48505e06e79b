namespace Modelos
{
    public partial class Periodo
    {
    }
}
