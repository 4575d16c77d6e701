/*
 * Payment states have implicit values, so Activo is zero and is the default.
 */
namespace ElleVex.Entities
{
    public enum EstadoPagoEnum
    {
        Activo,
        Eliminado
    }
}
