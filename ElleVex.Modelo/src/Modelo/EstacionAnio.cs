namespace ElleVex.Modelo
{
    /// <summary>
    /// The season a product belongs to, stored as its temporada number.
    /// </summary>
    public enum EstacionAnio
    {
        Otoño_Invierno = 1,
        Primavera_Verano = 2
    }
}
