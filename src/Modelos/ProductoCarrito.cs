namespace Modelos
{
    public partial class ProductoCarrito
    {
    }
}
