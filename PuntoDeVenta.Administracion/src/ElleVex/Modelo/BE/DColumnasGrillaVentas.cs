namespace ElleVex.Modelo.BE
{
    /// <summary>
    /// Columns of the sales grid; a screen opened for one of them gets its number.
    /// </summary>
    public static class DColumnasGrillaVentas
    {
        public const int Vendedor = 3;
    }
}
