/*
 * Discount kinds are numbered from one, so a zero value matches no member.
 */
namespace ElleVex.Entities
{
    public enum TipoDescuentoEnum
    {
        Porcentaje = 1,
        Monto = 2,
        Efectivo = 3,
    }
}
