/*
 * Payment methods have fixed values one to six, so zero matches none of them.
 */
namespace ElleVex.Entities
{
    public enum TipoPagoEnum
    {
        Efectivo = 1,
        Debito = 2,
        Credito = 3,
        Cheque = 4,
        CtaCte = 5,
        Senia = 6
    }
}
