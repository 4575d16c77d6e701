/*
 * Stock movement kinds are valued one to four, so default zero matches none.
 */
namespace ElleVex.Entities
{
    public enum TipoStockEnum
    {
        Ingreso = 1,
        Control = 2,
        Disminucion = 3,
        Venta = 4
    }
}
