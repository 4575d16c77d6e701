namespace ElleVex.Modelo.Enums
{
    /// <summary>
    /// State of a marketplace listing as stored in MELIPUBLICACION; 0 means unknown.
    /// </summary>
    public enum EnumEstadoPublicacion
    {
        Activa = 1,
        Pausada = 2,
        Finalizada = 3,
        PagoNecesario = 4
    }
}
