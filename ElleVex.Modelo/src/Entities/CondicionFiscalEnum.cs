/*
 * Tax conditions are numbered from one, so a zero value matches no member.
 */
namespace ElleVex.Entities
{
    public enum CondicionFiscalEnum
    {
        Responsable = 1,
        Exento = 2,
        Monotributista = 3,
        ConsumidorFinal = 4,
        PersonaMoral = 5,
        PersonaFisica = 6
    }
}
