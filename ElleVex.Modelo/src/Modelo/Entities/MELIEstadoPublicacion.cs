/*
 * Listing states are valued one to three, so default zero matches none of them.
 */
namespace ElleVex.Modelo.Entities
{
    public enum MELIEstadoPublicacion
    {
        Activa = 1,
        Pausada = 2,
        Finalizada = 3
    }
}
