/*
 * Two promotion kinds are valued one and two, so default zero matches neither.
 */
namespace ElleVex.Entities
{
    public enum TipoPromocionEnum
    {
        ProductoSimple = 1,
        CombinacionProductos = 2
    }
}
