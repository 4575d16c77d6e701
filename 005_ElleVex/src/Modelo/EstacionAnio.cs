namespace ElleVex.Modelo
{
    /// <summary>
    /// The season a product belongs to, stored as its temporada number.
    /// </summary>
    public enum EstacionAnio
    {
        Primavera_Verano = 1,
        Otoño_Invierno = 2
    }
}
