/*
 * Three IVA options are numbered implicitly from zero, so IVACompleto is the default.
 */
namespace ElleVex.Entities
{
    public enum IVAEnum
    {
        IVACompleto,
        IVAMitad,
        IVACero
    }
}
